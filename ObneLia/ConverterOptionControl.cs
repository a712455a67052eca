/*
 * Edits converter options on two tabs: a device mapping list and two combo boxes for visualization
 * import settings. The constructor gives the mapping list a fresh MappingModel and splits its
 * width between two columns, and pressing Delete removes the selected mappings from that model.
 * Moving the mouse over tagged controls shows a matching hint in the description label, and
 * leaving restores an italic default text. On Load the combo boxes are filled and preselected from
 * OptionsHelper, and each later selection is written straight back there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using _3S.ElreVia.Controls;
using _3S.ElreVia.Controls.Collections;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.OnlineHelp;
using _3S.ElreVia.ObneLia;

namespace _3S.ElreVia.ObneLia
{
	[AssociatedOnlineHelpTopic("core.ObneLia.Options.chm::/core_obnelia_options_home.htm")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_cds_dlg_options_v23_convert.htm")]
	public class ConverterOptionControl : UserControl
	{
		/// <summary>
		/// Created lazily and shared by OnLoad and OnMouseLeave; disposed in Dispose.
		/// </summary>
		Font _italicFont = null;

		public ConverterOptionControl()
		{
			InitializeComponent();
			_mappingListView.Model = new MappingModel();
			// Integer division; for example, a width of 300 gives columns of 200 and 100.
			_mappingListView.Columns[MappingModel.COLIDX_SOURCE].Width = 2 * _mappingListView.Width / 3;
			_mappingListView.Columns[MappingModel.COLIDX_TARGET].Width = _mappingListView.Width / 3;
		}

		private void _mappingListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Delete)
				return;
			// Each selected view node is mapped to its model node so the model can remove them all
			// in one call.
			MappingNode[] selection = new MappingNode[_mappingListView.SelectedNodes.Count];
			for (int i = 0; i < selection.Length; ++i)
				selection[i] = (MappingNode)_mappingListView.GetModelNode(_mappingListView.SelectedNodes[i]);
			((MappingModel)_mappingListView.Model).RemoveMappings(selection);
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			Control control = sender as Control;
			if (control == null) return;
			String description = null;
			// The "TV" and "WV" tags are set in InitializeComponent; the tab page has no tag, so
			// entering it leaves the label unchanged.
			if (control.Tag is string && (string)control.Tag == "TV")
				description = Strings.ImportTargetvisu_Optionhint;
			else if (control.Tag is string && (string)control.Tag == "WV")
				description = Strings.ImportWebvisu_Optionhint;

			if (description != null)
			{
				// Switches back to the regular font, because OnLoad and OnMouseLeave set it to
				// italic.
				_descriptionLabel.Font = this.Font;
				_descriptionLabel.Text = description;
			}
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			if (_italicFont == null)
				_italicFont = new Font(this.Font, FontStyle.Italic);
			_descriptionLabel.Font = _italicFont;
			_descriptionLabel.Text = Strings.OptionEditor_Hover;
		}

		private void OnLoad(object sender, EventArgs e)
		{
			if (_italicFont == null)
				_italicFont = new Font(this.Font, FontStyle.Italic);
			_descriptionLabel.Font = _italicFont;
			_descriptionLabel.Text = Strings.OptionEditor_Hover;

			_cbTargetvisuImport.Items.Add(Strings.ImportVisu_OptionAskOnce);
			_cbTargetvisuImport.Items.Add(Strings.ImportVisu_OptionAsk);
			_cbTargetvisuImport.Items.Add(Strings.ImportVisu_OptionDevdesc);
			_cbTargetvisuImport.Items.Add(Strings.ImportVisu_OptionImitate23);
			// Items must exist before SelectedIndex is set; setting it raises
			// SelectedIndexChanged, which writes the value just read back to OptionsHelper.
			_cbTargetvisuImport.SelectedIndex = (int)OptionsHelper.TargetvisuSettings;

			_cbWebvisuImport.Items.Add(Strings.ImportVisu_OptionAskOnce);
			_cbWebvisuImport.Items.Add(Strings.ImportVisu_OptionAsk);
			_cbWebvisuImport.Items.Add(Strings.ImportVisu_OptionDevdesc);
			_cbWebvisuImport.Items.Add(Strings.ImportVisu_OptionImitate23);
			_cbWebvisuImport.SelectedIndex = (int)OptionsHelper.WebvisuSettings;
		}

		private void _cbTargetvisuImport_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The index is cast directly to the enum, so the item order added in OnLoad must match
			// the enum's value order.
			OptionsHelper.TargetvisuSettings = (VisuTargetsettingConversion)_cbTargetvisuImport.SelectedIndex;
		}

		private void _cbWebvisuImport_SelectedIndexChanged(object sender, EventArgs e)
		{
			OptionsHelper.WebvisuSettings = (VisuTargetsettingConversion)_cbWebvisuImport.SelectedIndex;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			// Releases the italic font if it was ever created.
			if (disposing && (_italicFont != null)) {
				_italicFont.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private IContainer components = null;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage _DevicesTabPage;
		private _3S.ElreVia.Controls.Controls.TreeTableView _mappingListView;
		private System.Windows.Forms.Label _descriptionLabel;
		private System.Windows.Forms.TabPage _VisualizationsTabPage;
		private System.Windows.Forms.ComboBox _cbWebvisuImport;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox _cbTargetvisuImport;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConverterOptionControl));
			System.Windows.Forms.Label label1;
			this.label4 = new System.Windows.Forms.Label();
			this._mappingListView = new _3S.ElreVia.Controls.Controls.TreeTableView();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this._DevicesTabPage = new System.Windows.Forms.TabPage();
			this._VisualizationsTabPage = new System.Windows.Forms.TabPage();
			this._cbWebvisuImport = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this._cbTargetvisuImport = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this._descriptionLabel = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this._DevicesTabPage.SuspendLayout();
			this._VisualizationsTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// _mappingListView
			// 
			this._mappingListView.AllowColumnReorder = false;
			resources.ApplyResources(this._mappingListView, "_mappingListView");
			this._mappingListView.AutoRestoreSelection = false;
			this._mappingListView.BackColor = System.Drawing.SystemColors.Window;
			this._mappingListView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._mappingListView.DoNotShrinkColumnsAutomatically = false;
			this._mappingListView.ForceFocusOnClick = false;
			this._mappingListView.GridLines = true;
			this._mappingListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._mappingListView.HideSelection = false;
			this._mappingListView.ImmediateEdit = false;
			this._mappingListView.Indent = 20;
			this._mappingListView.KeepColumnWidthsAdjusted = false;
			this._mappingListView.Model = null;
			this._mappingListView.MultiSelect = true;
			this._mappingListView.Name = "_mappingListView";
			this._mappingListView.NoSearchStrings = false;
			this._mappingListView.OnlyWhenFocused = false;
			this._mappingListView.OpenEditOnDblClk = true;
			this._mappingListView.ReadOnly = false;
			this._mappingListView.Scrollable = true;
			this._mappingListView.ShowLines = false;
			this._mappingListView.ShowPlusMinus = false;
			this._mappingListView.ShowRootLines = false;
			this._mappingListView.ToggleOnDblClk = false;
			this._mappingListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this._mappingListView_KeyDown);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this._DevicesTabPage);
			this.tabControl1.Controls.Add(this._VisualizationsTabPage);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// _DevicesTabPage
			// 
			this._DevicesTabPage.Controls.Add(label1);
			this._DevicesTabPage.Controls.Add(this._mappingListView);
			resources.ApplyResources(this._DevicesTabPage, "_DevicesTabPage");
			this._DevicesTabPage.Name = "_DevicesTabPage";
			this._DevicesTabPage.UseVisualStyleBackColor = true;
			// 
			// _VisualizationsTabPage
			// 
			this._VisualizationsTabPage.Controls.Add(this.label4);
			this._VisualizationsTabPage.Controls.Add(this._cbWebvisuImport);
			this._VisualizationsTabPage.Controls.Add(this.label3);
			this._VisualizationsTabPage.Controls.Add(this._cbTargetvisuImport);
			this._VisualizationsTabPage.Controls.Add(this.label2);
			this._VisualizationsTabPage.Controls.Add(this._descriptionLabel);
			resources.ApplyResources(this._VisualizationsTabPage, "_VisualizationsTabPage");
			this._VisualizationsTabPage.Name = "_VisualizationsTabPage";
			this._VisualizationsTabPage.UseVisualStyleBackColor = true;
			this._VisualizationsTabPage.MouseEnter += new System.EventHandler(this.OnMouseEnter);
			this._VisualizationsTabPage.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			// 
			// _cbWebvisuImport
			// 
			resources.ApplyResources(this._cbWebvisuImport, "_cbWebvisuImport");
			this._cbWebvisuImport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._cbWebvisuImport.FormattingEnabled = true;
			this._cbWebvisuImport.Name = "_cbWebvisuImport";
			this._cbWebvisuImport.Tag = "WV";
			this._cbWebvisuImport.SelectedIndexChanged += new System.EventHandler(this._cbWebvisuImport_SelectedIndexChanged);
			this._cbWebvisuImport.MouseEnter += new System.EventHandler(this.OnMouseEnter);
			this._cbWebvisuImport.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			this.label3.Tag = "WV";
			this.label3.MouseEnter += new System.EventHandler(this.OnMouseEnter);
			this.label3.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			// 
			// _cbTargetvisuImport
			// 
			resources.ApplyResources(this._cbTargetvisuImport, "_cbTargetvisuImport");
			this._cbTargetvisuImport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._cbTargetvisuImport.FormattingEnabled = true;
			this._cbTargetvisuImport.Name = "_cbTargetvisuImport";
			this._cbTargetvisuImport.Tag = "TV";
			this._cbTargetvisuImport.SelectedIndexChanged += new System.EventHandler(this._cbTargetvisuImport_SelectedIndexChanged);
			this._cbTargetvisuImport.MouseEnter += new System.EventHandler(this.OnMouseEnter);
			this._cbTargetvisuImport.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			this.label2.Tag = "TV";
			this.label2.MouseEnter += new System.EventHandler(this.OnMouseEnter);
			this.label2.MouseLeave += new System.EventHandler(this.OnMouseLeave);
			// 
			// _descriptionLabel
			// 
			this._descriptionLabel.BackColor = System.Drawing.SystemColors.Info;
			this._descriptionLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this._descriptionLabel, "_descriptionLabel");
			this._descriptionLabel.ForeColor = System.Drawing.SystemColors.InfoText;
			this._descriptionLabel.Name = "_descriptionLabel";
			// 
			// ConverterOptionControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl1);
			this.Name = "ConverterOptionControl";
			this.Load += new System.EventHandler(this.OnLoad);
			this.tabControl1.ResumeLayout(false);
			this._DevicesTabPage.ResumeLayout(false);
			this._VisualizationsTabPage.ResumeLayout(false);
			this._VisualizationsTabPage.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
