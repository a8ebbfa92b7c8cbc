/*
 * Stand-in for the Windows user32.dll on X11, built as libuser32.so beside PHPNotepad.exe.
 * It holds the five functions the program imports. A window handle is an X window id: a
 * form's Mono handle is the only child of its top-level X window, and that child is what
 * GetForegroundWindow returns. Process ids come from the X-Resource extension. One display
 * connection serves every caller, guarded by a mutex, since the editor's worker threads call in.
 */
#include <X11/Xlib.h>
#include <X11/extensions/XRes.h>
#include <pthread.h>
#include <stdlib.h>

#define GWL_STYLE (-16)
#define WS_VISIBLE 0x10000000L

typedef struct { int x; int y; } POINTAPI;
typedef int (*EnumWindowsProc)(int hwnd, int lparam);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *display = NULL;
static XErrorHandler previous_handler = NULL;

/* Windows may vanish between two requests; their errors are ignored instead of ending the
 * process. */
static int ignore_error(Display *d, XErrorEvent *e)
{
	return 0;
}

/* Takes the lock and returns the display, or NULL (lock released) when it can't be opened. */
static Display *begin(void)
{
	pthread_mutex_lock(&lock);
	if (display == NULL)
		display = XOpenDisplay(NULL);
	if (display == NULL) {
		pthread_mutex_unlock(&lock);
		return NULL;
	}
	previous_handler = XSetErrorHandler(ignore_error);
	return display;
}

static void end(void)
{
	XSync(display, False);
	XSetErrorHandler(previous_handler);
	pthread_mutex_unlock(&lock);
}

/* The child of the root window that holds w, or None. */
static Window top_level(Window w)
{
	Window root = DefaultRootWindow(display), parent, root_return, *children;
	unsigned int count;
	while (w != None && w != root) {
		if (!XQueryTree(display, w, &root_return, &parent, &children, &count))
			return None;
		if (children)
			XFree(children);
		if (parent == root)
			return w;
		w = parent;
	}
	return None;
}

int GetForegroundWindow(void)
{
	Window focus, root_return, child, *children;
	int revert, rx, ry, wx, wy;
	unsigned int mask, count;
	Display *d = begin();
	if (d == NULL)
		return 0;
	Window root = DefaultRootWindow(d);
	XGetInputFocus(d, &focus, &revert);
	if (focus == None || focus == PointerRoot || focus == root) {
		/* focus follows the pointer */
		focus = None;
		XQueryPointer(d, root, &root_return, &focus, &rx, &ry, &wx, &wy, &mask);
	}
	Window top = top_level(focus);
	Window result = top;
	if (top != None && XQueryTree(d, top, &root_return, &child, &children, &count)) {
		if (count == 1)
			result = children[0];
		if (children)
			XFree(children);
	}
	end();
	return (int)result;
}

int GetCursorPos(POINTAPI *point)
{
	Window root_return, child;
	int wx, wy;
	unsigned int mask;
	Display *d = begin();
	if (d == NULL)
		return 0;
	int ok = XQueryPointer(d, DefaultRootWindow(d), &root_return, &child, &point->x, &point->y,
	                       &wx, &wy, &mask);
	end();
	return ok;
}

int EnumWindows(EnumWindowsProc proc, int lparam)
{
	Window root_return, parent, *children = NULL;
	unsigned int count = 0, i;
	Display *d = begin();
	if (d == NULL)
		return 0;
	XQueryTree(d, DefaultRootWindow(d), &root_return, &parent, &children, &count);
	end();
	/* The callback calls back into this library, so the lock is not held while it runs. */
	for (i = 0; i < count; i++)
		if (!proc((int)children[i], lparam))
			break;
	if (children)
		XFree(children);
	return 1;
}

int GetWindowThreadProcessId(int hwnd, int *pid)
{
	XResClientIdSpec spec;
	XResClientIdValue *ids = NULL;
	long count = 0, i;
	Display *d = begin();
	if (d == NULL)
		return 0;
	*pid = 0;
	spec.client = (XID)hwnd;
	spec.mask = XRES_CLIENT_ID_PID_MASK;
	if (XResQueryClientIds(d, 1, &spec, &count, &ids) == Success) {
		for (i = 0; i < count; i++)
			if (XResGetClientPid(&ids[i]) > 0)
				*pid = XResGetClientPid(&ids[i]);
		XResClientIdsDestroy(count, ids);
	}
	end();
	return *pid;
}

long GetWindowLong(int hwnd, int index)
{
	XWindowAttributes attributes;
	long result = 0;
	Display *d = begin();
	if (d == NULL)
		return 0;
	if (index == GWL_STYLE && XGetWindowAttributes(d, (Window)hwnd, &attributes) &&
	    attributes.map_state == IsViewable)
		result = WS_VISIBLE;
	end();
	return result;
}
