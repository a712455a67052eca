// Stand-in of the host IDE's start: registers the host services with the component model, loads the
// plug-ins' types, loads the installation data (devices, libraries and the 2.3 targets, which it
// writes to the registry as a 2.3 installation does), and hands in the resolvers.
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.DeviceRepository;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.LibManObject;
using _3S.ElreVia.RepositoryElementsResolver;

namespace _3S.ElreVia.Host
{
	public static class StandInHost
	{
		public const string KEY_TARGETS = @"Software\AutomationAlliance\Targets";

		private static bool s_bStarted;

		/// <summary>
		/// Starts the host once: the services, the plug-in assemblies, and the installation data
		/// from installation.xml beside this assembly. A null options file keeps the default.
		/// </summary>
		public static void Start(string stOptionsFile, params Assembly[] plugIns)
		{
			if (s_bStarted)
				return;
			s_bStarted = true;
			if (stOptionsFile != null)
				Core.Options.OptionStorage.FileName = stOptionsFile;

			ComponentModel cm = ComponentModel.Singleton;
			cm.Register(typeof(IEngine3), typeof(Core.Engine.Engine));
			cm.Register(typeof(IObjectManager8), typeof(ObjectManager));
			cm.Register(typeof(ObjectManagerUtilities.IObjectManagerUtilities), typeof(ObjectManagerUtilities.ObjectManagerUtilities));
			cm.Register(typeof(Core.Messages.IMessageStorage), typeof(Core.Messages.MessageStorage));
			cm.Register(typeof(Core.Messages.IMessageServiceWithKeys), typeof(Core.Messages.MessageService));
			cm.Register(typeof(Core.Options.IOptionStorage), typeof(Core.Options.OptionStorage));
			cm.Register(typeof(Core.TargetSettings.ITargetSettingsManager), typeof(Core.TargetSettings.TargetSettingsManager));
			cm.Register(typeof(Core.TargetSettings.ITargetSettingsProvider), typeof(Core.TargetSettings.TargetSettingsManager));
			cm.Register(typeof(ILegacyReader), typeof(LegacyReader));
			cm.Register(typeof(IObjectFactory), typeof(DeviceObjectFactory));
			cm.Register(typeof(IObjectFactory), typeof(UnitConversionObject.UnitConversionObjectFactory));
			cm.Register(typeof(UnitConversionObject.IConversionTypeFactory), typeof(UnitConversionObject.OffsetAndFactorFactory));
			cm.Register(typeof(IFolderObject), typeof(FolderObject));
			cm.Register(typeof(ImagePool.IImagePoolObject), typeof(ImagePool.GlobalImagePoolObject));
			cm.Register(typeof(TextList.ITextListObject), typeof(TextList.GlobalTextListObject));
			cm.Register(typeof(WorkspaceObject.IWorkspaceObject), typeof(WorkspaceObject.WorkspaceObject));
			cm.Register(typeof(Core.LanguageModel.IBuildProperty), typeof(Core.LanguageModel.BuildProperty));
			cm.Register(typeof(ApplicationObject.IApplicationObject), typeof(ApplicationObject.ApplicationObject));
			cm.Register(typeof(VisualObject.IVisuUserMgmtLibraryInserter), typeof(VisualObject.VisuUserMgmtLibraryInserter));
			cm.Register(typeof(IDeviceRepository), typeof(DeviceRepository));
			cm.Register(typeof(IDeviceCatalogue), typeof(DeviceCatalogue));
			cm.Register(typeof(IDeviceCatalogueFilter), typeof(PLCFilter));
			cm.Register(typeof(IManagedLibraryManager2), typeof(ManagedLibraryManager));
			cm.Register(typeof(ILibraryLoader6), typeof(LibraryLoader));
			cm.Register(typeof(LibManEditor.ILibraryUIServices), typeof(LibManEditor.LibraryUIServices));
			cm.Register(typeof(IDeviceResolver), typeof(DeviceResolver));
			cm.Register(typeof(ILibraryResolver), typeof(LibraryResolver));
			cm.SetFrameForm(new Core.Forms.FrameFormProxy());
			cm.RegisterAssembly(typeof(ObjectManager).Assembly);
			foreach (Assembly plugIn in plugIns)
				cm.RegisterAssembly(plugIn);

			LoadInstallation(Path.Combine(Path.GetDirectoryName(typeof(StandInHost).Assembly.Location), "installation.xml"));
		}

		private static void LoadInstallation(string stFileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(stFileName);
			foreach (XmlElement el in doc.DocumentElement.SelectNodes("Device"))
			{
				DeviceDescription device = new DeviceDescription
				{
					Identification = new DeviceIdentification(int.Parse(el.GetAttribute("Type")), el.GetAttribute("Id"), el.GetAttribute("Version")),
					Name = el.GetAttribute("Name"),
					Vendor = el.GetAttribute("Vendor"),
					IsPlc = bool.Parse(el.GetAttribute("Plc"))
				};
				foreach (XmlElement setting in el.SelectNodes("TargetSetting"))
					device.TargetSettings[setting.GetAttribute("Path")] = setting.GetAttribute("Value");
				DeviceRepository.Instance.Install(device);
			}
			foreach (XmlElement el in doc.DocumentElement.SelectNodes("Library"))
				ManagedLibraryManager.Instance.Install(el.GetAttribute("Title"), el.GetAttribute("Version"), el.GetAttribute("Company"), el.GetAttribute("Placeholder"));
			foreach (XmlElement el in doc.DocumentElement.SelectNodes("Target"))
			{
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KEY_TARGETS + "\\" + el.GetAttribute("Key")))
				{
					key.SetValue("Name", el.GetAttribute("Name"));
					key.SetValue("Id", int.Parse(el.GetAttribute("Id")), RegistryValueKind.DWord);
					key.SetValue("Version", el.GetAttribute("Version"));
					key.SetValue("Vendor", el.GetAttribute("Vendor"));
				}
			}
		}
	}

	/// <summary>
	/// Answers with the identification of the installed device of that key, or null.
	/// </summary>
	public class DeviceResolver : IDeviceResolver
	{
		public IDeviceIdentification GetDeviceIdentification(string stKey)
		{
			foreach (DeviceDescription device in DeviceRepository.Instance.Devices)
				if (device.Identification.ToString() == stKey)
					return device.Identification;
			return null;
		}
	}

	/// <summary>
	/// Answers with the display name of the installed library of that key, or null.
	/// </summary>
	public class LibraryResolver : ILibraryResolver
	{
		public string GetLibraryDisplayName(string stKey)
		{
			foreach (ManagedLibrary library in ManagedLibraryManager.Instance.GetAllLibraries(true))
				if (library.Key == stKey)
					return library.DisplayName;
			return null;
		}
	}
}
