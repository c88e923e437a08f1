/*
 * The dialog copies the shared static settings and match strings from Form1 into its controls when
 * it is built. The user then edits those controls, and the changes stay local to them. Only the OK
 * handler writes the values back into Form1.LiquidSettings and Form1.AutoNotifyStrings. Cancel
 * sets a dialog result and has no click handler, so closing with it leaves the shared state as it
 * was.
 */
using System;
using System.Windows.Forms;

namespace LiquidNotify
{
	/// <summary>
	/// The settings dialog: edits Form1.LiquidSettings and Form1.AutoNotifyStrings.
	/// </summary>
	public class frmSettings : System.Windows.Forms.Form
	{
		/*
		 * Constructor - Shows the current settings
		 */
		public frmSettings()
		{
			// Must run first: the control fields stay null until it creates them.
			InitializeComponent();

			// NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, and
			// the designer sets the range to 0..1440, so a stored value must lie in that range.
			numMinutesOne.Value = (decimal)Form1.LiquidSettings.numMinutesOne;
			numMinutesTwo.Value = (decimal)Form1.LiquidSettings.numMinutesTwo;
			checkTrayNotify.Checked = Form1.LiquidSettings.doTrayNotify;
			checkMessageNotify.Checked = Form1.LiquidSettings.doMessageNotify;
			checkEventNotify.Checked = Form1.LiquidSettings.doEventNotify;
			textSound.Text = Form1.LiquidSettings.soundPath;
			// The list box holds the same string references, so Remove and Add change only the
			// list box until OK copies it back.
			foreach (String n in Form1.AutoNotifyStrings)
				listAutoNotify.Items.Add(n);
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// Passing this makes the file dialog owned by the settings window; cancelling it
			// leaves the current path untouched.
			if (openSoundDialog.ShowDialog(this) == DialogResult.OK)
				textSound.Text = openSoundDialog.FileName;
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// An empty entry would match every event, so it is not added
			String n = textAutoNotify.Text.Trim();
			// Duplicates are not checked, so the same text added twice gives two entries.
			if (n == "")
				return;

			listAutoNotify.Items.Add(n);
			textAutoNotify.Clear();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, and RemoveAt(-1) would throw.
			if (listAutoNotify.SelectedIndex != -1)
				listAutoNotify.Items.RemoveAt(listAutoNotify.SelectedIndex);
		}

		/// <summary>
		/// The designer gives btnOK DialogResult.OK, so the dialog closes after this handler
		/// returns.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Only OK stores the values; Form1.SaveSettings writes them on exit
			Form1.LiquidSettings.numMinutesOne = (double)numMinutesOne.Value;
			// Whole minutes from 0 to 1440 convert from decimal to double exactly.
			Form1.LiquidSettings.numMinutesTwo = (double)numMinutesTwo.Value;
			Form1.LiquidSettings.doTrayNotify = checkTrayNotify.Checked;
			Form1.LiquidSettings.doMessageNotify = checkMessageNotify.Checked;
			Form1.LiquidSettings.doEventNotify = checkEventNotify.Checked;
			Form1.LiquidSettings.soundPath = textSound.Text.Trim();

			// Cleared and refilled in place, so any other holder of this same ArrayList sees the
			// new contents; AddRange copies the list box's items one by one.
			Form1.AutoNotifyStrings.Clear();
			Form1.AutoNotifyStrings.AddRange(listAutoNotify.Items);

			// An empty ETag makes Form1.UpdateNotifySettings download the calendar again
			if (checkReload.Checked)
				Form1.LiquidSettings.lastEtag = "";
		}

		private System.Windows.Forms.Label labelMinutesOne;
		private System.Windows.Forms.NumericUpDown numMinutesOne;
		private System.Windows.Forms.Label labelMinutesTwo;
		private System.Windows.Forms.NumericUpDown numMinutesTwo;
		private System.Windows.Forms.CheckBox checkTrayNotify;
		private System.Windows.Forms.CheckBox checkMessageNotify;
		private System.Windows.Forms.CheckBox checkEventNotify;
		private System.Windows.Forms.Label labelSound;
		private System.Windows.Forms.TextBox textSound;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label labelAutoNotify;
		private System.Windows.Forms.ListBox listAutoNotify;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.TextBox textAutoNotify;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.CheckBox checkReload;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.OpenFileDialog openSoundDialog;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelMinutesOne = new System.Windows.Forms.Label();
			this.numMinutesOne = new System.Windows.Forms.NumericUpDown();
			this.labelMinutesTwo = new System.Windows.Forms.Label();
			this.numMinutesTwo = new System.Windows.Forms.NumericUpDown();
			this.checkTrayNotify = new System.Windows.Forms.CheckBox();
			this.checkMessageNotify = new System.Windows.Forms.CheckBox();
			this.checkEventNotify = new System.Windows.Forms.CheckBox();
			this.labelSound = new System.Windows.Forms.Label();
			this.textSound = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.labelAutoNotify = new System.Windows.Forms.Label();
			this.listAutoNotify = new System.Windows.Forms.ListBox();
			this.btnRemove = new System.Windows.Forms.Button();
			this.textAutoNotify = new System.Windows.Forms.TextBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.checkReload = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.openSoundDialog = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.numMinutesOne)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numMinutesTwo)).BeginInit();
			this.SuspendLayout();
			// 
			// labelMinutesOne
			// 
			this.labelMinutesOne.AutoSize = true;
			this.labelMinutesOne.Location = new System.Drawing.Point(12, 14);
			this.labelMinutesOne.Name = "labelMinutesOne";
			this.labelMinutesOne.TabIndex = 0;
			this.labelMinutesOne.Text = "&First reminder, minutes before (0 for none):";
			// 
			// numMinutesOne
			// 
			this.numMinutesOne.Location = new System.Drawing.Point(258, 12);
			this.numMinutesOne.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
			this.numMinutesOne.Name = "numMinutesOne";
			this.numMinutesOne.Size = new System.Drawing.Size(60, 20);
			this.numMinutesOne.TabIndex = 1;
			// 
			// labelMinutesTwo
			// 
			this.labelMinutesTwo.AutoSize = true;
			this.labelMinutesTwo.Location = new System.Drawing.Point(12, 40);
			this.labelMinutesTwo.Name = "labelMinutesTwo";
			this.labelMinutesTwo.TabIndex = 2;
			this.labelMinutesTwo.Text = "S&econd reminder, minutes before (0 for none):";
			// 
			// numMinutesTwo
			// 
			this.numMinutesTwo.Location = new System.Drawing.Point(258, 38);
			this.numMinutesTwo.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
			this.numMinutesTwo.Name = "numMinutesTwo";
			this.numMinutesTwo.Size = new System.Drawing.Size(60, 20);
			this.numMinutesTwo.TabIndex = 3;
			// 
			// checkTrayNotify
			// 
			this.checkTrayNotify.AutoSize = true;
			this.checkTrayNotify.Location = new System.Drawing.Point(12, 66);
			this.checkTrayNotify.Name = "checkTrayNotify";
			this.checkTrayNotify.TabIndex = 4;
			this.checkTrayNotify.Text = "Show a &tray notice";
			this.checkTrayNotify.UseVisualStyleBackColor = true;
			// 
			// checkMessageNotify
			// 
			this.checkMessageNotify.AutoSize = true;
			this.checkMessageNotify.Location = new System.Drawing.Point(12, 89);
			this.checkMessageNotify.Name = "checkMessageNotify";
			this.checkMessageNotify.TabIndex = 5;
			this.checkMessageNotify.Text = "Show a &message";
			this.checkMessageNotify.UseVisualStyleBackColor = true;
			// 
			// checkEventNotify
			// 
			this.checkEventNotify.AutoSize = true;
			this.checkEventNotify.Location = new System.Drawing.Point(12, 112);
			this.checkEventNotify.Name = "checkEventNotify";
			this.checkEventNotify.TabIndex = 6;
			this.checkEventNotify.Text = "Notify me when an event &starts";
			this.checkEventNotify.UseVisualStyleBackColor = true;
			// 
			// labelSound
			// 
			this.labelSound.AutoSize = true;
			this.labelSound.Location = new System.Drawing.Point(12, 140);
			this.labelSound.Name = "labelSound";
			this.labelSound.TabIndex = 7;
			this.labelSound.Text = "S&ound when an event starts (.wav):";
			// 
			// textSound
			// 
			this.textSound.Location = new System.Drawing.Point(12, 158);
			this.textSound.Name = "textSound";
			this.textSound.Size = new System.Drawing.Size(225, 20);
			this.textSound.TabIndex = 8;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(243, 156);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 9;
			this.btnBrowse.Text = "&Browse...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// labelAutoNotify
			// 
			this.labelAutoNotify.AutoSize = true;
			this.labelAutoNotify.Location = new System.Drawing.Point(12, 188);
			this.labelAutoNotify.Name = "labelAutoNotify";
			this.labelAutoNotify.TabIndex = 10;
			this.labelAutoNotify.Text = "A&utomatically notify me about events matching (* for all):";
			// 
			// listAutoNotify
			// 
			this.listAutoNotify.FormattingEnabled = true;
			this.listAutoNotify.Location = new System.Drawing.Point(12, 206);
			this.listAutoNotify.Name = "listAutoNotify";
			this.listAutoNotify.Size = new System.Drawing.Size(225, 69);
			this.listAutoNotify.TabIndex = 11;
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(243, 206);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(75, 23);
			this.btnRemove.TabIndex = 12;
			this.btnRemove.Text = "&Remove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// textAutoNotify
			// 
			this.textAutoNotify.Location = new System.Drawing.Point(12, 281);
			this.textAutoNotify.Name = "textAutoNotify";
			this.textAutoNotify.Size = new System.Drawing.Size(225, 20);
			this.textAutoNotify.TabIndex = 13;
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(243, 279);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(75, 23);
			this.btnAdd.TabIndex = 14;
			this.btnAdd.Text = "&Add";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// checkReload
			// 
			this.checkReload.AutoSize = true;
			this.checkReload.Location = new System.Drawing.Point(12, 310);
			this.checkReload.Name = "checkReload";
			this.checkReload.TabIndex = 15;
			this.checkReload.Text = "Re&load the calendar";
			this.checkReload.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(162, 336);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 16;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(243, 336);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 17;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// openSoundDialog
			// 
			this.openSoundDialog.Filter = "Wave sounds (*.wav)|*.wav";
			// 
			// frmSettings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(330, 371);
			this.Controls.Add(this.labelMinutesOne);
			this.Controls.Add(this.numMinutesOne);
			this.Controls.Add(this.labelMinutesTwo);
			this.Controls.Add(this.numMinutesTwo);
			this.Controls.Add(this.checkTrayNotify);
			this.Controls.Add(this.checkMessageNotify);
			this.Controls.Add(this.checkEventNotify);
			this.Controls.Add(this.labelSound);
			this.Controls.Add(this.textSound);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.labelAutoNotify);
			this.Controls.Add(this.listAutoNotify);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.textAutoNotify);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.checkReload);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Settings";
			((System.ComponentModel.ISupportInitialize)(this.numMinutesOne)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numMinutesTwo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
