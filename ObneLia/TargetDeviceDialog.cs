/*
 * Lets the user pick a device from an embedded catalogue, or choose no device, and returns the
 * choice as a TargetDeviceDescription. The constructor places the catalogue control in the panel,
 * wires its selection and double-click events, and then calls Initialize. Callers may call
 * Initialize again with an existing target before showing the form. Radio-button clicks and
 * catalogue selection changes all go through UpdateControlStates, which decides whether OK is
 * enabled. Pressing OK, or double-clicking the catalogue, fills Result and closes the dialog with
 * DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.ObneLia
{
	/// <summary>
	/// Dialog for selecting the target device of an interface instance
	/// </summary>
	public class TargetDeviceDialog : Form
	{
		#region Fields

		/// <summary>
		/// Assigned only in the OK handler, so it stays null if the dialog is cancelled.
		/// </summary>
		TargetDeviceDescription		_target;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel _cataloguePanel;
		private System.Windows.Forms.Button _btnCancel;
		private System.Windows.Forms.Button _btnOK;
		private System.Windows.Forms.RadioButton _noneRadioButton;
		private System.Windows.Forms.RadioButton _selectRadioButton;
		private System.Windows.Forms.GroupBox groupBox1;

		IDeviceCatalogue			_catalogue;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public TargetDeviceDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (!this.DesignMode)
			{
				_catalogue = APEnvironment.CreateFirstDeviceCatalogue();
				_catalogue.Filter = APEnvironment.CreatePLCFilter();

				_catalogue.Control.Dock = DockStyle.Fill;
				_cataloguePanel.Controls.Add(_catalogue.Control);
				_catalogue.SelectionChanged += new EventHandler(_catalogue_SelectionChanged);
				// Double-click reuses the OK handler, so the same rules apply: if nothing is
				// selected, it only moves focus back to the catalogue.
				_catalogue.Control.DoubleClick += new EventHandler(_btnOK_Click);

				//laden der Default - Properties
				Initialize(null);
			}
		}
		#endregion

		#region Methods
		public void Initialize(TargetDeviceDescription target)
		{
			// Without a previous target, the none option is disabled and selection is forced. With
			// a target, an empty one preselects none.
			if (null == target)
			{
				_noneRadioButton.Enabled = false;
				_selectRadioButton.Checked = true;
			}
			else
			{
				_noneRadioButton.Enabled = true;
				_noneRadioButton.Checked = target.IsEmpty;
				_selectRadioButton.Checked = !_noneRadioButton.Checked;
			}
			UpdateControlStates();
		}

		#region Event Handler
		private void _btnOK_Click(object sender, System.EventArgs e)
		{
			if (_selectRadioButton.Checked)
			{
				IDeviceDescription device = _catalogue.SelectedDevice;
				if (null != device)
				{
					_target = new TargetDeviceDescription();
					_target.DeviceId = device.DeviceIdentification.Id;
					_target.TypeId = device.DeviceIdentification.Type;
					_target.Version = device.DeviceIdentification.Version;
					_target.DisplayName = device.DeviceInfo.Name;
					_target.Vendor = device.DeviceInfo.Vendor;
					this.DialogResult = DialogResult.OK;
					this.Close();
				}
				else
				{
					// Nothing is selected, so the dialog stays open and focus returns to the
					// catalogue.
					_catalogue.Control.Focus();
				}
			}
			else
			{
				// Choosing none still closes with OK, returning a default-constructed description
				// to mean no device.
				_target = new TargetDeviceDescription();	// empty device
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void _selectRadioButton_Click(object sender, System.EventArgs e)
		{
			UpdateControlStates();
		}

		private void _noneRadioButton_Click(object sender, System.EventArgs e)
		{
			UpdateControlStates();
		}

		private void _catalogue_SelectionChanged(object sender, System.EventArgs e)
		{
			UpdateControlStates();
		}


		#endregion Event Handler

		/// <summary>
		/// Zustand der Controls an Radiobuttons anpassen
		/// </summary>
		private void UpdateControlStates()
		{
			// When selecting, OK needs a catalogue selection. When none is checked, the catalogue
			// is disabled and OK is enabled.
			if (_selectRadioButton.Checked)
			{
				_catalogue.Control.Enabled = true;
				_btnOK.Enabled = (_catalogue.SelectedDevice != null);
			}
			else
			{
				_catalogue.Control.Enabled = false;
				_btnOK.Enabled = true;
			}
		}

		/// <summary>
		/// Read this after ShowDialog returns OK; before that it is null.
		/// </summary>
		public TargetDeviceDescription Result
		{
			get { return _target; }
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion Methods

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TargetDeviceDialog));
			this._cataloguePanel = new System.Windows.Forms.Panel();
			this._btnCancel = new System.Windows.Forms.Button();
			this._btnOK = new System.Windows.Forms.Button();
			this._noneRadioButton = new System.Windows.Forms.RadioButton();
			this._selectRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _cataloguePanel
			// 
			resources.ApplyResources(this._cataloguePanel, "_cataloguePanel");
			this._cataloguePanel.Name = "_cataloguePanel";
			// 
			// _btnCancel
			// 
			resources.ApplyResources(this._btnCancel, "_btnCancel");
			this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._btnCancel.Name = "_btnCancel";
			// 
			// _btnOK
			// 
			resources.ApplyResources(this._btnOK, "_btnOK");
			this._btnOK.Name = "_btnOK";
			this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
			// 
			// _noneRadioButton
			// 
			resources.ApplyResources(this._noneRadioButton, "_noneRadioButton");
			this._noneRadioButton.Name = "_noneRadioButton";
			this._noneRadioButton.TabStop = true;
			this._noneRadioButton.UseVisualStyleBackColor = true;
			this._noneRadioButton.Click += new System.EventHandler(this._noneRadioButton_Click);
			// 
			// _selectRadioButton
			// 
			resources.ApplyResources(this._selectRadioButton, "_selectRadioButton");
			this._selectRadioButton.Name = "_selectRadioButton";
			this._selectRadioButton.TabStop = true;
			this._selectRadioButton.UseVisualStyleBackColor = true;
			this._selectRadioButton.Click += new System.EventHandler(this._selectRadioButton_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this._cataloguePanel);
			this.groupBox1.Controls.Add(this._selectRadioButton);
			this.groupBox1.Controls.Add(this._noneRadioButton);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// TargetDeviceDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this._btnCancel);
			this.Controls.Add(this._btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TargetDeviceDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion Windows Form Designer generated code
	}
}
