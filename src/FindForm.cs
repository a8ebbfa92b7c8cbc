/*
 * A modeless Find dialog that runs searches in the SyntaxBox_Control passed to its constructor.
 * Find Next only shows the dialog when the search text is empty. Otherwise it asks sbc to prepare
 * a search if the text differs from sbc's stored string, then calls FindNext or FindPrevious for
 * the chosen direction and reports a miss in a message box. Closing the dialog while it is visible
 * only hides it, so the owner keeps reusing one instance, and findnext lets the owner repeat the
 * search without a click. While inactive the form can fade to FadeAmount opacity, and it returns
 * to full opacity when activated.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PHPNotepad
{
	public class FindForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button findnext_button;
		private System.Windows.Forms.Button cancel_button;
		private System.Windows.Forms.Label label_search_for;
		private System.Windows.Forms.TextBox searchfor_textbox;
		private System.Windows.Forms.CheckBox match_case_checkbox;
		private System.Windows.Forms.GroupBox direction_groupbox;
		private System.Windows.Forms.RadioButton up_radio;
		private System.Windows.Forms.RadioButton down_radio;
		private System.ComponentModel.Container components = null;

		public bool FadeForm
		{
			get { return do_fade; }
			// Turning fading off while faded restores full opacity at once.
			set { do_fade = value; if (Opacity < 1 && !do_fade) Opacity = 1; }
		}
		/// <summary>
		/// A new amount is applied at once only when the form is already faded and fading is on;
		/// otherwise it first shows at the next Deactivate.
		/// </summary>
		public float FadeAmount
		{
			get { return fade_amount; }
			set { fade_amount = value; if (Opacity < 1 && do_fade) Opacity = fade_amount; }
		}
		public string SearchFor
		{
			get { return searchfor_textbox.Text; }
			set { searchfor_textbox.Text = value; }
		}
		public bool MatchCase
		{
			get { return match_case_checkbox.Checked; }
			set { match_case_checkbox.Checked = value; }
		}
		/// <summary>
		/// Only the Up radio is read, so anything other than Up counts as Down, which the designer
		/// checks at start.
		/// </summary>
		public FindForm_Direction Direction
		{
			get { return up_radio.Checked ? FindForm_Direction.Up : FindForm_Direction.Down; }
		}

		/// <summary>
		/// By default the dialog fades to half opacity when it loses activation.
		/// </summary>
		private bool do_fade = true;
		private float fade_amount = 0.5f;

		/// <summary>
		/// Both the search string compared in findnext_button_Click and the match-case flag written
		/// by the checkbox live on this editor.
		/// </summary>
		private SyntaxBox_Control sbc;
		public FindForm(SyntaxBox_Control sbc)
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
			this.direction_groupbox = new System.Windows.Forms.GroupBox();
			this.up_radio = new System.Windows.Forms.RadioButton();
			this.down_radio = new System.Windows.Forms.RadioButton();
			this.direction_groupbox.SuspendLayout();
			this.SuspendLayout();
			// 
			// findnext_button
			// 
			this.findnext_button.Enabled = false;
			this.findnext_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.findnext_button.Location = new System.Drawing.Point(248, 8);
			this.findnext_button.Name = "findnext_button";
			this.findnext_button.TabIndex = 4;
			this.findnext_button.Text = "Find Next";
			this.findnext_button.Click += new System.EventHandler(this.findnext_button_Click);
			// 
			// cancel_button
			// 
			this.cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel_button.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancel_button.Location = new System.Drawing.Point(248, 40);
			this.cancel_button.Name = "cancel_button";
			this.cancel_button.TabIndex = 5;
			this.cancel_button.Text = "Cancel";
			this.cancel_button.Click += new System.EventHandler(this.cancel_button_Click);
			// 
			// label_search_for
			// 
			this.label_search_for.Location = new System.Drawing.Point(8, 8);
			this.label_search_for.Name = "label_search_for";
			this.label_search_for.Size = new System.Drawing.Size(72, 24);
			this.label_search_for.TabIndex = 0;
			this.label_search_for.Text = "Search For:";
			this.label_search_for.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// searchfor_textbox
			// 
			this.searchfor_textbox.Location = new System.Drawing.Point(80, 8);
			this.searchfor_textbox.Name = "searchfor_textbox";
			this.searchfor_textbox.Size = new System.Drawing.Size(160, 20);
			this.searchfor_textbox.TabIndex = 1;
			this.searchfor_textbox.Text = "";
			this.searchfor_textbox.Enter += new System.EventHandler(this.searchfor_textbox_Enter);
			this.searchfor_textbox.TextChanged += new System.EventHandler(this.searchfor_textbox_TextChanged);
			// 
			// match_case_checkbox
			// 
			this.match_case_checkbox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.match_case_checkbox.Location = new System.Drawing.Point(8, 48);
			this.match_case_checkbox.Name = "match_case_checkbox";
			this.match_case_checkbox.Size = new System.Drawing.Size(88, 24);
			this.match_case_checkbox.TabIndex = 2;
			this.match_case_checkbox.Text = "Match Case";
			this.match_case_checkbox.CheckedChanged += new System.EventHandler(this.match_case_checkbox_CheckedChanged);
			// 
			// direction_groupbox
			// 
			this.direction_groupbox.Controls.Add(this.up_radio);
			this.direction_groupbox.Controls.Add(this.down_radio);
			this.direction_groupbox.Location = new System.Drawing.Point(112, 32);
			this.direction_groupbox.Name = "direction_groupbox";
			this.direction_groupbox.Size = new System.Drawing.Size(128, 48);
			this.direction_groupbox.TabIndex = 3;
			this.direction_groupbox.TabStop = false;
			this.direction_groupbox.Text = "Direction";
			// 
			// up_radio
			// 
			this.up_radio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.up_radio.Location = new System.Drawing.Point(8, 16);
			this.up_radio.Name = "up_radio";
			this.up_radio.Size = new System.Drawing.Size(48, 24);
			this.up_radio.TabIndex = 0;
			this.up_radio.Text = "Up";
			// 
			// down_radio
			// 
			this.down_radio.Checked = true;
			this.down_radio.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.down_radio.Location = new System.Drawing.Point(64, 16);
			this.down_radio.Name = "down_radio";
			this.down_radio.Size = new System.Drawing.Size(56, 24);
			this.down_radio.TabIndex = 1;
			this.down_radio.TabStop = true;
			this.down_radio.Text = "Down";
			// 
			// FindForm
			// 
			this.AcceptButton = this.findnext_button;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel_button;
			this.ClientSize = new System.Drawing.Size(330, 88);
			this.Controls.Add(this.direction_groupbox);
			this.Controls.Add(this.match_case_checkbox);
			this.Controls.Add(this.searchfor_textbox);
			this.Controls.Add(this.label_search_for);
			this.Controls.Add(this.cancel_button);
			this.Controls.Add(this.findnext_button);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FindForm_Closing);
			this.Load += new System.EventHandler(this.FindForm_Load);
			this.Activated += new System.EventHandler(this.FindForm_Activated);
			this.Deactivate += new System.EventHandler(this.FindForm_Deactivate);
			this.direction_groupbox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The dialog is hidden rather than closed, and focus goes back to Owner, which must be
		/// set; FindForm_Load also relies on it.
		/// </summary>
		private void cancel_button_Click(object sender, System.EventArgs e)
		{
			this.Hide();
			this.Owner.Focus();
		}

		private void findnext_button_Click(object sender, System.EventArgs e)
		{
			// With empty search text, the dialog is only made visible, so Find Next (F3) opens it.
			if (SearchFor.Length < 1)
			{
				if (!Visible)
					Show();
				return;
			}

			// As in ReplaceForm, the search starts from the cursor only when the text differs from
			// sbc's stored search string.
			if (sbc.search_string != SearchFor)
				sbc.PrepareFind(SearchFor, MatchCase, sbc.SelectionStart);

			bool result;
			if (Direction == FindForm_Direction.Down)
				result = sbc.FindNext();
			else
				result = sbc.FindPrevious();
			// result is false when sbc finds no further match in the chosen direction.
			if (!result)
				MessageBox.Show("Could not find \"" + SearchFor + "\"", "PHPNotepad", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Takes the same path as a click, so with empty text it only shows the dialog; the handler
		/// does not use sender or e, so passing null is harmless.
		/// </summary>
		public void findnext()
		{
			findnext_button_Click(null, null);
		}

		private void searchfor_textbox_TextChanged(object sender, System.EventArgs e)
		{
			// Keeps Find Next disabled while the box is empty, as the designer starts it.
			findnext_button.Enabled = SearchFor.Length > 0;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			// Each time the dialog appears, focus goes to the search box with all its text
			// selected, so typing replaces the previous search.
			if (Visible)
			{
				searchfor_textbox.Select();
				searchfor_textbox.SelectAll();
			}
		}

		private void match_case_checkbox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The flag is written straight to sbc, so a change reaches sbc even when
			// findnext_button_Click skips PrepareFind because the text is unchanged.
			sbc.search_match_case = match_case_checkbox.Checked;
		}

		private void FindForm_Activated(object sender, System.EventArgs e)
		{
			Opacity = 1;
		}

		private void FindForm_Deactivate(object sender, System.EventArgs e)
		{
			if (do_fade)
				Opacity = fade_amount;
		}

		private void FindForm_Load(object sender, System.EventArgs e)
		{
			// Centres on Owner: an owner at X 100 that is 600 wide, with a 300-wide dialog, gives
			// X = 100 + 300 - 150 = 250.
			Point newlocation = Owner.Location;
			newlocation.X += Owner.Width / 2 - Width / 2;
			newlocation.Y += Owner.Height / 2 - Height / 2;
			Location = newlocation;
		}

		private void FindForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (Visible)
			{
				// While visible, closing is turned into hiding so the same instance is reused.
				e.Cancel = true;
				Hide();
			}
		}

		private void searchfor_textbox_Enter(object sender, System.EventArgs e)
		{
			// Selects all text on keyboard entry as well, matching OnVisibleChanged, so tabbing
			// back into the box also selects its text.
			searchfor_textbox.Select();
			searchfor_textbox.SelectAll();
		}
	}
}
