namespace _3S.ElreVia.ObneLia
{
	partial class LibraryReferenceConverterDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && (components != null) )
			{
				components.Dispose();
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
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(LibraryReferenceConverterDialog));
			System.Windows.Forms.Label label1;
			System.Windows.Forms.GroupBox groupBox1;
			System.Windows.Forms.Label label2;

			label1 = new System.Windows.Forms.Label();
			groupBox1 = new System.Windows.Forms.GroupBox();
			_ignoreRadioButton = new System.Windows.Forms.RadioButton();
			_browseButton = new System.Windows.Forms.Button();
			_displayNameTextBox = new System.Windows.Forms.Label();
			_useRadioButton = new System.Windows.Forms.RadioButton();
			_convertRadioButton = new System.Windows.Forms.RadioButton();
			label2 = new System.Windows.Forms.Label();
			_libraryReferenceTextBox = new System.Windows.Forms.TextBox();
			_rememberCheckBox = new System.Windows.Forms.CheckBox();
			_cancelButton = new System.Windows.Forms.Button();
			_okButton = new System.Windows.Forms.Button();
			groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			componentResourceManager.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(_ignoreRadioButton);
			groupBox1.Controls.Add(_browseButton);
			groupBox1.Controls.Add(_displayNameTextBox);
			groupBox1.Controls.Add(_useRadioButton);
			groupBox1.Controls.Add(_convertRadioButton);
			componentResourceManager.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// _ignoreRadioButton
			// 
			componentResourceManager.ApplyResources(_ignoreRadioButton, "_ignoreRadioButton");
			_ignoreRadioButton.Name = "_ignoreRadioButton";
			_ignoreRadioButton.TabStop = true;
			_ignoreRadioButton.UseVisualStyleBackColor = true;
			_ignoreRadioButton.CheckedChanged += new System.EventHandler(_ignoreRadioButton_CheckedChanged);
			// 
			// _browseButton
			// 
			componentResourceManager.ApplyResources(_browseButton, "_browseButton");
			_browseButton.Name = "_browseButton";
			_browseButton.UseVisualStyleBackColor = true;
			_browseButton.Click += new System.EventHandler(_browseButton_Click);
			// 
			// _displayNameTextBox
			// 
			componentResourceManager.ApplyResources(_displayNameTextBox, "_displayNameTextBox");
			_displayNameTextBox.Name = "_displayNameTextBox";
			// 
			// _useRadioButton
			// 
			componentResourceManager.ApplyResources(_useRadioButton, "_useRadioButton");
			_useRadioButton.Name = "_useRadioButton";
			_useRadioButton.TabStop = true;
			_useRadioButton.UseVisualStyleBackColor = true;
			_useRadioButton.CheckedChanged += new System.EventHandler(_useRadioButton_CheckedChanged);
			// 
			// _convertRadioButton
			// 
			componentResourceManager.ApplyResources(_convertRadioButton, "_convertRadioButton");
			_convertRadioButton.Name = "_convertRadioButton";
			_convertRadioButton.TabStop = true;
			_convertRadioButton.UseVisualStyleBackColor = true;
			_convertRadioButton.CheckedChanged += new System.EventHandler(_convertRadioButton_CheckedChanged);
			// 
			// label2
			// 
			componentResourceManager.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// _libraryReferenceTextBox
			// 
			_libraryReferenceTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			componentResourceManager.ApplyResources(_libraryReferenceTextBox, "_libraryReferenceTextBox");
			_libraryReferenceTextBox.Name = "_libraryReferenceTextBox";
			_libraryReferenceTextBox.ReadOnly = true;
			// 
			// _rememberCheckBox
			// 
			componentResourceManager.ApplyResources(_rememberCheckBox, "_rememberCheckBox");
			_rememberCheckBox.Checked = true;
			_rememberCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			_rememberCheckBox.Name = "_rememberCheckBox";
			_rememberCheckBox.UseVisualStyleBackColor = true;
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			componentResourceManager.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// _okButton
			// 
			this.AcceptButton = this._okButton;
			componentResourceManager.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// LibraryReferenceConverterDialog
			// 
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._rememberCheckBox);
			this.Controls.Add(label2);
			this.Controls.Add(groupBox1);
			this.Controls.Add(this._libraryReferenceTextBox);
			this.Controls.Add(label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LibraryReferenceConverterDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TextBox _libraryReferenceTextBox;
		private System.Windows.Forms.RadioButton _convertRadioButton;
		private System.Windows.Forms.RadioButton _useRadioButton;
		private System.Windows.Forms.Button _browseButton;
		private System.Windows.Forms.Label _displayNameTextBox;
		private System.Windows.Forms.CheckBox _rememberCheckBox;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.RadioButton _ignoreRadioButton;
		private System.Windows.Forms.Button _okButton;
	}
}
