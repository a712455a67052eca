using System;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Controls;

namespace _3S.ElreVia.ObneLia
{
	/// <summary>
	/// Dialog for selecting the 2.3 target of a device mapping
	/// </summary>
	public class SourceDeviceDialog : Form
	{
		#region Fields

		SourceDeviceDescription		_source;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private _3S.ElreVia.Controls.Controls.TreeTableView _sourceListView;
		private System.Windows.Forms.Button _btnCancel;
		private System.Windows.Forms.Button _btnOK;
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor
		/// </summary>
		public SourceDeviceDialog()
		{
			InitializeComponent();

			if (!this.DesignMode)
			{
				_sourceListView.Model = new TargetModel();
				_sourceListView.DoubleClick += new EventHandler(_btnOK_Click);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Selects the row of the current 2.3 target, if it is listed.
		/// </summary>
		public void Initialize(SourceDeviceDescription source)
		{
			foreach (ListViewItem item in _sourceListView.Items)
			{
				TargetNode node = (TargetNode)_sourceListView.GetModelNode((TreeTableViewNode)item.Tag);
				item.Selected = node.Source.Equals(source);
			}
		}

		#region Event Handler
		private void _btnOK_Click(object sender, System.EventArgs e)
		{
			if (_sourceListView.SelectedNodes.Count > 0)
			{
				_source = ((TargetNode)_sourceListView.GetModelNode(_sourceListView.SelectedNodes[0])).Source;
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else
			{
				_sourceListView.Focus();
				// Nothing is selected, so the dialog stays open.
			}
		}
		#endregion Event Handler

		/// <summary>
		/// Null until OK is accepted.
		/// </summary>
		public SourceDeviceDescription Result
		{
			get { return _source; }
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourceDeviceDialog));
			this._sourceListView = new _3S.ElreVia.Controls.Controls.TreeTableView();
			this._btnCancel = new System.Windows.Forms.Button();
			this._btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _sourceListView
			// 
			resources.ApplyResources(this._sourceListView, "_sourceListView");
			this._sourceListView.GridLines = true;
			this._sourceListView.HideSelection = false;
			this._sourceListView.MultiSelect = false;
			this._sourceListView.Name = "_sourceListView";
			this._sourceListView.ReadOnly = true;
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
			// SourceDeviceDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AcceptButton = this._btnOK;
			this.CancelButton = this._btnCancel;
			this.Controls.Add(this._sourceListView);
			this.Controls.Add(this._btnCancel);
			this.Controls.Add(this._btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SourceDeviceDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion Windows Form Designer generated code
	}
}
