/*
 * A reusable find-and-replace dialog that works on the SyntaxBox_Control it receives when it is
 * built. Find Next prepares a search on that control from the search text and the case option,
 * then steps through matches. Replace and Replace All type the replacement over the current match
 * and then adjust the control's search_index. The flag something_selected records whether the last
 * FindNext call succeeded, and Replace acts on it. Closing the form only hides it, so one instance
 * keeps its fields between uses, and it fades when it loses focus.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PHPNotepad
{
	public class ReplaceForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button findnext_button;
		private System.Windows.Forms.Button cancel_button;
		private System.Windows.Forms.Label label_search_for;
		private System.Windows.Forms.TextBox searchfor_textbox;
		private System.Windows.Forms.CheckBox match_case_checkbox;
		private System.Windows.Forms.Label replacewith_label;
		private System.Windows.Forms.TextBox replacewith_textbox;
		private System.Windows.Forms.Button replace_button;
		private System.Windows.Forms.Button replaceall_button;
		private System.ComponentModel.Container components = null;

		public bool FadeForm
		{
			get { return do_fade; }
			// Turning fading off while the form is faded restores full opacity at once.
			set { do_fade = value; if (Opacity < 1 && !do_fade) Opacity = 1; }
		}
		public float FadeAmount
		{
			get { return fade_amount; }
			// A new amount takes effect at once if the form is currently faded.
			set { fade_amount = value; if (Opacity < 1 && do_fade) Opacity = fade_amount; }
		}
		public string SearchFor
		{
			get { return searchfor_textbox.Text; }
			set { searchfor_textbox.Text = value; }
		}
		public string ReplaceWith
		{
			get { return replacewith_textbox.Text; }
			set { replacewith_textbox.Text = value; }
		}
		public bool MatchCase
		{
			get { return match_case_checkbox.Checked; }
			set { match_case_checkbox.Checked = value; }
		}

		private bool do_fade = true;
		private float fade_amount = 0.5f;

		/// <summary>
		/// True only while the last FindNext succeeded and the search text has not changed since;
		/// Replace types over the selection only in that case.
		/// </summary>
		private bool something_selected = false;
		/// <summary>
		/// Replace All clears this flag so its final failed search shows no message box.
		/// </summary>
		private bool show_nothing_found = true;

		private SyntaxBox_Control sbc;
		public ReplaceForm(SyntaxBox_Control sbc)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.sbc = sbc;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.findnext_button = new System.Windows.Forms.Button();
			this.cancel_button = new System.Windows.Forms.Button();
			this.label_search_for = new System.Windows.Forms.Label();
			this.searchfor_textbox = new System.Windows.Forms.TextBox();
			this.match_case_checkbox = new System.Windows.Forms.CheckBox();
			this.replacewith_label = new System.Windows.Forms.Label();
			this.replacewith_textbox = new System.Windows.Forms.TextBox();
			this.replace_button = new System.Windows.Forms.Button();
			this.replaceall_button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// findnext_button
			// 
			this.findnext_button.Enabled = false;
			this.findnext_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.findnext_button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.findnext_button.Location = new System.Drawing.Point(8, 88);
			this.findnext_button.Name = "findnext_button";
			this.findnext_button.TabIndex = 3;
			this.findnext_button.Text = "Find Next";
			this.findnext_button.Click += new System.EventHandler(this.findnext_button_Click);
			// 
			// cancel_button
			// 
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancel_button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancel_button.Location = new System.Drawing.Point(248, 88);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.TabIndex = 6;
			this.cancel_button.Text = "Cancel";
			this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
			// 
			// label_search_for
			// 
			this.label_search_for.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_search_for.Location = new System.Drawing.Point(8, 8);
			this.label_search_for.Name = "label_search_for";
			this.label_search_for.Size = new System.Drawing.Size(79, 24);
			this.label_search_for.TabIndex = 2;
			this.label_search_for.Text = "Search For:";
			this.label_search_for.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// searchfor_textbox
			// 
			this.searchfor_textbox.Location = new System.Drawing.Point(84, 8);
			this.searchfor_textbox.Name = "searchfor_textbox";
			this.searchfor_textbox.Size = new System.Drawing.Size(240, 20);
			this.searchfor_textbox.TabIndex = 0;
			this.searchfor_textbox.Text = "";
			this.searchfor_textbox.Enter += new System.EventHandler(this.searchfor_textbox_Enter);
			this.searchfor_textbox.TextChanged += new System.EventHandler(this.searchfor_textbox_TextChanged);
			// 
			// match_case_checkbox
			// 
			this.match_case_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.match_case_checkbox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.match_case_checkbox.Location = new System.Drawing.Point(8, 56);
			this.match_case_checkbox.Name = "match_case_checkbox";
			this.match_case_checkbox.Size = new System.Drawing.Size(88, 24);
			this.match_case_checkbox.TabIndex = 2;
			this.match_case_checkbox.Text = "Match Case";
			this.match_case_checkbox.CheckedChanged += new System.EventHandler(this.match_case_checkbox_CheckedChanged);
			// 
			// replacewith_label
			// 
			this.replacewith_label.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.replacewith_label.Location = new System.Drawing.Point(8, 32);
			this.replacewith_label.Name = "replacewith_label";
			this.replacewith_label.Size = new System.Drawing.Size(78, 23);
			this.replacewith_label.TabIndex = 6;
			this.replacewith_label.Text = "Replace With:";
			this.replacewith_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// replacewith_textbox
			// 
			this.replacewith_textbox.Location = new System.Drawing.Point(84, 32);
			this.replacewith_textbox.Name = "replacewith_textbox";
			this.replacewith_textbox.Size = new System.Drawing.Size(240, 20);
			this.replacewith_textbox.TabIndex = 1;
			this.replacewith_textbox.Text = "";
			this.replacewith_textbox.Enter += new System.EventHandler(this.replacewith_textbox_Enter);
			this.replacewith_textbox.TextChanged += new System.EventHandler(this.replacewith_textbox_TextChanged);
			// 
			// replace_button
			// 
			this.replace_button.Enabled = false;
			this.replace_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.replace_button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.replace_button.Location = new System.Drawing.Point(88, 88);
			this.replace_button.Name = "replace_button";
			this.replace_button.TabIndex = 4;
			this.replace_button.Text = "Replace";
			this.replace_button.Click += new System.EventHandler(this.replace_button_Click);
			// 
			// replaceall_button
			// 
			this.replaceall_button.Enabled = false;
			this.replaceall_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.replaceall_button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.replaceall_button.Location = new System.Drawing.Point(168, 88);
			this.replaceall_button.Name = "replaceall_button";
			this.replaceall_button.TabIndex = 5;
			this.replaceall_button.Text = "Replace All";
			this.replaceall_button.Click += new System.EventHandler(this.replaceall_button_Click);
			// 
			// ReplaceForm
			// 
			this.AcceptButton = this.findnext_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(330, 120);
			this.Controls.Add(this.replaceall_button);
			this.Controls.Add(this.replace_button);
			this.Controls.Add(this.replacewith_textbox);
			this.Controls.Add(this.replacewith_label);
			this.Controls.Add(this.match_case_checkbox);
			this.Controls.Add(this.searchfor_textbox);
			this.Controls.Add(this.label_search_for);
			this.Controls.Add(this.cancel_button);
			this.Controls.Add(this.findnext_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ReplaceForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Replace";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ReplaceForm_Closing);
			this.Load += new System.EventHandler(this.ReplaceForm_Load);
			this.Activated += new System.EventHandler(this.ReplaceForm_Activated);
			this.Deactivate += new System.EventHandler(this.ReplaceForm_Deactivate);
			this.ResumeLayout(false);

		}
		#endregion

		private void cancel_button_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			// Hides instead of closing. Owner must be set, which ReplaceForm_Load also relies on.
			this.Owner.Focus();
		}

		private void findnext_button_Click(object sender, System.EventArgs e)
		{
			// With empty search text, nothing is searched; the form is only shown if it is hidden.
			if (SearchFor.Length < 1)
			{
				if (!Visible)
					Show();
				return;
			}

			// The search is re-prepared from the caret only when the text differs; otherwise
			// FindNext continues from the control's current search position.
			if (sbc.search_string != SearchFor)
				sbc.PrepareFind(SearchFor, MatchCase, sbc.SelectionStart);

			bool result = sbc.FindNext();
			something_selected = result;
			if (!result && show_nothing_found)
				MessageBox.Show("Could not find \"" + SearchFor + "\"", "PHPNotepad", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		private void replace_button_Click(object sender, System.EventArgs e)
		{
			if (!something_selected)
			{
				findnext();
				return;
			}
			// The difference in length keeps search_index aligned after the text is replaced. For
			// example, replacing "abc" with "x" gives 2, so the index moves back two characters.
			int do_replace = SearchFor.Length - ReplaceWith.Length;
			sbc.TypeText(ReplaceWith);
			sbc.search_index -= do_replace;
			findnext();
		}

		private void replaceall_button_Click(object sender, System.EventArgs e)
		{
			// Starts at offset 0 with an empty selection, so matches before the caret are also
			// replaced.
			sbc.SelectionStart = 0;
			sbc.SelectionLength = 0;
			sbc.PrepareFind(SearchFor, MatchCase, 0);
			something_selected = false;

			if (!something_selected)
				findnext();
			int do_replace = SearchFor.Length - ReplaceWith.Length;
			show_nothing_found = false;
			// The loop ends when findnext sets something_selected to false.
			while (something_selected)
			{
				sbc.TypeText(ReplaceWith);
				sbc.search_index -= do_replace;
				findnext();
			}
			show_nothing_found = true;

			sbc.SelectionStart = 0;
			sbc.SelectionLength = 0;
		}

		/// <summary>
		/// Passes null sender and args, which the handler does not read.
		/// </summary>
		public void findnext()
		{
			findnext_button_Click(null, null);
		}

		private void searchfor_textbox_TextChanged(object sender, System.EventArgs e)
		{
			if (SearchFor.Length > 0)
				findnext_button.Enabled = true;
			else
				findnext_button.Enabled = false;

			// New search text invalidates any match, and calling the other handler refreshes the
			// Replace buttons.
			something_selected = false;
			replacewith_textbox_TextChanged(null, null);
		}

		// Replacing with nothing deletes the matches, so only the search text is needed.
		private void replacewith_textbox_TextChanged(object sender, System.EventArgs e)
		{
			if (SearchFor.Length > 0)
			{
				replace_button.Enabled = true;
				replaceall_button.Enabled = true;
			}
			else
			{
				replace_button.Enabled = false;
				replaceall_button.Enabled = false;
			}
		}

		/// <summary>
		/// Each time the form is shown, it forgets the old match and selects the search text for
		/// retyping.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			if (Visible)
			{
				something_selected = false;
				searchfor_textbox.Select();
				searchfor_textbox.SelectAll();
			}
		}

		private void match_case_checkbox_CheckedChanged(object sender, System.EventArgs e)
		{
			sbc.search_match_case = match_case_checkbox.Checked;
		}

		private void ReplaceForm_Activated(object sender, System.EventArgs e)
		{
			Opacity = 1;
		}

		private void ReplaceForm_Deactivate(object sender, System.EventArgs e)
		{
			if (do_fade)
				Opacity = fade_amount;
		}

		private void ReplaceForm_Load(object sender, System.EventArgs e)
		{
			// Centres the form over Owner by hand. An owner at X=100 that is 600 wide, with a form
			// 340 wide, gives X = 100 + 300 - 170 = 230.
			Point newlocation = Owner.Location;
			newlocation.X += Owner.Width / 2 - Width / 2;
			newlocation.Y += Owner.Height / 2 - Height / 2;
			Location = newlocation;
		}

		private void ReplaceForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A visible form cancels the close and hides instead, so the instance can be shown
			// again. An already hidden form closes normally.
			if (Visible)
			{
				something_selected = false;
				e.Cancel = true;
				Hide();
			}
		}

		private void searchfor_textbox_Enter(object sender, System.EventArgs e)
		{
			searchfor_textbox.Select();
			searchfor_textbox.SelectAll();
		}

		private void replacewith_textbox_Enter(object sender, System.EventArgs e)
		{
			replacewith_textbox.Select();
			replacewith_textbox.SelectAll();
		}
	}
}
