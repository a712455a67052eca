/*
 * Runs each job of the plug-in the way the host does: the factories, a project conversion onto a
 * remembered device, a library conversion without a device, the insertion of library references,
 * the option page model and editor, and the resolvers. Conversions go through Host.Convert into a
 * new project, and the tests check the object tree by names and parents along with the import
 * messages.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Options;
using _3S.ElreVia.LibManObject;
using _3S.ElreVia.ObneLia;
using _3S.ElreVia.RepositoryElementsResolver;
using Xunit;

namespace ObneLia.Tests
{
	/// <summary>
	/// One test for each job of the plug-in, run as the host runs it.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// Touching ObjectMgr runs Host's static constructor, so the host is started before any
		/// test body.
		/// </summary>
		public JobTests()
		{
			Assert.NotNull(Host.ObjectMgr);
		}

		[Fact]
		public void FactoriesGiveTheirNamesFiltersAndConverters()
		{
			IProjectConverterFactory project = new ObneLiaFactory();
			IProjectConverterFactory library = new ElreViaLibraryConverterFactory();
			Assert.Equal(Strings.ProjectFactoryName, project.Name);
			Assert.Equal(Strings.ProjectFileFilter, project.FileFilter);
			Assert.Equal(Strings.LibraryFactoryName, library.Name);
			Assert.Equal(Strings.LibraryFileFilter, library.FileFilter);
			Assert.Equal(ProjectType.Library, library.ProjectType);
			// Both factories create the same converter type; only the factory's project type
			// differs between them.
			Assert.IsType<ElreViaProjectLibraryConverter>(project.Create());
			Assert.IsType<ElreViaProjectLibraryConverter>(library.Create());
		}

		[Fact]
		public void ConvertsAProjectOntoTheRememberedDevice()
		{
			Host.MapDevice(4711, "2.3.9.0", 4096, "1000 0001", "3.5.4.0");
			// The archive holds a target, a POU, a folder with a DUT, a GVL, and a tab-separated
			// rate-of-change key with an empty value.
			string stFileName = Host.WriteFile("Plant.pro", Host.Device(4711, "2.3.9.0") + Host.Obj(Host.POU, "PLC_PRG")
				+ Host.Obj(Host.Folder23, "Conveyor", Host.Obj(Host.DUT, "ST_Belt")) + Host.Obj(Host.GVL, "GVL")
				+ Host.GlobalData("Project.RateOfChange\tMotor.2\tAcceleration", ""));
			ProjectConversionResult result;
			string[] messages;
			int nProjectHandle = Host.Convert(new ObneLiaFactory(), stFileName, out result, out messages);

			Assert.Equal(ProjectConversionResult.OK, result);
			// The expected tree is Device, then Plc Logic, then Application, with the archive's
			// objects under it; the folder keeps its child.
			Assert.Equal("Device", Host.ParentName(nProjectHandle, "Plc Logic"));
			Assert.Equal("Plc Logic", Host.ParentName(nProjectHandle, "Application"));
			Assert.Equal("Application", Host.ParentName(nProjectHandle, "PLC_PRG"));
			Assert.Equal("Application", Host.ParentName(nProjectHandle, "GVL"));
			Assert.Equal("Application", Host.ParentName(nProjectHandle, "Conveyor"));
			Assert.Equal("Conveyor", Host.ParentName(nProjectHandle, "ST_Belt"));
			Assert.NotNull(Host.Find(nProjectHandle, "GlobalImagePool"));
			// The archive's Target and Global data objects do not appear in the project under
			// those names.
			Assert.Null(Host.Find(nProjectHandle, "Target"));
			Assert.Null(Host.Find(nProjectHandle, "Global data"));
			// The tab fields feed the warning: the third field, Acceleration, fills the first
			// placeholder and the second field, Motor.2, the second.
			Assert.Equal(new[] { "Warning: " + string.Format(Strings.NotSupportedRateOfChangeAlarm, "Acceleration", "Motor.2") }, messages);
		}

		[Fact]
		public void ConvertsALibraryWithoutADevice()
		{
			// The library archive still contains a target, but the library conversion ignores it.
			string stFileName = Host.WriteFile("Drives.lib", Host.Device(4711, "2.3.9.0") + Host.Obj(Host.POU, "FB_Drive"));
			ProjectConversionResult result;
			string[] messages;
			int nProjectHandle = Host.Convert(new ElreViaLibraryConverterFactory(), stFileName, out result, out messages);

			Assert.Equal(ProjectConversionResult.OK, result);
			Assert.Null(Host.ParentName(nProjectHandle, "FB_Drive"));
			Assert.Null(Host.Find(nProjectHandle, "Device"));
			Assert.Null(Host.Find(nProjectHandle, "Target"));
			Assert.Empty(messages);
		}

		[Fact]
		public void InsertsTheInstalledAndTheRememberedLibraryIntoTheApplication()
		{
			Host.MapDevice(4711, "2.3.9.0", 4096, "1000 0001", "3.5.4.0");
			// The remembered entry is keyed by the full path in Host.Folder, the folder WriteFile
			// also uses, while the archive gives only the bare file name.
			ElreViaProjectLibraryConverter.s_htRememberedLibraries[Path.Combine(Host.Folder, "Belts.lib")] = "Belts, 1.2.0.0 (Demo Automation)";
			string stFileName = Host.WriteFile("Lines.pro", Host.Device(4711, "2.3.9.0")
				+ Host.Obj(Host.LegacyLibraryType, "Util.lib", "<Field Name=\"AbsolutePath\"><String>Util.lib</String></Field>")
				+ Host.Obj(Host.LegacyLibraryType, "Belts.lib", "<Field Name=\"AbsolutePath\"><String>Belts.lib</String></Field>"));
			ProjectConversionResult result;
			string[] messages;
			int nProjectHandle = Host.Convert(new ObneLiaFactory(), stFileName, out result, out messages);

			Assert.Equal(ProjectConversionResult.OK, result);
			// The legacy library object is not kept. Util, which has no remembered entry, resolves
			// to an installed version, Belts uses its remembered display name, and both stay in
			// archive order.
			Assert.Null(Host.Find(nProjectHandle, "Util.lib"));
			// The application's library manager is expected to be its first sub-object.
			Guid guidAppLibMan = Host.ObjectMgr.GetMetaObjectStub(nProjectHandle, Host.Find(nProjectHandle, "Application").ObjectGuid).SubObjectGuids[0];
			Assert.Equal(new[] { "Util, 3.10.0.0 (System)", "Belts, 1.2.0.0 (Demo Automation)" },
				((ILibManObject)Host.ObjectMgr.GetObjectToRead(nProjectHandle, guidAppLibMan).Object).Libraries);
			Assert.Empty(((ILibManObject)Host.Find(nProjectHandle, "Library Manager").Object).Libraries);
		}

		[Fact]
		public void TheOptionPageStoresMappingsAndVisualizationSettings()
		{
			// The model is filled from the current DeviceMapping, and its last row is the empty
			// row used for new entries.
			MappingModel model = new MappingModel();
			MappingNode empty = (MappingNode)model.Sentinel.GetChild(model.Sentinel.ChildCount - 1);
			Assert.True(empty.Source.IsEmpty);
			SourceDeviceDescription source = new SourceDeviceDescription { Id = 4712, Version = "2.3.9.0" };
			// Setting a source in the empty row creates a mapping row, which the loop finds by
			// Equals on Id and Version.
			empty.SetValue(MappingModel.COLIDX_SOURCE, source);
			MappingNode node = null;
			for (int i = 0; i < model.Sentinel.ChildCount; i++)
				if (((MappingNode)model.Sentinel.GetChild(i)).Source.Equals(source))
					node = (MappingNode)model.Sentinel.GetChild(i);
			node.SetValue(MappingModel.COLIDX_TARGET, new TargetDeviceDescription { TypeId = 4102, DeviceId = "1000 0002", Version = "3.5.4.0" });
			// Setting the target writes to OptionsHelper.DeviceMapping immediately.
			Assert.Equal("1000 0002", ((TargetDeviceDescription)OptionsHelper.DeviceMapping[source]).DeviceId);
			// what is stored is in the options file, for the next start
			Hashtable htStored = (Hashtable)new OptionStorage().GetRootKey(OptionRoot.Custom).CreateSubKey(OptionsHelper.SUB_KEY)["DeviceMapping"];
			Assert.Equal("1000 0002", ((TargetDeviceDescription)htStored[source]).DeviceId);
			// a mapped source picked in the new row replaces the old row instead of doubling it
			((MappingNode)model.Sentinel.GetChild(model.Sentinel.ChildCount - 1)).SetValue(MappingModel.COLIDX_SOURCE, source);
			int nRows = 0;
			for (int i = 0; i < model.Sentinel.ChildCount; i++)
				if (((MappingNode)model.Sentinel.GetChild(i)).Source.Equals(source))
					nRows++;
			Assert.Equal(1, nRows);

			// Removing the single matching row drops the source from the stored mapping as well.
			for (int i = 0; i < model.Sentinel.ChildCount; i++)
				if (((MappingNode)model.Sentinel.GetChild(i)).Source.Equals(source))
					model.RemoveMappings(new[] { (MappingNode)model.Sentinel.GetChild(i) });
			Assert.False(OptionsHelper.DeviceMapping.ContainsKey(source));

			// The editor's control is shown in a form. The web visualization combo box index
			// equals the option's enum value, and changing the selection writes the option at
			// once, which is then restored.
			using (Form form = new Form())
			{
				Control control = new ConverterOptionEditor().CreateControl();
				form.Controls.Add(control);
				form.Show();
				ComboBox cb = (ComboBox)control.Controls.Find("_cbWebvisuImport", true)[0];
				Assert.Equal((int)OptionsHelper.WebvisuSettings, cb.SelectedIndex);
				VisuTargetsettingConversion old = OptionsHelper.WebvisuSettings;
				cb.SelectedIndex = (int)VisuTargetsettingConversion.AskUser;
				Assert.Equal(VisuTargetsettingConversion.AskUser, OptionsHelper.WebvisuSettings);
				OptionsHelper.WebvisuSettings = old;
			}
		}

		[Fact]
		public void TheResolversAnswerFromTheInstallation()
		{
			// Devices are identified by "type/id/version" and libraries by
			// "company/title/version"; unknown entries give null.
			Assert.Equal("1000 0001", ResolverInstances.DeviceResolver.GetDeviceIdentification("4096/1000 0001/3.5.4.0").Id);
			Assert.Null(ResolverInstances.DeviceResolver.GetDeviceIdentification("4096/9999/1.0"));
			Assert.Equal("Util, 3.9.0.0 (System)", ResolverInstances.LibraryResolver.GetLibraryDisplayName("System/Util/3.9.0.0"));
			Assert.Null(ResolverInstances.LibraryResolver.GetLibraryDisplayName("System/Util/9.9.9.9"));
		}
	}
}
