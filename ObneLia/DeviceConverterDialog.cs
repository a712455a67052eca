/*
 * Shows a source device, or a not-installed notice, and lets the user either pick a replacement
 * target device through a nested TargetDeviceDialog or ignore it. Callers must call Initialize
 * before showing the form, because OnLoad reads the source. After an OK result they read Target
 * and Remember. The browse button and its label are enabled only while the "use" option is
 * selected.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace _3S.ElreVia.ObneLia
{
	public class DeviceConverterDialog : Form
	{
		private SourceDeviceDescription		_source;
		private TargetDeviceDescription		_target;
		private bool						_bRemember;
		private IContainer					components;
		private TextBox						_deviceTextBox;
		private RadioButton					_useRadioButton;
		private Button						_browseButton;
		private Label						_displayNameTextBox;
		private CheckBox					_rememberCheckBox;
		private Button						_cancelButton;
		private RadioButton					_ignoreRadioButton;
		private Button						_okButton;
		
		public DeviceConverterDialog()
		{
			InitializeComponent();
		}
		
		internal void Initialize(SourceDeviceDescription source)
		{
			_source				= source;
		}
		
		internal TargetDeviceDescription Target
		{
			get { return _target; }
		}
		
		internal bool Remember
		{
			get { return _bRemember; }
		}
		
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			
			if(_source.IsEmpty)
				_deviceTextBox.Text			= Strings.DeviceNotInstalled;
			else
				_deviceTextBox.Text			= _source.ToString();
			
			_displayNameTextBox.Text		= Strings.DeviceRequired;
			UpdateControlStates();
		}
		
		private void UpdateControlStates()
		{
			_browseButton.Enabled			= _useRadioButton.Checked;
			_displayNameTextBox.Enabled		= _useRadioButton.Checked;
		}
		
		private void _useRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}
		
		private void _ignoreRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControlStates();
		}

		/// <summary>
		/// With "use" selected but nothing browsed, this shows an error and keeps the dialog open.
		/// With "ignore" selected, it drops any target browsed earlier, so Target is null. Setting
		/// DialogResult closes the modal form.
		/// </summary>
		private void _okButton_Click(object sender, EventArgs e)
		{
			if(_useRadioButton.Checked)
			{
				if(_target == null)
				{
					APEnvironment.Engine.MessageService.Error(Strings.DeviceRequired);
					_browseButton.Focus();
					return;
				}
			}
			else if(_ignoreRadioButton.Checked)
				_target					= null;
			
			_bRemember					= _rememberCheckBox.Checked;
			DialogResult				= DialogResult.OK;
		}

		/// <summary>
		/// Cancelling the nested dialog keeps the earlier target and label unchanged.
		/// </summary>
		private void _browseButton_Click(object sender, EventArgs e)
		{
			using TargetDeviceDialog dlg	= new TargetDeviceDialog();
			dlg.Initialize(null);
			if(dlg.ShowDialog(this) == DialogResult.OK)
			{
				_target				= dlg.Result;
				_displayNameTextBox.Text
									= _target.ToString();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The remember box starts checked. Cancel closes the form without setting Target or
		/// Remember.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources	= new ComponentResourceManager(typeof(DeviceConverterDialog));
			_ignoreRadioButton					= new RadioButton();
			_browseButton						= new Button();
			_displayNameTextBox					= new Label();
			_useRadioButton						= new RadioButton();
			_deviceTextBox						= new TextBox();
			_rememberCheckBox					= new CheckBox();
			_cancelButton						= new Button();
			_okButton							= new Button();
			Label label1						= new Label();
			GroupBox groupBox1					= new GroupBox();
			Label label2						= new Label();
			groupBox1.SuspendLayout();
			this.SuspendLayout();
			
			resources.ApplyResources(label1, "label1");
			label1.Name							= "label1";
			
			groupBox1.Controls.Add(_ignoreRadioButton);
			groupBox1.Controls.Add(_browseButton);
			groupBox1.Controls.Add(_displayNameTextBox);
			groupBox1.Controls.Add(_useRadioButton);
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name						= "groupBox1";
			groupBox1.TabStop					= false;
			
			resources.ApplyResources(_ignoreRadioButton, "_ignoreRadioButton");
			_ignoreRadioButton.Name				= "_ignoreRadioButton";
			_ignoreRadioButton.TabStop			= true;
			_ignoreRadioButton.UseVisualStyleBackColor = true;
			_ignoreRadioButton.CheckedChanged	+= new EventHandler(_ignoreRadioButton_CheckedChanged);
			
			resources.ApplyResources(_browseButton, "_browseButton");
			_browseButton.Name					= "_browseButton";
			_browseButton.UseVisualStyleBackColor = true;
			_browseButton.Click					+= new EventHandler(_browseButton_Click);
			
			resources.ApplyResources(_displayNameTextBox, "_displayNameTextBox");
			_displayNameTextBox.Name			= "_displayNameTextBox";
			
			resources.ApplyResources(_useRadioButton, "_useRadioButton");
			_useRadioButton.Name				= "_useRadioButton";
			_useRadioButton.TabStop				= true;
			_useRadioButton.UseVisualStyleBackColor = true;
			_useRadioButton.CheckedChanged		+= new EventHandler(_useRadioButton_CheckedChanged);
			
			resources.ApplyResources(label2, "label2");
			label2.Name							= "label2";
			
			_deviceTextBox.BorderStyle			= BorderStyle.None;
			resources.ApplyResources(_deviceTextBox, "_deviceTextBox");
			_deviceTextBox.Name					= "_deviceTextBox";
			_deviceTextBox.ReadOnly				= true;
			
			resources.ApplyResources(_rememberCheckBox, "_rememberCheckBox");
			_rememberCheckBox.Checked			= true;
			_rememberCheckBox.CheckState		= CheckState.Checked;
			_rememberCheckBox.Name				= "_rememberCheckBox";
			_rememberCheckBox.UseVisualStyleBackColor = true;
			
			_cancelButton.DialogResult			= DialogResult.Cancel;
			resources.ApplyResources(_cancelButton, "_cancelButton");
			_cancelButton.Name					= "_cancelButton";
			_cancelButton.UseVisualStyleBackColor = true;
			
			resources.ApplyResources(_okButton, "_okButton");
			_okButton.Name						= "_okButton";
			_okButton.UseVisualStyleBackColor	= true;
			_okButton.Click						+= new EventHandler(_okButton_Click);
			
			AcceptButton						= _okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode					= AutoScaleMode.Font;
			CancelButton						= _cancelButton;
			this.Controls.Add(_okButton);
			this.Controls.Add(_cancelButton);
			this.Controls.Add(_rememberCheckBox);
			this.Controls.Add(label2);
			this.Controls.Add(groupBox1);
			this.Controls.Add(_deviceTextBox);
			this.Controls.Add(label1);
			FormBorderStyle						= FormBorderStyle.FixedDialog;
			MaximizeBox							= false;
			MinimizeBox							= false;
			this.Name							= "DeviceConverterDialog";
			ShowIcon							= false;
			ShowInTaskbar						= false;
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
