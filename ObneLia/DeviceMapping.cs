/*
 * Two flat tree-table models back a device-mapping settings page: one edits a persisted table of
 * source-device to target-device mappings, the other lists source devices read from the registry
 * plus a "None" entry for picking. MappingModel loads the hashtable from
 * OptionsHelper.DeviceMapping, refreshes display names from the registry and the device
 * repository, and adds one MappingNode per entry plus a trailing empty row. An edit goes from a
 * dialog-based editor to MappingNode.SetValue and then into the model. The model updates the
 * hashtable, writes it back to OptionsHelper, replaces the row and re-sorts.
 * SourceDeviceDescription equality and hashing use only Id and Version, which is what lets it
 * serve as the hashtable key.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.Controls;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Objects;

using Microsoft.Win32;

namespace _3S.ElreVia.ObneLia
{
	#region Mapping model

	class MappingModel : AbstractTreeTableModel
	{
	  public const int COLIDX_SOURCE = 0;
		public const int COLIDX_TARGET = 1;
		
		#region IComparer implementation

		/// <summary>
		/// Orders mapping rows by the source's display string, ordinal and case-insensitive, with
		/// empty strings last. Only an empty source gives an empty ToString, so the placeholder row
		/// always sorts to the bottom.
		/// </summary>
		class Comparer : System.Collections.IComparer
		{
			public static readonly IComparer Singleton = new Comparer();

			#region IComparer Member

			public int Compare(object x, object y)
			{
				MappingNode nx = (MappingNode) x;
				MappingNode ny = (MappingNode) y;
		
				// first: compare names
				if(nx.Source.ToString() == ny.Source.ToString())
				{
					return 0;
				}
				else if(nx.Source.ToString().Length == 0)
				{
					return 1;
				}
				else if(ny.Source.ToString().Length == 0)
				{
					return -1;
				}
				else
				{
					return string.Compare(nx.Source.ToString(), ny.Source.ToString(), StringComparison.OrdinalIgnoreCase);
				}
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// The mapping table, keyed by SourceDeviceDescription with TargetDeviceDescription values.
		/// It is the object read from and written back to OptionsHelper.DeviceMapping on every
		/// change.
		/// </summary>
		private Hashtable _htMapping;
		
		public MappingModel()
		{
			this.UnderlyingModel.AddColumn(
				Strings.DeviceMappingSource,
				HorizontalAlignment.Left,
				new SourceDeviceLabelTreeTableViewRenderer(),
				new SourceDeviceLabelTreeTableViewEditor(),
				true
				);
			this.UnderlyingModel.AddColumn(
				Strings.DeviceMappingTarget,
				HorizontalAlignment.Left,
				new LabelTreeTableViewRenderer(false),
				new TargetDeviceLabelTreeTableViewEditor(),
				true
				);				

			// mappings
			_htMapping = OptionsHelper.DeviceMapping;

			// update mapping entries
			UpdateEntries(_htMapping);

			foreach(DictionaryEntry entry in _htMapping)
			{
				MappingNode node = new MappingNode(this, entry.Key as SourceDeviceDescription, entry.Value as TargetDeviceDescription);
				this.UnderlyingModel.AddRootNode(node);
			}
			SortAndEnsureEmptyLine();
		}
		
		/// <summary>
		/// Called from MappingNode.SetValue when the source cell is edited. The edited row is
		/// discarded, not mutated, and a new node carrying the same target is added. For example,
		/// editing the empty placeholder row to source X removes nothing from the table, since the
		/// empty key is absent. It then stores X -&gt; empty target, and SortAndEnsureEmptyLine
		/// appends a fresh placeholder.
		/// </summary>
		public void SetMappingSource(MappingNode node, SourceDeviceDescription source)
		{
			// remove old
			_htMapping.Remove(node.Source);
			this.UnderlyingModel.RemoveRootNode(node);
			// a row that already maps the new source gives way, as its mapping is replaced
			for(int i = this.UnderlyingModel.Sentinel.ChildCount - 1; i >= 0; i--)
			{
				if(((MappingNode) this.UnderlyingModel.Sentinel.GetChild(i)).Source.Equals(source))
				{
					this.UnderlyingModel.RemoveRootNode(this.UnderlyingModel.Sentinel.GetChild(i));
				}
			}
			
			// add new
			_htMapping[source] = node.Target;
			OptionsHelper.DeviceMapping = _htMapping;
			
			this.UnderlyingModel.AddRootNode(new MappingNode(this, source, node.Target));

			SortAndEnsureEmptyLine();
		}

		/// <summary>
		/// Called from MappingNode.SetValue for the target column. The key is the row's current
		/// source. The row is rebuilt because MappingNode has no setters.
		/// </summary>
		public void SetMappingTarget(MappingNode node, TargetDeviceDescription target)
		{
			// update mapping
			_htMapping[node.Source] = target;
			OptionsHelper.DeviceMapping = _htMapping;

			// replace node
			this.UnderlyingModel.RemoveRootNode(node);
			this.UnderlyingModel.AddRootNode(new MappingNode(this, node.Source, target));

			SortAndEnsureEmptyLine();
		}

		/// <summary>
		/// Throws on a null array. Each node's source is dropped from the table, the whole table is
		/// persisted once after the loop, and then the list is re-sorted.
		/// </summary>
		public void RemoveMappings(MappingNode[] nodes)
		{
			if(nodes == null)
			{
				throw new ArgumentNullException("nodes");
			}
			
			foreach(MappingNode node in nodes)
			{
				// remove node/mapping
				_htMapping.Remove(node.Source);
				this.UnderlyingModel.RemoveRootNode(node);
			}
			OptionsHelper.DeviceMapping = _htMapping;

			SortAndEnsureEmptyLine();
		}

		/// <summary>
		/// Runs after every change so the list stays sorted and ends in exactly one placeholder
		/// row. Because the comparer puts empty sources last, checking only the final child is
		/// enough to know whether a placeholder exists.
		/// </summary>
		private void SortAndEnsureEmptyLine()
		{
			// sort
			base.Sort(this.Sentinel, true, Comparer.Singleton);

			// ensure empty line at the end
			if(this.UnderlyingModel.Sentinel.ChildCount == 0
				|| !((MappingNode) this.UnderlyingModel.Sentinel.GetChild(this.UnderlyingModel.Sentinel.ChildCount - 1)).Source.IsEmpty)
			{
				this.UnderlyingModel.AddRootNode(new MappingNode(this, new SourceDeviceDescription(), new TargetDeviceDescription()));
			}
		}
		
		/// <summary>
		/// Mutates the keys and values of htMappings in place to refresh their names. This does not
		/// disturb the hashtable, because Name and Vendor take no part in GetHashCode or Equals.
		/// </summary>
		private void UpdateEntries(Hashtable htMappings)
		{
			// load map of .target files
			Hashtable installedDevices = new Hashtable();
			using RegistryKey key = Registry.LocalMachine.OpenSubKey(DeviceMapper.KEY_TARGETS);
			// A missing registry key just means no source device counts as installed.
			if (key != null)
			{
				string[] rgTypes = key.GetSubKeyNames();
				foreach (string id in rgTypes)
				{
					try
					{
						using RegistryKey subkey = key.OpenSubKey(id);
						SourceDeviceDescription source = DeviceMapper.GetSourceDevice(subkey);
						if (source != null)
						{
							// Key and value are the same object, so a lookup with an equal stored
							// key (same Id and Version) returns the registry copy with current
							// name and vendor.
							installedDevices[source] = source;
						}
					} 
					catch 
					{ 
					}
				}
			}
			
			// update device mapping names
			foreach(DictionaryEntry entry in htMappings)
			{
				SourceDeviceDescription source = entry.Key as SourceDeviceDescription;
				TargetDeviceDescription target = entry.Value as TargetDeviceDescription;
				
				// update source device names
				if (installedDevices.ContainsKey(entry.Key))
				{
					SourceDeviceDescription installed = installedDevices[entry.Key] as SourceDeviceDescription;
					source.Name = installed.Name;
					source.Vendor = installed.Vendor;
				}
			  else if(source.Id > 0)
				{
					source.Name = Strings.DeviceNotInstalled;
				}

				// update target device names
				if(!target.IsEmpty)
				{
					IDeviceIdentification deviceid = APEnvironment.DeviceRepository.CreateDeviceIdentification(
						target.TypeId, target.DeviceId, target.Version);
					IDeviceDescription descr = APEnvironment.DeviceRepository.GetDevice(deviceid);
					// If the repository does not know the device, DisplayName stays as it was. A
					// null DisplayName makes the target's ToString show the not-installed text.
					if(descr != null)
					{
						target.DisplayName = descr.DeviceInfo.Name;
						target.Vendor = descr.DeviceInfo.Vendor;
					}
				}
			}
		}
	}

	/// <summary>
	/// One row of the mapping list: a required source and a target, which may be null. It has no
	/// children, and its edits are forwarded to the owning model, which replaces this instance.
	/// </summary>
	class MappingNode : ITreeTableNode
	{
		private MappingModel							_model;
		private SourceDeviceDescription	_source;
		private TargetDeviceDescription	_target;

		public MappingNode(MappingModel model, SourceDeviceDescription source, TargetDeviceDescription target)
		{
			if(model == null)
			{
				throw new ArgumentNullException("model");
			}
			else if(source == null)
			{
				throw new ArgumentNullException("source");
			}

			_model = model;
			_source = source;
			_target = target;
		}
		
		public SourceDeviceDescription	Source 
		{
			get
			{
				return _source;
			}
		}
		
		public TargetDeviceDescription Target 
		{
			get
			{
				return _target;
			}
		}

		#region ITreeTableNode implementation

		public int ChildCount
		{
			get
			{
				return 0;
			}
		}

		public ITreeTableNode GetChild(int nIndex)
		{
			throw new ArgumentOutOfRangeException("nIndex");
		}

		public int GetIndex(ITreeTableNode node)
		{
			return -1;
		}

		/// <summary>
		/// Column 0 returns the source and column 1 the target. Any other index throws.
		/// </summary>
		public object GetValue(int nColumnIndex)
		{
			switch(nColumnIndex)
			{
			case MappingModel.COLIDX_SOURCE:
				return _source;
			case MappingModel.COLIDX_TARGET:
				return _target;
			default:
				throw new ArgumentOutOfRangeException("nColumnIndex");
			}
		}

		public bool HasChildren
		{
			get
			{
				return false;
			}
		}

		public bool IsEditable(int nColumnIndex)
		{
			return true;
		}

		public ITreeTableNode Parent
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The value arrives as a description object from the column's editor, taken from its
		/// AcceptEdit. After this call the model has removed this node from the list.
		/// </summary>
		public void SetValue(int nColumnIndex, object value)
		{
			switch(nColumnIndex)
			{
				case MappingModel.COLIDX_SOURCE:
					_model.SetMappingSource(this, (SourceDeviceDescription)value);
					break;
				case MappingModel.COLIDX_TARGET:
					_model.SetMappingTarget(this, (TargetDeviceDescription)value);
					break;
				default:
					throw new ArgumentOutOfRangeException("nColumnIndex");
			}
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
		}

		#endregion
	}
	#endregion
	
	#region Mapping renderers and editors

	/// <summary>
	/// Renders the source column. A null or empty source shows the "enter new mapping" prompt in
	/// italics, which marks the trailing placeholder row.
	/// </summary>
	class SourceDeviceLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
	{
		private static string ENTER_NEW_MAPPING_HERE = Strings.DeviceMappingEnterNew;

		public SourceDeviceLabelTreeTableViewRenderer() : base(false)
		{
		}

		protected override string ConvertToString(object value)
		{
			if(value == null
				|| (value is SourceDeviceDescription && ((SourceDeviceDescription) value).IsEmpty))
			{
				return ENTER_NEW_MAPPING_HERE;
			}
			else
			{
				return value.ToString();
			}
		}

		protected override System.Drawing.FontStyle GetFontStyle(TreeTableViewNode node, int nColumnIndex)
		{
			ITreeTableNode modelNode = node.View.GetModelNode(node);
			object oValue = modelNode == null ? null : modelNode.GetValue(nColumnIndex);
			if(oValue == null
				|| (oValue is SourceDeviceDescription && ((SourceDeviceDescription) oValue).IsEmpty))
			{
				return FontStyle.Italic;
			}
			else
			{
				return FontStyle.Regular;
			}
		}
	}

	/// <summary>
	/// Edits the source cell with a modal SourceDeviceDialog instead of an inline control. The
	/// chosen value travels in the Tag of a zero-size TextBox, and AcceptEdit returns that Tag.
	/// </summary>
	class SourceDeviceLabelTreeTableViewEditor : ITreeTableViewEditor
	{
		#region ITreeTableViewEditor implementation

		public object AcceptEdit(TreeTableViewNode node, Control control)
		{
			return control.Tag;
		}

		public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
		{
			if(node == null)
			{
				throw new ArgumentNullException("node");
			}

			TreeTableView view = node.View;
			if(view == null)
			{
				throw new ArgumentException("The node is not associated with a view.");
			}
			
			object oEditValue = null;
			using SourceDeviceDialog dlgSource = new SourceDeviceDialog();
			dlgSource.Initialize(node.CellValues[nColumnIndex] as SourceDeviceDescription);
			// If the dialog is cancelled, the cell's current value is handed back unchanged. The
			// dialog itself is disposed when the method returns, after Result has been read.
			if(dlgSource.ShowDialog(view) == DialogResult.OK)
			{
				oEditValue = dlgSource.Result;
			}
			else
			{
				oEditValue = node.CellValues[nColumnIndex];
			}

			TextBox ctlEditor = new TextBox();
			ctlEditor.Bounds = Rectangle.Empty;
			ctlEditor.Tag = oEditValue;
			// Setting bEditComplete tells the view that the edit is already finished, so no
			// visible editing control is needed.
			bEditComplete = true;

			return ctlEditor;
		}

		public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
		{
			return false;
		}

		#endregion
	}

	/// <summary>
	/// Same scheme as the source editor, using TargetDeviceDialog for the target column.
	/// </summary>
	class TargetDeviceLabelTreeTableViewEditor : ITreeTableViewEditor
	{
		#region ITreeTableViewEditor implementation

		public object AcceptEdit(TreeTableViewNode node, Control control)
		{
			return control.Tag;
		}

		public Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete)
		{
			if(node == null)
			{
				throw new ArgumentNullException("node");
			}

			TreeTableView view = node.View;
			if(view == null)
			{
				throw new ArgumentException("The node is not associated with a view.");
			}
			
			object oEditValue = null;
			using TargetDeviceDialog dlgTarget = new TargetDeviceDialog();
			dlgTarget.Initialize(node.CellValues[nColumnIndex] as TargetDeviceDescription);
			if(dlgTarget.ShowDialog(view) == DialogResult.OK)
			{
				oEditValue = dlgTarget.Result;
			}
			else
			{
				oEditValue = node.CellValues[nColumnIndex];
			}

			TextBox ctlEditor = new TextBox();
			ctlEditor.Bounds = Rectangle.Empty;
			ctlEditor.Tag = oEditValue;
			bEditComplete = true;

			return ctlEditor;
		}

		public bool OneClickEdit(TreeTableViewNode node, int nColumnIndex)
		{
			return false;
		}

		#endregion
	}

	#endregion

	#region Device Mapping Description

	[TypeGuid("{1DDDA2D8-8678-49b9-90A9-946A33E3F7B3}")]
	[StorageVersion("3.3.0.0")]
	public class SourceDeviceDescription : GenericObject2
	{
		/// <summary>
		/// Same ordering as the mapping comparer, applied to descriptions directly: equal strings
		/// give 0, empty strings sort last, and the rest compare ordinal, case-insensitive.
		/// </summary>
		public class NameComparer : System.Collections.IComparer
		{
			public static readonly IComparer Singleton = new NameComparer();

			#region IComparer Member

			public int Compare(object x, object y)
			{
				SourceDeviceDescription sx = (SourceDeviceDescription) x;
				SourceDeviceDescription sy = (SourceDeviceDescription) y;
		
				// first: compare names
				if(sx.ToString() == sy.ToString())
				{
					return 0;
				}
				else if(sx.ToString().Length == 0)
				{
					return 1;
				}
				else if(sy.ToString().Length == 0)
				{
					return -1;
				}
				else
				{
					return string.Compare(sx.ToString(), sy.ToString(), StringComparison.OrdinalIgnoreCase);
				}
			}

			#endregion
		}

		[StorageVersion("3.3.0.0"), DefaultSerialization("Id"), DefaultDuplication(DuplicationMethod.Reference)]
		private int _nId = -1; //	<0 == no source (=empty),
													//	0 == None-Target, 
													//	>0 == specific device

		public bool IsEmpty
		{
			get
			{
				return _nId < 0;
			}
		}

		public bool IsTargetNone
		{
			get
			{
				return _nId == 0;
			}
		}

		public void SetTargetNone()
		{
			_nId = 0;
		}

		public int Id
		{
			get 
			{
				return _nId;
			}
			set
			{
				_nId = value;
			}
		}
		
		[StorageVersion("3.3.0.0"), DefaultSerialization("Version"), DefaultDuplication(DuplicationMethod.Reference)]
		private string _stVersion;
		/// <summary>
		/// A null version reads as an empty string for the "None" entry and as "???" otherwise.
		/// Equals and GetHashCode use this property value, so two descriptions with the same Id and
		/// a null version compare equal.
		/// </summary>
		public string Version
		{
			get
			{
				if(_stVersion != null)
				{
					return _stVersion;
				}
				else
				{
					return IsTargetNone ? string.Empty : "???";
				}
			}
			set
			{
				_stVersion = value;
			}
		}

		private string _stName;
		public string Name
		{
			get
			{
				// For the "None" entry the stored name is ignored and "None" is returned.
				return IsTargetNone ? "None" : _stName;
			}
			set
			{
				_stName = value;
			}
		}

		private string _stVendor;		
		public string Vendor
		{
			get
			{
				if(_stVendor != null)
				{
					return _stVendor;
				}
				else
				{
					return IsTargetNone ? string.Empty : "???";
				}
			}
			set
			{
				_stVendor = value;
			}
		}
		
		#region object overrides

		/// <summary>
		/// Gives "" for empty, the name for "None", and "Name, Version, Vendor" otherwise. The
		/// comparers and the empty-row check depend on the empty case being the only empty string.
		/// </summary>
		public override string ToString()
		{
			if(IsEmpty)
			{
				return string.Empty;
			}
			else if(IsTargetNone)
			{
				return this.Name;
			}
			else
			{
				return string.Format("{0}, {1}, {2}", this.Name, this.Version, this.Vendor);
			}
		}

		/// <summary>
		/// Consistent with Equals, since both use only Id and Version. For example, two
		/// descriptions with Id 5 and version "1.0" hash equally even when their names differ.
		/// </summary>
		public override int GetHashCode() 
		{
			return _nId.GetHashCode() ^ this.Version.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// This accepts obj when its type is this type or derives from it. The `as` cast
			// therefore always succeeds inside the branch.
			if(obj != null && this.GetType().IsAssignableFrom(obj.GetType()))
			{
				SourceDeviceDescription other = obj as SourceDeviceDescription;
				if(this.Id != other.Id)
				{
					return false;
				}
				if(this.Version != other.Version)
				{
					return false;
				}
				return true;
			}
			// else
			return false;
		}
		#endregion
	} 
#endregion
	
	#region Target Device Description
	[TypeGuid("{F57B4A1E-70E7-4e6e-AC81-CD525735EA9F}")]
	[StorageVersion("3.3.0.0")]
	public class TargetDeviceDescription : GenericObject2
	{
		/// <summary>
		/// Only TypeId, DeviceId and Version carry serialization attributes. Vendor and DisplayName
		/// are runtime values that UpdateEntries fills from the device repository.
		/// </summary>
		[StorageVersion("3.3.0.0"), DefaultSerialization("TypeId"), DefaultDuplication(DuplicationMethod.Reference)]
		private int _nTypeId;
		[StorageVersion("3.3.0.0"), DefaultSerialization("DeviceId"), DefaultDuplication(DuplicationMethod.Reference)]
		private string _stDeviceId;
		[StorageVersion("3.3.0.0"), DefaultSerialization("Version"), DefaultDuplication(DuplicationMethod.Reference)]
		private string _stVersion;
		private string _stVendor;
		private string _stDisplayName;
    
		/// <summary>
		/// A target with no device id counts as unset, whatever its type id or version.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return string.IsNullOrEmpty(_stDeviceId);
			}
		}

		public string DisplayName
		{
			get
			{
				return _stDisplayName;
			}
			set
			{
				_stDisplayName = value;
			}
		}

		public int TypeId 
		{
			get
			{
				return _nTypeId;
			}
			set
			{
				_nTypeId = value;
			}
		}
			
		public string DeviceId
		{
			get
			{
				return _stDeviceId;
			}
			set
			{
				_stDeviceId = value;
			}
		}
		
		public string Version 
		{
			get
			{
				return _stVersion;
			}
			set
			{
				_stVersion = value;
			}
		}
		
		public string Vendor
		{
			get
			{
				return _stVendor;
			}
			set
			{
				_stVendor = value;
			}
		}

		#region object overrides

		/// <summary>
		/// The order here is name, vendor, version, which differs from the source's name, version,
		/// vendor.
		/// </summary>
		public override string ToString()
		{
			if(IsEmpty)
			{
				return string.Empty;
			}
			else if(_stDisplayName == null)
			{
				return Strings.DeviceNotInstalled;
			}
			else
			{
				return string.Format("{0}, {1}, {2}", this.DisplayName, this.Vendor, this.Version);
			}
		}

		#endregion
	}
	#endregion

	#region Target Model
	/// <summary>
	/// A read-only list of the source devices registered under the DeviceMapper targets key, with a
	/// "None" row pinned to the top.
	/// </summary>
	class TargetModel : AbstractTreeTableModel
	{
		public const int COLIDX_NAME = 0;
		public const int COLIDX_VERSION = 1;
		public const int COLIDX_VENDOR = 2;
		
		#region IComparer members

		/// <summary>
		/// Empty descriptions sort last. Others are ordered by vendor first and then by the full
		/// display string, both ordinal and case-insensitive. For example, vendor "acme" sorts
		/// before "Beta" regardless of the device names.
		/// </summary>
		class Comparer : System.Collections.IComparer
		{
			public static readonly IComparer Singleton = new Comparer();
			#region IComparer Member

			public int Compare(object x, object y)
			{
				TargetNode nx = (TargetNode) x;
				TargetNode ny = (TargetNode) y;
		
				// first: compare names
				if(nx.Source.ToString() == ny.Source.ToString())
				{
					return 0;
				}
				else if(nx.Source.ToString().Length == 0)
				{
					return 1;
				}
				else if(ny.Source.ToString().Length == 0)
				{
					return -1;
				}

				// vendor
				int result = string.Compare(nx.Source.Vendor, ny.Source.Vendor, StringComparison.OrdinalIgnoreCase);
				// name
				if(result == 0)
					result = string.Compare(nx.Source.ToString(), ny.Source.ToString(), StringComparison.OrdinalIgnoreCase);

				return result;
			}

			#endregion
		}
		#endregion
		
		public TargetModel()
		{
			// The final false argument appears on all three columns here, while the mapping
			// columns pass true.
			this.UnderlyingModel.AddColumn(
				Strings.TargetColumn_Name,
				HorizontalAlignment.Left,
				new TargetLabelTreeTableViewRenderer(TargetLabelTreeTableViewRenderer.ColumnContent.Name),
				TextBoxTreeTableViewEditor.TextBox, false);
			this.UnderlyingModel.AddColumn(
				Strings.TargetColumn_Version, 
				HorizontalAlignment.Left,
				new TargetLabelTreeTableViewRenderer(TargetLabelTreeTableViewRenderer.ColumnContent.Version), 
				TextBoxTreeTableViewEditor.TextBox, false);
			this.UnderlyingModel.AddColumn(
				Strings.TargetColumn_Vendor, 
				HorizontalAlignment.Left,
				new TargetLabelTreeTableViewRenderer(TargetLabelTreeTableViewRenderer.ColumnContent.Vendor), 
				TextBoxTreeTableViewEditor.TextBox, false);

			// load map of .target files
			using RegistryKey key = Registry.LocalMachine.OpenSubKey(DeviceMapper.KEY_TARGETS);
			if (key != null)
			{
				string[] rgTypes = key.GetSubKeyNames();
				foreach (string id in rgTypes)
				{
					try 
					{
						using RegistryKey subkey = key.OpenSubKey(id);
						SourceDeviceDescription dd = DeviceMapper.GetSourceDevice(subkey);
						if (dd != null)
						{
							TargetNode node = new TargetNode(this, dd);
							this.UnderlyingModel.AddRootNode(node);
						}
					} 
					catch 
					{ 
					}
				}
			}
			
			// Sorting happens before the "None" row is inserted, so that row stays first and never
			// moves under the comparer.
			SortAndEnsureTargetNoneLine();
		}
		
		private void SortAndEnsureTargetNoneLine()
		{
			// sort
			base.Sort(this.Sentinel, true, Comparer.Singleton);

			// add (this is a hack -- the intended hidden first line with "None" does not work with treetable at the moment)
			SourceDeviceDescription source = new SourceDeviceDescription();
			source.SetTargetNone();

			this.UnderlyingModel.InsertRootNode(0, 
				new TargetNode(this, source));
		}
	}

	/// <summary>
	/// A read-only row wrapping one source description. SetValue and SwapChildren do nothing, and
	/// IsEditable is false for every column.
	/// </summary>
	class TargetNode : ITreeTableNode
	{
		private TargetModel						_model;
		private SourceDeviceDescription	_source;

		public TargetNode(TargetModel model, SourceDeviceDescription source)
		{
			if(model == null)
			{
				throw new ArgumentNullException("model");
			}
			else if(source == null)
			{
				throw new ArgumentNullException("source");
			}

			_model = model;
			_source = source;
		}
		
		public SourceDeviceDescription	Source 
		{
			get
			{
				return _source;
			}
		}

		#region ITreeTableNode implementation

		public int ChildCount
		{
			get
			{
				return 0;
			}
		}

		public ITreeTableNode GetChild(int nIndex)
		{
			throw new ArgumentOutOfRangeException("nIndex");
		}

		public int GetIndex(ITreeTableNode node)
		{
			return -1;
		}

		/// <summary>
		/// The whole description is returned for every column. Each column's renderer picks the
		/// field it shows.
		/// </summary>
		public object GetValue(int nColumnIndex)
		{
			return _source;
		}

		public bool HasChildren
		{
			get
			{
				return false;
			}
		}

		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		public ITreeTableNode Parent
		{
			get
			{
				return null;
			}
		}

		public void SetValue(int nColumnIndex, object value)
		{
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
		}

		#endregion
	}
	#endregion
	
	#region Target renderers
	class TargetLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
	{
		public enum ColumnContent
		{
			Name,
			Version,
			Vendor
		}
		
		private ColumnContent _content;
		
		public TargetLabelTreeTableViewRenderer(ColumnContent content) : base(false)
		{
			_content = content;
		}
		
		/// <summary>
		/// Shows the field chosen by _content. For the "None" entry this gives "None", then an
		/// empty version and an empty vendor. Any value that is not a description falls back to its
		/// ToString.
		/// </summary>
		protected override string ConvertToString(object value)
		{
			if(value is SourceDeviceDescription)
			{
				switch(_content)
				{
					case ColumnContent.Name:
						return ((SourceDeviceDescription) value).Name;
					case ColumnContent.Version:
						return ((SourceDeviceDescription) value).Version;
					case ColumnContent.Vendor:
						return ((SourceDeviceDescription) value).Vendor;
				}
			}
			return value.ToString();
		}
		
		/// <summary>
		/// Only the "None" row is drawn in italics, which sets it apart from the real devices.
		/// </summary>
		protected override FontStyle GetFontStyle(TreeTableViewNode node, int nColumnIndex)
		{
			ITreeTableNode modelNode = node.View.GetModelNode(node);
			object oValue = modelNode == null ? null : modelNode.GetValue(nColumnIndex);
			if(oValue is SourceDeviceDescription && ((SourceDeviceDescription) oValue).IsTargetNone)
				return FontStyle.Italic;
			else
				return FontStyle.Regular;
		}
	}

	#endregion;
}
