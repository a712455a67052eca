// Stand-in of the host IDE's object types: small classes carrying the members the plug-in reads and
// writes, with [DefaultSerialization] fields so that the archive can read and copy them.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.Core.Objects
{
	public abstract class ObjectBase : GenericObject2, IObject
	{
		public IMetaObject MetaObject { get; set; }

		public virtual bool AcceptsParentObject(IObject parentObject)
		{
			return true;
		}

		internal static IObjectManager8 ObjectMgr
		{
			get { return ComponentManager.Singleton.GetSystemInstance<IObjectManager8>(); }
		}
	}

	[TypeGuid("{BECBFCAA-6E48-4E24-8373-1A674ACA9895}")]
	public class FolderObject : ObjectBase, IFolderObject
	{
		[DefaultSerialization("StructuredView")]
		private Guid _structuredViewGuid;

		public Guid StructuredViewGuid
		{
			get { return _structuredViewGuid; }
			set { _structuredViewGuid = value; }
		}
	}
}

namespace _3S.ElreVia.POUObject
{
	public interface IPOUObject : IObject
	{
	}

	[TypeGuid("{159F64E4-128C-4CD4-88A0-213FB6BD07FE}")]
	public class POUObject : ObjectBase, IPOUObject
	{
		[DefaultSerialization("Text")]
		private string _stText;
	}
}

namespace _3S.ElreVia.GVLObject
{
	public interface IGVLObject : IObject
	{
	}

	[TypeGuid("{8795484A-BA25-4C23-ABDE-7DF66951B2E6}")]
	public class GVLObject : ObjectBase, IGVLObject
	{
		[DefaultSerialization("Text")]
		private string _stText;
	}
}

namespace _3S.ElreVia.DUTObject
{
	public interface IDUTObject : IObject
	{
	}

	[TypeGuid("{B246732D-B3E4-404C-A38A-A2927D08AFD4}")]
	public class DUTObject : ObjectBase, IDUTObject
	{
		[DefaultSerialization("Text")]
		private string _stText;
	}
}

namespace _3S.ElreVia.MotionObjects
{
	/// <summary>
	/// CAM table and CNC program, known to the converter by their type GUIDs.
	/// </summary>
	[TypeGuid("{FEA841A8-CB28-421c-8D22-C7226C528B66}")]
	public class CamTableObject : ObjectBase
	{
	}

	[TypeGuid("{30632BEB-BEBE-47a5-ACB5-99BEC76BB971}")]
	public class CncProgramObject : ObjectBase
	{
	}
}

namespace _3S.ElreVia.ApplicationObject
{
	public interface IApplicationObject : IObject
	{
	}

	[TypeGuid("{1F4695EB-1457-4CFD-A0D6-783B1623047C}")]
	public class ApplicationObject : ObjectBase, IApplicationObject
	{
	}
}

namespace _3S.ElreVia.Core.LanguageModel
{
	public interface IBuildProperty : IObjectProperty
	{
		string CompilerDefines { get; set; }
	}

	[TypeGuid("{B732185E-09E1-4E3B-B323-7260D954CB47}")]
	public class BuildProperty : GenericObject2, IBuildProperty
	{
		[DefaultSerialization("CompilerDefines")]
		private string _stCompilerDefines;

		public string CompilerDefines
		{
			get { return _stCompilerDefines; }
			set { _stCompilerDefines = value; }
		}
	}
}

namespace _3S.ElreVia.PlcLogicObject
{
	public interface IPlcLogicObject : IObject
	{
	}

	[TypeGuid("{1B6854F7-EF9B-4030-87F5-AC8C235A47C6}")]
	public class PlcLogicObject : ObjectBase, IPlcLogicObject
	{
	}
}

namespace _3S.ElreVia.WorkspaceObject
{
	public interface IWorkspaceObject : IObject
	{
		byte[] OptionData { get; set; }
	}

	[TypeGuid("{2C65A83E-1142-4D74-AEFB-571214F3B9ED}")]
	public class WorkspaceObject : ObjectBase, IWorkspaceObject
	{
		[DefaultSerialization("OptionData")]
		private byte[] _optionData;

		public byte[] OptionData
		{
			get { return _optionData; }
			set { _optionData = value; }
		}
	}
}

namespace _3S.ElreVia.ProjectInfoObject
{
	public interface IProjectInfoObject : IObject
	{
		object GetValue(string stKey);
	}

	[TypeGuid("{30BF77C0-E652-469C-AA28-AAD2254297EE}")]
	public class ProjectInfoObject : ObjectBase, IProjectInfoObject
	{
		[DefaultSerialization("Values")]
		private Hashtable _htValues = new Hashtable();

		public object GetValue(string stKey)
		{
			return _htValues[stKey];
		}

		public void SetValue(string stKey, object value)
		{
			_htValues[stKey] = value;
		}
	}
}

namespace _3S.ElreVia.ImagePool
{
	public interface IImagePoolItem
	{
		string ID { get; }
	}

	public interface IImagePoolObject : IObject
	{
	}

	public interface IGlobalImagePoolObject : IImagePoolObject
	{
		IImagePoolItem AddImagePoolItem(string stFileName);
	}

	public class ImagePoolItem : GenericObject2, IImagePoolItem
	{
		[DefaultSerialization("ID")]
		internal string _stId;
		[DefaultSerialization("FileName")]
		internal string _stFileName;

		public string ID
		{
			get { return _stId; }
		}
	}

	/// <summary>
	/// The global image pool: each added image gets an ID made from its file name, unique in the
	/// pool.
	/// </summary>
	[TypeGuid("{A7EB1FE2-B884-4858-AAF9-1B2B0267614E}")]
	public class GlobalImagePoolObject : ObjectBase, IGlobalImagePoolObject
	{
		[DefaultSerialization("Items")]
		private ArrayList _items = new ArrayList();

		public IImagePoolItem AddImagePoolItem(string stFileName)
		{
			string stBase = Path.GetFileNameWithoutExtension(stFileName.Replace('\\', '/'));
			string stId = stBase;
			for (int i = 1; _items.Cast<ImagePoolItem>().Any(item => item.ID == stId); i++)
				stId = stBase + "_" + i;
			ImagePoolItem newItem = new ImagePoolItem { _stId = stId, _stFileName = stFileName };
			_items.Add(newItem);
			return newItem;
		}

		public IImagePoolItem[] Items
		{
			get { return _items.Cast<IImagePoolItem>().ToArray(); }
		}
	}
}

namespace _3S.ElreVia.TextList
{
	public interface ITextListRow
	{
		string ID { get; }
		string Default { get; set; }
		IList LanguageTexts { get; }
	}

	public interface ITextListObject : IObject
	{
		int Count { get; }
		ITextListRow GetTextListRowAt(int nIndex);
	}

	public interface IGlobalTextListObject : ITextListObject
	{
		string AddText(string stText);
	}

	public class TextListRow : GenericObject2, ITextListRow
	{
		[DefaultSerialization("ID")]
		internal string _stId;
		[DefaultSerialization("Default")]
		private string _stDefault;
		[DefaultSerialization("LanguageTexts")]
		private ArrayList _languageTexts = new ArrayList();

		public string ID
		{
			get { return _stId; }
		}

		public string Default
		{
			get { return _stDefault; }
			set { _stDefault = value; }
		}

		public IList LanguageTexts
		{
			get { return _languageTexts; }
		}
	}

	[TypeGuid("{0A73AF5C-3C74-485C-AFAB-65353141CC63}")]
	public class TextListObject : ObjectBase, ITextListObject
	{
		[DefaultSerialization("Rows")]
		protected ArrayList _rows = new ArrayList();

		public int Count
		{
			get { return _rows.Count; }
		}

		public ITextListRow GetTextListRowAt(int nIndex)
		{
			return (ITextListRow)_rows[nIndex];
		}
	}

	/// <summary>
	/// The global text list: a text is its own ID.
	/// </summary>
	[TypeGuid("{416D35B9-A358-4077-B3C6-F5B3113710BA}")]
	public class GlobalTextListObject : TextListObject, IGlobalTextListObject
	{
		public string AddText(string stText)
		{
			if (!_rows.Cast<ITextListRow>().Any(row => row.ID == stText))
				_rows.Add(new TextListRow { _stId = stText, Default = stText });
			return stText;
		}
	}
}

namespace _3S.ElreVia.AlarmConfigurationObjects
{
	public enum AlarmState
	{
		Active,
		Acknowledged,
		Inactive
	}

	public interface IAlarmDisplayOptions
	{
		string BitmapID { get; set; }
	}

	public interface IAlarmClassObject : IObject
	{
		IAlarmDisplayOptions GetDisplayOptions(AlarmState state);
	}

	public interface IAlarm
	{
		string ID { get; }
		string LatchVariable1 { get; }
		string LatchVariable2 { get; }
		Guid GetAlarmClass(int nProjectHandle);
		void SetAlarmClass(Guid alarmClassGuid);
	}

	public interface IAlarmGroupObject : IObject
	{
		IAlarm[] Alarms { get; }
	}

	public interface IAlarmConfigurationObject : IObject
	{
	}

	[TypeGuid("{82AEBE95-A360-4E5B-9D5B-6B42E0D4777B}")]
	public class AlarmConfigurationObject : ObjectBase, IAlarmConfigurationObject
	{
	}

	public class AlarmDisplayOptions : GenericObject2, IAlarmDisplayOptions
	{
		[DefaultSerialization("BitmapID")]
		private string _stBitmapId;

		public string BitmapID
		{
			get { return _stBitmapId; }
			set { _stBitmapId = value; }
		}
	}

	/// <summary>
	/// Display options per alarm state, in the order of AlarmState.
	/// </summary>
	[TypeGuid("{BFB46DD1-CDF8-4162-B771-4ECB7B28EA97}")]
	public class AlarmClassObject : ObjectBase, IAlarmClassObject
	{
		[DefaultSerialization("DisplayOptions")]
		private AlarmDisplayOptions[] _displayOptions = new AlarmDisplayOptions[0];

		public IAlarmDisplayOptions GetDisplayOptions(AlarmState state)
		{
			return (int)state < _displayOptions.Length ? _displayOptions[(int)state] : null;
		}
	}

	/// <summary>
	/// An alarm names its class as the 2.3 project did; GetAlarmClass finds the class of that name
	/// in the project.
	/// </summary>
	public class Alarm : GenericObject2, IAlarm
	{
		[DefaultSerialization("ID")]
		private string _stId;
		[DefaultSerialization("ClassName")]
		private string _stClassName;
		[DefaultSerialization("Class")]
		private Guid _classGuid;
		[DefaultSerialization("LatchVariable1")]
		private string _stLatch1;
		[DefaultSerialization("LatchVariable2")]
		private string _stLatch2;

		public string ID
		{
			get { return _stId; }
		}

		public string LatchVariable1
		{
			get { return _stLatch1; }
		}

		public string LatchVariable2
		{
			get { return _stLatch2; }
		}

		public Guid AlarmClass
		{
			get { return _classGuid; }
		}

		public Guid GetAlarmClass(int nProjectHandle)
		{
			IObjectManager8 objectMgr = ObjectBase.ObjectMgr;
			foreach (Guid g in objectMgr.GetAllObjects(nProjectHandle))
			{
				IMetaObjectStub mos = objectMgr.GetMetaObjectStub(nProjectHandle, g);
				if (typeof(IAlarmClassObject).IsAssignableFrom(mos.ObjectType) && mos.Name == _stClassName)
					return g;
			}
			return _classGuid;
		}

		public void SetAlarmClass(Guid alarmClassGuid)
		{
			_classGuid = alarmClassGuid;
		}
	}

	[TypeGuid("{FDE83FBF-D78E-4EB7-B9AE-DC33A9AA8DA6}")]
	public class AlarmGroupObject : ObjectBase, IAlarmGroupObject
	{
		[DefaultSerialization("Alarms")]
		private Alarm[] _alarms = new Alarm[0];

		public IAlarm[] Alarms
		{
			get { return _alarms; }
		}
	}
}

namespace _3S.ElreVia.UnitConversionObject
{
	public enum ConversionCondition
	{
		Always,
		OnRead,
		OnWrite
	}

	public interface IConversionType
	{
	}

	public interface IImportV2TypeSettings
	{
		void SetFactorValue(string stFactor);
		void SetOffsetValue(string stOffset);
	}

	public interface IConversionTypeFactory
	{
		IConversionType CreateConversionType();
	}

	public interface IUnitConversionBase
	{
	}

	public interface IUnitConversionObject : IObject
	{
		IUnitConversionBase CreateConversion(string stName, IConversionType type, string stConversion, ConversionCondition condition, string stComment);
		void AddConversion(IUnitConversionBase conversion);
	}

	/// <summary>
	/// Conversion by factor and offset; a new one is the identity (factor 1, offset 0).
	/// </summary>
	public class OffsetAndFactorType : GenericObject2, IConversionType, IImportV2TypeSettings, ICloneable
	{
		[DefaultSerialization("Factor")]
		private string _stFactor = "1";
		[DefaultSerialization("Offset")]
		private string _stOffset = "0";

		public string Factor
		{
			get { return _stFactor; }
		}

		public string Offset
		{
			get { return _stOffset; }
		}

		public void SetFactorValue(string stFactor)
		{
			_stFactor = stFactor;
		}

		public void SetOffsetValue(string stOffset)
		{
			_stOffset = stOffset;
		}

		public object Clone()
		{
			return MemberwiseClone();
		}
	}

	[TypeGuid("{5E5CCBE6-FCC9-45B8-A3B8-292606D1AB3D}")]
	public class OffsetAndFactorFactory : IConversionTypeFactory
	{
		public IConversionType CreateConversionType()
		{
			return new OffsetAndFactorType();
		}
	}

	public class UnitConversion : GenericObject2, IUnitConversionBase
	{
		[DefaultSerialization("Name")]
		internal string _stName;
		[DefaultSerialization("Type")]
		internal OffsetAndFactorType _type;
		[DefaultSerialization("Conversion")]
		internal string _stConversion;
		[DefaultSerialization("Condition")]
		internal ConversionCondition _condition;
		[DefaultSerialization("Comment")]
		internal string _stComment;

		public string Name
		{
			get { return _stName; }
		}

		public OffsetAndFactorType Type
		{
			get { return _type; }
		}

		public string Conversion
		{
			get { return _stConversion; }
		}
	}

	[TypeGuid("{DA508874-D352-4DAC-8ECB-68EA24CF30EE}")]
	public class UnitConversionObject : ObjectBase, IUnitConversionObject
	{
		[DefaultSerialization("Conversions")]
		private ArrayList _conversions = new ArrayList();

		public IUnitConversionBase CreateConversion(string stName, IConversionType type, string stConversion, ConversionCondition condition, string stComment)
		{
			return new UnitConversion { _stName = stName, _type = (OffsetAndFactorType)type, _stConversion = stConversion, _condition = condition, _stComment = stComment };
		}

		public void AddConversion(IUnitConversionBase conversion)
		{
			_conversions.Add(conversion);
		}

		public UnitConversion[] Conversions
		{
			get { return _conversions.Cast<UnitConversion>().ToArray(); }
		}
	}

	[TypeGuid("{3017336F-46C2-4D41-B1B6-6D15D5EC4C1E}")]
	public class UnitConversionObjectFactory : IObjectFactory
	{
		public IObject Create()
		{
			return new UnitConversionObject();
		}

		public IObject Create(string[] stBatchArguments)
		{
			return Create();
		}

		public void ObjectCreated(int nProjectHandle, Guid objectGuid)
		{
		}
	}
}

namespace _3S.ElreVia.TaskConfigUtilities
{
	public interface ITaskConfigUtilities
	{
	}
}

namespace _3S.ElreVia.ObjectManagerUtilities
{
	public interface IObjectManagerUtilities
	{
		System.Collections.Generic.IList<IObject> GetAllObjects(int nProjectHandle, Type objectType);
		System.Collections.Generic.IList<IObject> GetAllObjects(int nProjectHandle, Type objectType, Guid parentGuid);
	}

	/// <summary>
	/// Collects the objects of a type in a project, or among the direct sub-objects of a parent
	/// (Guid.Empty: the top-level objects).
	/// </summary>
	public class ObjectManagerUtilities : IObjectManagerUtilities
	{
		public System.Collections.Generic.IList<IObject> GetAllObjects(int nProjectHandle, Type objectType)
		{
			IObjectManager8 objectMgr = ObjectBase.ObjectMgr;
			return objectMgr.GetAllObjects(nProjectHandle).Select(g => objectMgr.GetObjectToRead(nProjectHandle, g).Object)
				.Where(o => objectType.IsInstanceOfType(o)).ToList();
		}

		public System.Collections.Generic.IList<IObject> GetAllObjects(int nProjectHandle, Type objectType, Guid parentGuid)
		{
			return GetAllObjects(nProjectHandle, objectType).Where(o => o.MetaObject.ParentObjectGuid == parentGuid).ToList();
		}
	}
}
