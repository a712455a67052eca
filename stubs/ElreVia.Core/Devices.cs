// Stand-in of the host IDE's device repository, device objects and their factory, device catalogue
// (a list of the installed devices that its filter lets through) and target settings. What is
// installed is filled in by the host's start from its installation data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.DeviceRepository;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.TargetSettings;

namespace _3S.ElreVia.Core.Device
{
	public interface IDeviceIdentification
	{
		int Type { get; }
		string Id { get; }
		string Version { get; }
	}

	public class DeviceIdentification : GenericObject2, IDeviceIdentification
	{
		[DefaultSerialization("Type")]
		private int _nType;
		[DefaultSerialization("Id")]
		private string _stId;
		[DefaultSerialization("Version")]
		private string _stVersion;

		public DeviceIdentification()
		{
		}

		public DeviceIdentification(int nType, string stId, string stVersion)
		{
			_nType = nType;
			_stId = stId;
			_stVersion = stVersion;
		}

		public int Type
		{
			get { return _nType; }
		}

		public string Id
		{
			get { return _stId; }
		}

		public string Version
		{
			get { return _stVersion; }
		}

		public bool Matches(IDeviceIdentification other)
		{
			return other != null && other.Type == _nType && other.Id == _stId && other.Version == _stVersion;
		}

		/// <summary>
		/// The repository key: type, id and version.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}/{1}/{2}", _nType, _stId, _stVersion);
		}
	}
}

namespace _3S.ElreVia.Core.DeviceRepository
{
	/// <summary>
	/// An installed device: identification, name, vendor, whether it is a PLC, and its target
	/// settings by path.
	/// </summary>
	public class DeviceDescription : IDeviceDescription, IDeviceInfo
	{
		public DeviceIdentification Identification;
		public string Name { get; set; }
		public string Vendor { get; set; }
		public bool IsPlc;
		public Dictionary<string, string> TargetSettings = new Dictionary<string, string>();

		public IDeviceIdentification DeviceIdentification
		{
			get { return Identification; }
		}

		public IDeviceInfo DeviceInfo
		{
			get { return this; }
		}
	}
}

namespace _3S.ElreVia.DeviceObject
{
	public interface IDeviceInfo
	{
		string Name { get; }
		string Vendor { get; }
	}

	public interface IDeviceDescription
	{
		IDeviceIdentification DeviceIdentification { get; }
		IDeviceInfo DeviceInfo { get; }
	}

	public interface IDeviceRepository
	{
		IDeviceIdentification CreateDeviceIdentification(int nType, string stId, string stVersion);
		IDeviceDescription GetDevice(IDeviceIdentification deviceId);
	}

	public interface IDeviceCatalogueFilter
	{
		bool Match(IDeviceDescription device);
	}

	public interface IDeviceCatalogue
	{
		IDeviceCatalogueFilter Filter { get; set; }
		Control Control { get; }
		IDeviceDescription SelectedDevice { get; }
		event EventHandler SelectionChanged;
	}

	public interface IDeviceObject : IObject
	{
		IDeviceIdentification DeviceIdentification { get; }
	}

	public class DeviceRepository : IDeviceRepository
	{
		private List<DeviceDescription> _devices = new List<DeviceDescription>();

		public static DeviceRepository Instance
		{
			get { return (DeviceRepository)ComponentManager.Singleton.GetSystemInstance<IDeviceRepository>(); }
		}

		public void Install(DeviceDescription device)
		{
			_devices.Add(device);
		}

		public DeviceDescription[] Devices
		{
			get { return _devices.ToArray(); }
		}

		public IDeviceIdentification CreateDeviceIdentification(int nType, string stId, string stVersion)
		{
			return new DeviceIdentification(nType, stId, stVersion);
		}

		public IDeviceDescription GetDevice(IDeviceIdentification deviceId)
		{
			return _devices.FirstOrDefault(d => d.Identification.Matches(deviceId));
		}
	}

	[TypeGuid("{9164BFFE-DDB9-4198-9950-9D9A2B70EA57}")]
	public class DeviceObject : ObjectBase, IDeviceObject
	{
		[DefaultSerialization("DeviceIdentification")]
		internal DeviceIdentification _deviceId;

		public IDeviceIdentification DeviceIdentification
		{
			get { return _deviceId; }
		}
	}

	/// <summary>
	/// Makes a device from the batch arguments type, id and version; a PLC gets its PLC logic
	/// once it is in the project.
	/// </summary>
	[TypeGuid("{803CC3CB-8C53-4BF4-A712-45D06C2BA922}")]
	public class DeviceObjectFactory : IObjectFactory
	{
		public IObject Create()
		{
			throw new ArgumentException("A device needs its type, id and version");
		}

		public IObject Create(string[] stBatchArguments)
		{
			return new DeviceObject { _deviceId = new DeviceIdentification(int.Parse(stBatchArguments[0]), stBatchArguments[1], stBatchArguments[2]) };
		}

		public void ObjectCreated(int nProjectHandle, Guid objectGuid)
		{
			IObjectManager8 objectMgr = ObjectBase.ObjectMgr;
			IDeviceObject device = (IDeviceObject)objectMgr.GetObjectToRead(nProjectHandle, objectGuid).Object;
			DeviceDescription description = (DeviceDescription)DeviceRepository.Instance.GetDevice(device.DeviceIdentification);
			if (description != null && description.IsPlc)
				objectMgr.AddObject(nProjectHandle, objectGuid, Guid.NewGuid(), new PlcLogicObject.PlcLogicObject(), "Plc Logic");
		}
	}

	public class PLCFilter : IDeviceCatalogueFilter
	{
		public bool Match(IDeviceDescription device)
		{
			return ((DeviceDescription)device).IsPlc;
		}
	}

	/// <summary>
	/// Lists the installed devices that the filter lets through: name, vendor, version.
	/// </summary>
	public class DeviceCatalogue : IDeviceCatalogue
	{
		private ListView _listView = new ListView();
		private IDeviceCatalogueFilter _filter;

		public event EventHandler SelectionChanged;

		public DeviceCatalogue()
		{
			_listView.View = View.Details;
			_listView.FullRowSelect = true;
			_listView.MultiSelect = false;
			_listView.HideSelection = false;
			_listView.Columns.Add("Name", 200);
			_listView.Columns.Add("Vendor", 120);
			_listView.Columns.Add("Version", 80);
			_listView.SelectedIndexChanged += delegate
			{
				if (SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
			};
			Fill();
		}

		private void Fill()
		{
			_listView.Items.Clear();
			foreach (DeviceDescription device in DeviceRepository.Instance.Devices)
			{
				if (_filter != null && !_filter.Match(device))
					continue;
				ListViewItem item = new ListViewItem(new string[] { device.Name, device.Vendor, device.Identification.Version });
				item.Tag = device;
				_listView.Items.Add(item);
			}
		}

		public IDeviceCatalogueFilter Filter
		{
			get { return _filter; }
			set
			{
				_filter = value;
				Fill();
			}
		}

		public Control Control
		{
			get { return _listView; }
		}

		public IDeviceDescription SelectedDevice
		{
			get { return _listView.SelectedItems.Count == 0 ? null : (IDeviceDescription)_listView.SelectedItems[0].Tag; }
		}
	}
}

namespace _3S.ElreVia.Core.TargetSettings
{
	public interface ITargetSettingsUser
	{
	}

	public interface ITargetSettings
	{
		string GetValue(string stPath);
	}

	public interface IRegisteredTargetSetting
	{
		string GetStringValue(ITargetSettings settings);
	}

	public interface ITargetSettingsProvider
	{
		IRegisteredTargetSetting GetSetting(string stPath);
	}

	public interface ITargetSettingsCollection
	{
		ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceId);
	}

	public interface ITargetSettingsManager
	{
		ITargetSettingsCollection Settings { get; }
	}

	/// <summary>
	/// The target settings of the installed devices, read from the device repository.
	/// </summary>
	public class TargetSettingsManager : ITargetSettingsManager, ITargetSettingsCollection, ITargetSettingsProvider
	{
		public ITargetSettingsCollection Settings
		{
			get { return this; }
		}

		public ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceId)
		{
			DeviceDescription device = (DeviceDescription)DeviceObject.DeviceRepository.Instance.GetDevice(deviceId);
			return device == null ? null : new DeviceSettings(device.TargetSettings);
		}

		public IRegisteredTargetSetting GetSetting(string stPath)
		{
			return new RegisteredSetting(stPath);
		}

		private class DeviceSettings : ITargetSettings
		{
			private Dictionary<string, string> _htValues;

			public DeviceSettings(Dictionary<string, string> htValues)
			{
				_htValues = htValues;
			}

			public string GetValue(string stPath)
			{
				string stValue;
				return _htValues.TryGetValue(stPath, out stValue) ? stValue : null;
			}
		}

		private class RegisteredSetting : IRegisteredTargetSetting
		{
			private string _stPath;

			public RegisteredSetting(string stPath)
			{
				_stPath = stPath;
			}

			public string GetStringValue(ITargetSettings settings)
			{
				return settings == null ? null : settings.GetValue(_stPath);
			}
		}
	}
}
