/*
 * Shared helper for the tests. On its first use it creates a new temporary folder and starts
 * StandInHost with an options file there and the plug-in assembly. Tests build archive XML with
 * Obj, Device and GlobalData, write it with WriteFile, convert it with Convert, and inspect the
 * resulting project by name with Find and ParentName. Parallel test runs are disabled for the
 * whole assembly because the host, its options and its message storage are static state that every
 * test shares.
 */
using System;
using System.IO;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Host;
using _3S.ElreVia.ObneLia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObneLia.Tests
{
	/// <summary>
	/// Starts the stand-in host once, with its options file in a new folder, and converts 2.3
	/// archives written by the tests.
	/// </summary>
	static class Host
	{
		/// <summary>
		/// A new GUID per run keeps files from earlier runs apart; nothing here deletes the folder.
		/// </summary>
		public static readonly string Folder = Path.Combine(Path.GetTempPath(), "obnelia-tests-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// This runs on the first access to any Host member, which is why the test constructors
		/// touch Host.ObjectMgr.
		/// </summary>
		static Host()
		{
			Directory.CreateDirectory(Folder);
			StandInHost.Start(Path.Combine(Folder, "options.xml"), typeof(ObneLiaFactory).Assembly);
		}

		public static IObjectManager8 ObjectMgr
		{
			get { return ComponentManager.Singleton.GetSystemInstance<IObjectManager8>(); }
		}

		public static MessageService MessageService
		{
			// The cast to the concrete MessageService exposes PromptAnswer and Prompts.
			get { return (MessageService)ComponentManager.Singleton.GetSystemInstance<IMessageServiceWithKeys>(); }
		}

		/// <summary>
		/// Writes the objects into a 2.3 file and returns its path.
		/// </summary>
		public static string WriteFile(string stName, string stObjects)
		{
			string stFileName = Path.Combine(Folder, stName);
			// The file is overwritten each time, so a file name reused by another test replaces
			// the earlier file.
			File.WriteAllText(stFileName, "<?xml version=\"1.0\" encoding=\"utf-8\"?><Archive>" + stObjects + "</Archive>");
			return stFileName;
		}

		/// <summary>
		/// Converts the file through the factory's converter into a new project, as the host does;
		/// returns the project handle and the messages added by the conversion.
		/// </summary>
		public static int Convert(IProjectConverterFactory factory, string stFileName, out ProjectConversionResult result, out string[] messages)
		{
			MessageStorage storage = (MessageStorage)ComponentManager.Singleton.GetSystemInstance<IMessageStorage>();
			// Clearing the storage first limits the messages to this conversion. Only
			// ImportMessageCategory messages are kept, each formatted as "Severity: Text", for
			// example "Error: ...".
			storage.Clear();
			// The project is named after the file without its extension, so "Cam.pro" gives "Cam".
			int nProjectHandle = ObjectMgr.CreateProject(Path.GetFileNameWithoutExtension(stFileName), factory.ProjectType);
			result = factory.Create().Convert(stFileName, nProjectHandle);
			messages = storage.GetMessages(typeof(ImportMessageCategory)).Select(m => m.Severity + ": " + m.Text).ToArray();
			return nProjectHandle;
		}

		public static IMetaObject Find(int nProjectHandle, string stName)
		{
			// Scans every object and returns the first with exactly this name, or null if none
			// matches. With duplicate names, the order of GetAllObjects decides.
			return ObjectMgr.GetAllObjects(nProjectHandle).Select(g => ObjectMgr.GetObjectToRead(nProjectHandle, g)).FirstOrDefault(mo => mo.Name == stName);
		}

		public static string ParentName(int nProjectHandle, string stName)
		{
			// Throws if no object has the name; returns null for an object with no parent.
			Guid parent = Find(nProjectHandle, stName).ParentObjectGuid;
			return parent == Guid.Empty ? null : ObjectMgr.GetObjectToRead(nProjectHandle, parent).Name;
		}

		public static string Obj(string stType, string stName, string stContent = "")
		{
			// Name and content are inserted without escaping, so the content can be nested XML.
			return string.Format("<Object Type=\"{0}\" Name=\"{1}\">{2}</Object>", stType, stName, stContent);
		}

		public static string Device(int nId, string stVersion)
		{
			// The device object is always named "Target" and carries only the Id and Version
			// fields.
			return Obj(LegacyDeviceType, "Target", string.Format("<Field Name=\"Id\"><Int32>{0}</Int32></Field><Field Name=\"Version\"><String>{1}</String></Field>", nId, stVersion));
		}

		public static string GlobalData(params string[] keysAndValues)
		{
			string stEntries = "";
			// Arguments are read as key, value pairs. An odd count makes the last key read past
			// the end of the array and throw.
			for (int i = 0; i < keysAndValues.Length; i += 2)
				stEntries += string.Format("<Entry><String>{0}</String><String>{1}</String></Entry>", keysAndValues[i], keysAndValues[i + 1]);
			return Obj("{F03C1397-89DD-4432-9B26-D9F812CD12A7}", "Global data", "<Field Name=\"Data\"><Hashtable>" + stEntries + "</Hashtable></Field>");
		}

		public const string LegacyDeviceType = "{63A4E01A-A454-44f3-8B0C-7FA36AC735D8}";
		public const string LegacyLibraryType = "{549E808A-9431-47DD-9511-A454F0D19B4E}";
		public const string POU = "{159F64E4-128C-4CD4-88A0-213FB6BD07FE}";
		public const string GVL = "{8795484A-BA25-4C23-ABDE-7DF66951B2E6}";
		public const string DUT = "{B246732D-B3E4-404C-A38A-A2927D08AFD4}";
		public const string Folder23 = "{BECBFCAA-6E48-4E24-8373-1A674ACA9895}";
		public const string Visual = "{995429DB-5808-4095-AD75-7AE67C84841D}";
		public const string TargetVisu = "{B358BF3A-DFAF-47C5-A5AA-E65FD99F3FD0}";
		public const string WebVisu = "{13DB27CE-3710-4196-B31A-51102086755E}";
		public const string VisuManager = "{EC893E2B-9523-4F4D-9405-A14A0DFF2BFE}";
		public const string Cam = "{FEA841A8-CB28-421c-8D22-C7226C528B66}";
		public const string Cnc = "{30632BEB-BEBE-47a5-ACB5-99BEC76BB971}";
		public const string AlarmConfig = "{82AEBE95-A360-4E5B-9D5B-6B42E0D4777B}";
		public const string AlarmGroup = "{FDE83FBF-D78E-4EB7-B9AE-DC33A9AA8DA6}";
		public const string TextList = "{0A73AF5C-3C74-485C-AFAB-65353141CC63}";

		/// <summary>
		/// Remembers the mapping of the 2.3 target to an installed device, as the device dialog's
		/// "remember" does.
		/// </summary>
		public static void MapDevice(int nId, string stVersion, int nTypeId, string stDeviceId, string stDeviceVersion)
		{
			// The change is written back through the setter. Source descriptions compare by Id and
			// Version, so mapping the same source again replaces the entry.
			System.Collections.Hashtable ht = OptionsHelper.DeviceMapping;
			ht[new SourceDeviceDescription { Id = nId, Version = stVersion }] = new TargetDeviceDescription { TypeId = nTypeId, DeviceId = stDeviceId, Version = stDeviceVersion };
			OptionsHelper.DeviceMapping = ht;
		}
	}
}
