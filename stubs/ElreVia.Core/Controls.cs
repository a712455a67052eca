// Stand-in of the host IDE's tree-table control library (_3S.ElreVia.Controls): the models, nodes,
// renderers and editors the plug-in uses, and a small working TreeTableView on top of a ListView.
// Only the members the plug-in calls are here.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Controls.Collections;
using _3S.ElreVia.Controls.Controls;

namespace _3S.ElreVia.Controls
{
	public interface ITreeTableNode
	{
		int ChildCount { get; }
		ITreeTableNode GetChild(int nIndex);
		int GetIndex(ITreeTableNode node);
		object GetValue(int nColumnIndex);
		bool HasChildren { get; }
		bool IsEditable(int nColumnIndex);
		ITreeTableNode Parent { get; }
		void SetValue(int nColumnIndex, object value);
		void SwapChildren(int nIndex1, int nIndex2);
	}

	public interface ITreeTableModel
	{
		int ColumnCount { get; }
		string GetColumnName(int nColumnIndex);
		HorizontalAlignment GetColumnAlignment(int nColumnIndex);
		ITreeTableViewRenderer GetRenderer(int nColumnIndex);
		ITreeTableViewEditor GetEditor(int nColumnIndex);
		/// <summary>Invisible root node; its children are the root rows.</summary>
		ITreeTableNode Sentinel { get; }
		/// <summary>Raised whenever the rows change.</summary>
		event EventHandler Changed;
	}

	public class DefaultTreeTableModel : ITreeTableModel
	{
		class Column
		{
			public string _stName;
			public HorizontalAlignment _align;
			public ITreeTableViewRenderer _renderer;
			public ITreeTableViewEditor _editor;
			public bool _bResizable;
		}

		/// <summary>The invisible root node: holds the root rows.</summary>
		class SentinelNode : ITreeTableNode
		{
			internal DefaultTreeTableModel _model;
			internal ArrayList _alChildren = new ArrayList();

			public int ChildCount { get { return _alChildren.Count; } }
			public ITreeTableNode GetChild(int nIndex) { return (ITreeTableNode)_alChildren[nIndex]; }
			public int GetIndex(ITreeTableNode node) { return _alChildren.IndexOf(node); }
			public object GetValue(int nColumnIndex) { return null; }
			public bool HasChildren { get { return _alChildren.Count > 0; } }
			public bool IsEditable(int nColumnIndex) { return false; }
			public ITreeTableNode Parent { get { return null; } }
			public void SetValue(int nColumnIndex, object value) { }

			public void SwapChildren(int nIndex1, int nIndex2)
			{
				object temp = _alChildren[nIndex1];
				_alChildren[nIndex1] = _alChildren[nIndex2];
				_alChildren[nIndex2] = temp;
				_model.RaiseChanged();
			}
		}

		private ArrayList _alColumns = new ArrayList();
		private SentinelNode _sentinel = new SentinelNode();
		private int _nUpdateLock;

		public event EventHandler Changed;

		public DefaultTreeTableModel()
		{
			_sentinel._model = this;
		}

		public void AddColumn(string stName, HorizontalAlignment align, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bResizable)
		{
			Column column = new Column();
			column._stName = stName;
			column._align = align;
			column._renderer = renderer;
			column._editor = editor;
			column._bResizable = bResizable;
			_alColumns.Add(column);
			RaiseChanged();
		}

		public void AddRootNode(ITreeTableNode node)
		{
			InsertRootNode(_sentinel._alChildren.Count, node);
		}

		public void InsertRootNode(int nIndex, ITreeTableNode node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			_sentinel._alChildren.Insert(nIndex, node);
			RaiseChanged();
		}

		public void RemoveRootNode(ITreeTableNode node)
		{
			int nIndex = _sentinel._alChildren.IndexOf(node);
			if (nIndex >= 0)
			{
				_sentinel._alChildren.RemoveAt(nIndex);
				RaiseChanged();
			}
		}

		public ITreeTableNode Sentinel { get { return _sentinel; } }
		public int ColumnCount { get { return _alColumns.Count; } }
		public string GetColumnName(int nColumnIndex) { return ((Column)_alColumns[nColumnIndex])._stName; }
		public HorizontalAlignment GetColumnAlignment(int nColumnIndex) { return ((Column)_alColumns[nColumnIndex])._align; }
		public ITreeTableViewRenderer GetRenderer(int nColumnIndex) { return ((Column)_alColumns[nColumnIndex])._renderer; }
		public ITreeTableViewEditor GetEditor(int nColumnIndex) { return ((Column)_alColumns[nColumnIndex])._editor; }

		/// <summary>Holds back Changed until the matching EndUpdate, which raises it once.</summary>
		internal void BeginUpdate()
		{
			_nUpdateLock++;
		}

		internal void EndUpdate()
		{
			if (--_nUpdateLock == 0)
			{
				RaiseChanged();
			}
		}

		internal void RaiseChanged()
		{
			if (_nUpdateLock == 0 && Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}
	}

	public abstract class AbstractTreeTableModel : ITreeTableModel
	{
		private DefaultTreeTableModel _model = new DefaultTreeTableModel();

		public event EventHandler Changed;

		protected AbstractTreeTableModel()
		{
			_model.Changed += new EventHandler(OnUnderlyingModelChanged);
		}

		protected DefaultTreeTableModel UnderlyingModel { get { return _model; } }
		public ITreeTableNode Sentinel { get { return _model.Sentinel; } }
		public int ColumnCount { get { return _model.ColumnCount; } }
		public string GetColumnName(int nColumnIndex) { return _model.GetColumnName(nColumnIndex); }
		public HorizontalAlignment GetColumnAlignment(int nColumnIndex) { return _model.GetColumnAlignment(nColumnIndex); }
		public ITreeTableViewRenderer GetRenderer(int nColumnIndex) { return _model.GetRenderer(nColumnIndex); }
		public ITreeTableViewEditor GetEditor(int nColumnIndex) { return _model.GetEditor(nColumnIndex); }

		/// <summary>
		/// Sorts the children of the node (of the sentinel: the root rows) with the comparer, and with
		/// bRecursive their children too; the sort is stable. Raises Changed once.
		/// </summary>
		protected void Sort(ITreeTableNode node, bool bRecursive, IComparer comparer)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
			if (comparer == null)
			{
				throw new ArgumentNullException("comparer");
			}
			_model.BeginUpdate();
			try
			{
				SortChildren(node, bRecursive, comparer);
			}
			finally
			{
				_model.EndUpdate();
			}
		}

		private static void SortChildren(ITreeTableNode node, bool bRecursive, IComparer comparer)
		{
			// insertion sort by neighbour swaps: stable, and needs nothing but SwapChildren
			for (int i = 1; i < node.ChildCount; i++)
			{
				for (int j = i; j > 0 && comparer.Compare(node.GetChild(j - 1), node.GetChild(j)) > 0; j--)
				{
					node.SwapChildren(j - 1, j);
				}
			}
			if (bRecursive)
			{
				for (int i = 0; i < node.ChildCount; i++)
				{
					ITreeTableNode child = node.GetChild(i);
					if (child.HasChildren)
					{
						SortChildren(child, true, comparer);
					}
				}
			}
		}

		private void OnUnderlyingModelChanged(object sender, EventArgs e)
		{
			if (Changed != null)
			{
				Changed(this, e);
			}
		}
	}
}

namespace _3S.ElreVia.Controls.Collections
{
	/// <summary>Read-only list of view nodes.</summary>
	public class TreeTableViewNodeCollection
	{
		private TreeTableViewNode[] _rgNodes;

		internal TreeTableViewNodeCollection(TreeTableViewNode[] rgNodes)
		{
			_rgNodes = rgNodes;
		}

		public int Count { get { return _rgNodes.Length; } }
		public TreeTableViewNode this[int nIndex] { get { return _rgNodes[nIndex]; } }
	}
}

namespace _3S.ElreVia.Controls.Controls
{
	public interface ITreeTableViewRenderer
	{
		string GetText(TreeTableViewNode node, int nColumnIndex, object value);
		FontStyle GetStyle(TreeTableViewNode node, int nColumnIndex);
	}

	public interface ITreeTableViewEditor
	{
		object AcceptEdit(TreeTableViewNode node, Control control);
		Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete);
		bool OneClickEdit(TreeTableViewNode node, int nColumnIndex);
	}

	/// <summary>One row of a TreeTableView: the model node's values as they were at fill time.</summary>
	public class TreeTableViewNode
	{
		private TreeTableView _view;
		private ITreeTableNode _modelNode;
		private object[] _rgCellValues;
		internal ListViewItem _item;

		internal TreeTableViewNode(TreeTableView view, ITreeTableNode modelNode, object[] rgCellValues)
		{
			_view = view;
			_modelNode = modelNode;
			_rgCellValues = rgCellValues;
		}

		public TreeTableView View { get { return _view; } }
		public object[] CellValues { get { return _rgCellValues; } }
		internal ITreeTableNode ModelNode { get { return _modelNode; } }
	}

	public class LabelTreeTableViewRenderer : ITreeTableViewRenderer
	{
		private bool _bPathEllipses;

		public LabelTreeTableViewRenderer(bool bPathEllipses)
		{
			_bPathEllipses = bPathEllipses;
		}

		public string GetText(TreeTableViewNode node, int nColumnIndex, object value)
		{
			return ConvertToString(value);
		}

		public FontStyle GetStyle(TreeTableViewNode node, int nColumnIndex)
		{
			return GetFontStyle(node, nColumnIndex);
		}

		protected virtual string ConvertToString(object value)
		{
			return value == null ? string.Empty : value.ToString();
		}

		protected virtual FontStyle GetFontStyle(TreeTableViewNode node, int nColumnIndex)
		{
			return FontStyle.Regular;
		}
	}

	public class TextBoxTreeTableViewEditor : ITreeTableViewEditor
	{
		public static readonly TextBoxTreeTableViewEditor TextBox = new TextBoxTreeTableViewEditor();

		public object AcceptEdit(TreeTableViewNode node, Control control)
		{
			return control.Text;
		}

		public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
		{
			System.Windows.Forms.TextBox ctlEditor = new System.Windows.Forms.TextBox();
			ctlEditor.Text = cImmediate != '\0' ? cImmediate.ToString() : node._item.SubItems[nColumnIndex].Text;
			if (cImmediate != '\0')
			{
				ctlEditor.SelectionStart = ctlEditor.Text.Length;
			}
			bEditComplete = false;
			return ctlEditor;
		}

		public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
		{
			return false;
		}
	}

	/// <summary>
	/// Shows the model's columns and rows (children indented below their parents) through the
	/// columns' renderers, and edits a cell on double-click through the column's editor.
	/// </summary>
	public class TreeTableView : ListView
	{
		private ITreeTableModel _model;
		private Font[] _rgStyleFonts = new Font[16];
		private Control _ctlEdit;
		private TreeTableViewNode _editNode;
		private int _nEditColumn;
		private ITreeTableViewEditor _editor;

		public TreeTableView()
		{
			this.View = System.Windows.Forms.View.Details;
			this.FullRowSelect = true;
		}

		public bool AutoRestoreSelection { get; set; }
		public bool DoNotShrinkColumnsAutomatically { get; set; }
		public bool ForceFocusOnClick { get; set; }
		public bool ImmediateEdit { get; set; }
		public int Indent { get; set; }
		public bool KeepColumnWidthsAdjusted { get; set; }
		public bool NoSearchStrings { get; set; }
		public bool OnlyWhenFocused { get; set; }
		public bool OpenEditOnDblClk { get; set; }
		public bool ReadOnly { get; set; }
		public bool ShowLines { get; set; }
		public bool ShowPlusMinus { get; set; }
		public bool ShowRootLines { get; set; }
		public bool ToggleOnDblClk { get; set; }

		public ITreeTableModel Model
		{
			get
			{
				return _model;
			}
			set
			{
				if (_model != null)
				{
					_model.Changed -= new EventHandler(OnModelChanged);
				}
				_model = value;
				if (_model != null)
				{
					_model.Changed += new EventHandler(OnModelChanged);
				}
				Columns.Clear();
				Fill();
			}
		}

		public TreeTableViewNodeCollection SelectedNodes
		{
			get
			{
				TreeTableViewNode[] rgNodes = new TreeTableViewNode[SelectedIndices.Count];
				for (int i = 0; i < rgNodes.Length; i++)
				{
					rgNodes[i] = (TreeTableViewNode)Items[SelectedIndices[i]].Tag;
				}
				return new TreeTableViewNodeCollection(rgNodes);
			}
		}

		public ITreeTableNode GetModelNode(TreeTableViewNode node)
		{
			return node != null && node.View == this ? node.ModelNode : null;
		}

		/// <summary>
		/// Edits a cell as a double-click does: the column's editor either completes at once, or
		/// gives a control that is placed over the cell until Enter or leaving it (accept) or
		/// Escape (drop). The accepted value goes to the model node's SetValue.
		/// </summary>
		public void EditCell(int nRow, int nColumn)
		{
			EndEdit(false);
			if (_model == null || ReadOnly || nRow < 0 || nRow >= Items.Count || nColumn < 0 || nColumn >= _model.ColumnCount)
			{
				return;
			}
			TreeTableViewNode viewNode = (TreeTableViewNode)Items[nRow].Tag;
			ITreeTableNode modelNode = viewNode.ModelNode;
			ITreeTableViewEditor editor = _model.GetEditor(nColumn);
			if (editor == null || !modelNode.IsEditable(nColumn))
			{
				return;
			}
			bool bEditComplete = false;
			Control control = editor.BeginEdit(viewNode, nColumn, '\0', ref bEditComplete);
			if (control == null)
			{
				return;
			}
			if (bEditComplete)
			{
				object value = editor.AcceptEdit(viewNode, control);
				control.Dispose();
				modelNode.SetValue(nColumn, value);
				return;
			}
			_ctlEdit = control;
			_editNode = viewNode;
			_nEditColumn = nColumn;
			_editor = editor;
			control.Bounds = GetCellBounds(nRow, nColumn);
			control.PreviewKeyDown += new PreviewKeyDownEventHandler(OnEditPreviewKeyDown);
			control.KeyDown += new KeyEventHandler(OnEditKeyDown);
			control.LostFocus += new EventHandler(OnEditLostFocus);
			Controls.Add(control);
			control.BringToFront();
			control.Focus();
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (!OpenEditOnDblClk || ReadOnly)
			{
				return;
			}
			Point pt = PointToClient(Control.MousePosition);
			ListViewItem item = GetItemAt(pt.X, pt.Y);
			if (item == null)
			{
				return;
			}
			for (int nColumn = 0; nColumn < Columns.Count; nColumn++)
			{
				if (GetCellBounds(item.Index, nColumn).Contains(pt))
				{
					EditCell(item.Index, nColumn);
					return;
				}
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			ClearStyleFonts();
			Fill();
		}

		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing)
			{
				if (_model != null)
				{
					_model.Changed -= new EventHandler(OnModelChanged);
				}
				ClearStyleFonts();
			}
			base.Dispose(bDisposing);
		}

		private void OnModelChanged(object sender, EventArgs e)
		{
			Fill();
		}

		/// <summary>Builds missing columns and fills the rows anew from the model.</summary>
		private void Fill()
		{
			EndEdit(false);
			BeginUpdate();
			try
			{
				Items.Clear();
				if (_model == null)
				{
					Columns.Clear();
					return;
				}
				if (Columns.Count != _model.ColumnCount)
				{
					Columns.Clear();
					int nWidth = Math.Max(60, ClientSize.Width / Math.Max(1, _model.ColumnCount));
					for (int nColumn = 0; nColumn < _model.ColumnCount; nColumn++)
					{
						Columns.Add(_model.GetColumnName(nColumn), nWidth, _model.GetColumnAlignment(nColumn));
					}
				}
				AddRows(_model.Sentinel, 0);
			}
			finally
			{
				EndUpdate();
			}
		}

		private void AddRows(ITreeTableNode parent, int nLevel)
		{
			for (int i = 0; i < parent.ChildCount; i++)
			{
				ITreeTableNode modelNode = parent.GetChild(i);
				int nColumns = _model.ColumnCount;
				object[] rgValues = new object[nColumns];
				for (int nColumn = 0; nColumn < nColumns; nColumn++)
				{
					rgValues[nColumn] = modelNode.GetValue(nColumn);
				}
				TreeTableViewNode viewNode = new TreeTableViewNode(this, modelNode, rgValues);
				ListViewItem item = new ListViewItem();
				item.Tag = viewNode;
				viewNode._item = item;
				for (int nColumn = 0; nColumn < nColumns; nColumn++)
				{
					ITreeTableViewRenderer renderer = _model.GetRenderer(nColumn);
					string stText = renderer != null
						? renderer.GetText(viewNode, nColumn, rgValues[nColumn])
						: (rgValues[nColumn] == null ? string.Empty : rgValues[nColumn].ToString());
					if (nColumn == 0)
					{
						item.Text = new string(' ', nLevel * 2) + stText;
					}
					else
					{
						item.SubItems.Add(stText);
					}
				}
				if (nColumns > 0 && _model.GetRenderer(0) != null)
				{
					FontStyle style = _model.GetRenderer(0).GetStyle(viewNode, 0);
					if (style != FontStyle.Regular)
					{
						item.Font = GetStyleFont(style);
					}
				}
				Items.Add(item);
				if (modelNode.HasChildren)
				{
					AddRows(modelNode, nLevel + 1);
				}
			}
		}

		private Font GetStyleFont(FontStyle style)
		{
			int nStyle = (int)style & 15;
			if (_rgStyleFonts[nStyle] == null)
			{
				_rgStyleFonts[nStyle] = new Font(Font, style);
			}
			return _rgStyleFonts[nStyle];
		}

		private void ClearStyleFonts()
		{
			for (int i = 0; i < _rgStyleFonts.Length; i++)
			{
				if (_rgStyleFonts[i] != null)
				{
					_rgStyleFonts[i].Dispose();
					_rgStyleFonts[i] = null;
				}
			}
		}

		/// <summary>The cell's rectangle in client coordinates, columns taken in display order.</summary>
		private Rectangle GetCellBounds(int nRow, int nColumn)
		{
			Rectangle rcRow = Items[nRow].GetBounds(ItemBoundsPortion.Entire);
			int nX = rcRow.X;
			foreach (ColumnHeader header in Columns)
			{
				if (header.DisplayIndex < Columns[nColumn].DisplayIndex)
				{
					nX += header.Width;
				}
			}
			return new Rectangle(nX, rcRow.Y, Columns[nColumn].Width, rcRow.Height);
		}

		private void OnEditPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// keep Enter and Escape from the dialog's accept and cancel buttons
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				e.IsInputKey = true;
			}
		}

		private void OnEditKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				e.SuppressKeyPress = true;
				EndEdit(e.KeyCode == Keys.Enter);
			}
		}

		private void OnEditLostFocus(object sender, EventArgs e)
		{
			EndEdit(true);
		}

		/// <summary>Removes the open edit control; with bAccept its value goes to the model.</summary>
		private void EndEdit(bool bAccept)
		{
			Control control = _ctlEdit;
			if (control == null)
			{
				return;
			}
			_ctlEdit = null;
			control.PreviewKeyDown -= new PreviewKeyDownEventHandler(OnEditPreviewKeyDown);
			control.KeyDown -= new KeyEventHandler(OnEditKeyDown);
			control.LostFocus -= new EventHandler(OnEditLostFocus);
			object value = bAccept ? _editor.AcceptEdit(_editNode, control) : null;
			ITreeTableNode modelNode = _editNode.ModelNode;
			bool bFocused = control.Focused;
			Controls.Remove(control);
			if (bFocused)
			{
				Focus();
			}
			// disposed later: this may run inside one of the control's own event handlers
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(control.Dispose));
			}
			else
			{
				control.Dispose();
			}
			if (bAccept)
			{
				modelNode.SetValue(_nEditColumn, value);
			}
		}
	}
}
