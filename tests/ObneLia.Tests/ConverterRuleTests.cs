/*
 * Converts small 2.3 archives and raw header bytes through the converters, and checks the rules
 * the results follow: which headers count as password protected, the failure on such a file, the
 * device that CAM and CNC objects need, an inactive target visualization, the Unicode compiler
 * define, alarm text lists and images, unit conversions and visualization user management. Each
 * conversion test writes its archive through Host, converts it into a new project with a factory,
 * then reads the objects back by name. Private converter methods are reached through reflection,
 * and options a test changes are put back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ImagePool;
using _3S.ElreVia.LibManObject;
using _3S.ElreVia.ObneLia;
using _3S.ElreVia.TextList;
using _3S.ElreVia.UnitConversionObject;
using _3S.ElreVia.VisualObject;
using Xunit;

namespace ObneLia.Tests
{
	/// <summary>
	/// The rules that the conversion rests on.
	/// </summary>
	public class ConverterRuleTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so both mappings are remembered before each
		/// test and no test depends on the order in which tests run. Target 4711 maps to device
		/// type 4096 and target 4712 to type 4102.
		/// </summary>
		public ConverterRuleTests()
		{
			Host.MapDevice(4711, "2.3.9.0", 4096, "1000 0001", "3.5.4.0");
			Host.MapDevice(4712, "2.3.9.0", 4102, "1000 0002", "3.5.4.0");
		}

		/// <summary>
		/// Builds the ASCII text "2.3 pro", one marker character and any further bytes. For
		/// example, Header('!') gives the eight bytes of "2.3 pro!".
		/// </summary>
		static byte[] Header(char chMarker, params byte[] rest)
		{
			return Encoding.ASCII.GetBytes("2.3 pro" + chMarker).Concat(rest).ToArray();
		}

		/// <summary>
		/// Builds a '+' header from six bytes starting with 1, then nVersion as four BitConverter
		/// bytes in machine byte order, then 13 or 0. Four zero bytes follow only when bRecord13 is
		/// set, then nFieldBytes zero bytes and a final 31. Plus(57, true, 14) is 8 + 6 + 4 + 1 + 4
		/// + 14 + 1 = 38 bytes, with the 31 at index 37.
		/// </summary>
		static byte[] Plus(int nVersion, bool bRecord13, int nFieldBytes)
		{
			byte[] fields = new byte[nFieldBytes];
			return Header('+', new byte[] { 1, 0, 0, 0, 0, 0 }.Concat(BitConverter.GetBytes(nVersion)).Concat(new byte[] { (byte)(bRecord13 ? 13 : 0) })
				.Concat(bRecord13 ? new byte[4].Concat(fields) : fields).Concat(new byte[] { 31 }).ToArray());
		}

		/// <summary>
		/// Each row pairs header bytes with the protection result the converter should report. The
		/// bare "2.3", the unknown marker 'x' and Header('+', 0, 31) are not protected. For '+'
		/// headers the result follows where the final 31 lands for the given version, so Plus(95,
		/// true, 12) counts as protected and the same header with 14 field bytes does not.
		/// </summary>
		public static readonly object[][] Headers =
		{
			new object[] { Header('!'), true },
			new object[] { Header('&'), true },
			new object[] { Header('x'), false },
			new object[] { Encoding.ASCII.GetBytes("2.3"), false },
			new object[] { Header('+', 0, 31), false },
			new object[] { Plus(1, false, 0), true },
			// version 57: 2 + 2 + 2 + 4 + 2 + 2 bytes before the marker; version 95: no 8..94 field
			new object[] { Plus(57, true, 14), true },
			new object[] { Plus(95, true, 12), true },
			new object[] { Plus(95, true, 14), false }
		};

		[Theory]
		[MemberData(nameof(Headers))]
		public void TheHeaderTellsAProtectedFile(byte[] header, bool bProtected)
		{
			// The private method is looked up by name. If it is renamed, mi is null and Invoke
			// throws instead of failing an assertion.
			MethodInfo mi = typeof(ElreViaProjectLibraryConverter).GetMethod("GuessPasswordProtected", BindingFlags.Instance | BindingFlags.NonPublic);
			// The whole array length is passed, so the method may look at every byte. The boxed
			// bool result is compared through object equality.
			Assert.Equal(bProtected, mi.Invoke(new ElreViaProjectLibraryConverter(ProjectType.Project), new object[] { header, header.Length }));
		}

		[Fact]
		public void AProtectedFileFailsWithAnError()
		{
			string stFileName = Path.Combine(Host.Folder, "Secret.pro");
			// The '#' marker is followed by 20 zero bytes.
			File.WriteAllBytes(stFileName, Header('#', new byte[20]));
			ProjectConversionResult result;
			string[] messages;
			int nProjectHandle = Host.Convert(new ObneLiaFactory(), stFileName, out result, out messages);
			Assert.Equal(ProjectConversionResult.Failed, result);
			Assert.Equal(new[] { "Error: " + string.Format(Strings.Error_ProjectPasswordProtected, stFileName) }, messages);
			// The failed conversion leaves exactly one object in the new project, the Library
			// Manager.
			Assert.Equal(new[] { "Library Manager" }, Host.ObjectMgr.GetAllObjects(nProjectHandle).Select(g => Host.ObjectMgr.GetMetaObjectStub(nProjectHandle, g).Name));
		}

		[Fact]
		public void CamAndCncObjectsNeedAMotionDeviceWhoseApplicationNameIsFixed()
		{
			// The same CAM and CNC objects are converted twice, first with target 4711 and then
			// with target 4712, so only the device differs.
			string stObjects = Host.Obj(Host.Cam, "CAM1") + Host.Obj(Host.Cnc, "CNC1");
			ProjectConversionResult result;
			string[] messages;
			int nProjectHandle = Host.Convert(new ObneLiaFactory(), Host.WriteFile("Cam.pro", Host.Device(4711, "2.3.9.0") + stObjects), out result, out messages);
			// On the 4711 device each object produces its own error. The result is EventuallyFalse
			// rather than Failed, and the CAM object is still placed under "Application".
			Assert.Equal(ProjectConversionResult.EventuallyFalse, result);
			Assert.Equal(new[] { "Error: " + string.Format(Strings.Error_ImportCAMWrongDevice_1, "CAM1"), "Error: " + string.Format(Strings.Error_ImportCNCWrongDevice_1, "CNC1") }, messages);
			Assert.Equal("Application", Host.ParentName(nProjectHandle, "CAM1"));

			// On the 4712 device there are no messages, and the objects go under an application
			// named "MotionApp" instead of "Application".
			nProjectHandle = Host.Convert(new ObneLiaFactory(), Host.WriteFile("Motion.pro", Host.Device(4712, "2.3.9.0") + stObjects), out result, out messages);
			Assert.Equal(ProjectConversionResult.OK, result);
			Assert.Empty(messages);
			Assert.Equal("MotionApp", Host.ParentName(nProjectHandle, "CNC1"));
		}

		/// <summary>
		/// The columns are: option before, prompt answer, whether the target visualization is
		/// removed, and option after. With NotSpecified and Yes the prompt is shown, the object is
		/// kept and the option becomes DependingOnV3DevDesc. With AskUser and No the object is
		/// removed and the option stays AskUser. Rows without an answer expect no prompt at all.
		/// </summary>
		[Theory]
		[InlineData(VisuTargetsettingConversion.TryToImitate23Behaviour, null, true, VisuTargetsettingConversion.TryToImitate23Behaviour)]
		[InlineData(VisuTargetsettingConversion.DependingOnV3DevDesc, null, false, VisuTargetsettingConversion.DependingOnV3DevDesc)]
		[InlineData(VisuTargetsettingConversion.NotSpecified, PromptResult.Yes, false, VisuTargetsettingConversion.DependingOnV3DevDesc)]
		[InlineData(VisuTargetsettingConversion.AskUser, PromptResult.No, true, VisuTargetsettingConversion.AskUser)]
		public void AnInactiveTargetVisuGoesByTheOptionAndThePrompt(VisuTargetsettingConversion option, PromptResult? answer, bool bRemoved, VisuTargetsettingConversion after)
		{
			// TargetvisuSettings is static state shared by every test, so it is saved here and
			// restored in the finally block.
			VisuTargetsettingConversion old = OptionsHelper.TargetvisuSettings;
			OptionsHelper.TargetvisuSettings = option;
			Host.MessageService.PromptAnswer = answer;
			// Prompts collects across tests; clearing it lets the assertion count only this
			// conversion's prompts.
			Host.MessageService.Prompts.Clear();
			try
			{
				ProjectConversionResult result;
				string[] messages;
				// The global data marks the target visualization inactive and sets priority 7 and
				// cycle time 50, which appear as VisuTaskPriority and UpdateRate when the object
				// is kept.
				int nProjectHandle = Host.Convert(new ObneLiaFactory(), Host.WriteFile("Visu.pro", Host.Device(4711, "2.3.9.0")
					+ Host.Obj(Host.Visual, "PLC_VISU") + Host.Obj(Host.TargetVisu, "TargetVisu")
					+ Host.GlobalData("TargetSettings.TargetVisuActive", "false", "TargetSettings.VisuTaskPriority", "7", "TargetSettings.VisuTaskCycleTime", "50")), out result, out messages);
				Assert.Equal(bRemoved, Host.Find(nProjectHandle, "TargetVisu") == null);
				// When an answer was preset, exactly one prompt with the key
				// "ImportTargetvisuRemove" must appear; otherwise none.
				Assert.Equal(answer.HasValue ? new[] { "ImportTargetvisuRemove" } : new string[0], Host.MessageService.Prompts);
				Assert.Equal(after, OptionsHelper.TargetvisuSettings);
				if (!bRemoved)
				{
					// StartVisu is taken from the only visual object in the archive, PLC_VISU.
					ITargetVisualizationViewSettings2 settings = (ITargetVisualizationViewSettings2)((ITargetVisualizationObject)Host.Find(nProjectHandle, "TargetVisu").Object).ViewSettings;
					Assert.Equal("PLC_VISU", settings.StartVisu);
					Assert.Equal(7, settings.VisuTaskPriority);
					Assert.Equal(50, settings.UpdateRate);
				}
			}
			finally
			{
				OptionsHelper.TargetvisuSettings = old;
				Host.MessageService.PromptAnswer = null;
			}
		}

		/// <summary>
		/// Reads a global data object straight into the project through an XML archive reader
		/// component created by its GUID, without running a converter. The object is returned so
		/// the test can call HandleAfterImport itself.
		/// </summary>
		static ImportGlobalDataObject ReadGlobalData(int nProjectHandle, params string[] keysAndValues)
		{
			byte[] data = Encoding.UTF8.GetBytes("<Archive>" + Host.GlobalData(keysAndValues) + "</Archive>");
			((IXmlArchiveReader)ComponentManager.Singleton.CreateInstance(new Guid("{0062BBB3-1CC2-4e64-B515-CAB76C9F7EBB}"))).ReadIntoProject(data, nProjectHandle);
			// Host.GlobalData always names the object "Global data". The cast throws if the reader
			// produced another type.
			return (ImportGlobalDataObject)Host.Find(nProjectHandle, "Global data").Object;
		}

		[Fact]
		public void TheUnicodeDefineFollowsThe23Setting()
		{
			int nProjectHandle = Host.ObjectMgr.CreateProject("Defines", ProjectType.Project);
			Guid guidApp = Host.ObjectMgr.AddObject(nProjectHandle, Guid.Empty, Guid.NewGuid(), new _3S.ElreVia.ApplicationObject.ApplicationObject(), "App");
			// The spaces around the middle define check that entries are trimmed. The expected
			// results show "A, VISU_USEWSTRING ,B" becoming "A,B" for false, then
			// "A,B,VISU_USEWSTRING" for true, with the define appended at the end.
			IBuildProperty property = new BuildProperty { CompilerDefines = "A, VISU_USEWSTRING ,B" };
			Host.ObjectMgr.GetObjectToModify(nProjectHandle, guidApp).AddProperty(property);

			// The option is set to true first, so the false import has to switch it off.
			OptionsHelper.UnicodeStrings = true;
			ReadGlobalData(nProjectHandle, "Project.UseUnicodeStrings", "false").HandleAfterImport(nProjectHandle);
			Assert.Equal("A,B", property.CompilerDefines);
			Assert.False(OptionsHelper.UnicodeStrings);
			// Host.Find returns the first object with a matching name, so the first global data
			// object is removed before the second one is read.
			Host.ObjectMgr.RemoveObject(nProjectHandle, Host.Find(nProjectHandle, "Global data").ObjectGuid);

			ReadGlobalData(nProjectHandle, "Project.UseUnicodeStrings", "true").HandleAfterImport(nProjectHandle);
			Assert.Equal("A,B,VISU_USEWSTRING", property.CompilerDefines);
			Assert.True(OptionsHelper.UnicodeStrings);
			// The Project Settings option data is decoded as UTF-8 and must mention
			// UnicodeStrings.
			Assert.Contains("UnicodeStrings", Encoding.UTF8.GetString(((_3S.ElreVia.WorkspaceObject.IWorkspaceObject)Host.Find(nProjectHandle, "Project Settings").Object).OptionData));
		}

		[Fact]
		public void AlarmObjectsGetTheirTextListsImagesAndLatchPlaceholders()
		{
			// In the row template, {0} is the row ID and {1} is both the default text and the only
			// language text.
			string stRow = "<Object Type=\"_3S.ElreVia.TextList.TextListRow\"><Field Name=\"ID\"><String>{0}</String></Field><Field Name=\"Default\"><String>{1}</String></Field>"
				+ "<Field Name=\"LanguageTexts\"><List Type=\"System.Collections.ArrayList\"><String>{1}</String></List></Field></Object>";
			// Row 1 holds the words LIMIT and DEADBAND; row 2 is just LIMIT.
			string stRows = "<Field Name=\"Rows\"><List Type=\"System.Collections.ArrayList\">" + string.Format(stRow, "1", "Speed over LIMIT, DEADBAND") + string.Format(stRow, "2", "LIMIT") + "</List></Field>";
			// Alarm 1 belongs to class "Error" and has LatchVariable2 set.
			string stAlarm = "<Field Name=\"Alarms\"><List Type=\"_3S.ElreVia.AlarmConfigurationObjects.Alarm[]\"><Object Type=\"_3S.ElreVia.AlarmConfigurationObjects.Alarm\">"
				+ "<Field Name=\"ID\"><String>1</String></Field><Field Name=\"ClassName\"><String>Error</String></Field><Field Name=\"LatchVariable2\"><String>GVL.x</String></Field></Object></List></Field>";
			// The bitmap is given as a full path; the converted class expects just "red", the file
			// name without its folder and extension.
			string stClass = "<Field Name=\"DisplayOptions\"><List Type=\"_3S.ElreVia.AlarmConfigurationObjects.AlarmDisplayOptions[]\"><Object Type=\"_3S.ElreVia.AlarmConfigurationObjects.AlarmDisplayOptions\">"
				+ "<Field Name=\"BitmapID\"><String>C:\\bmp\\red.bmp</String></Field></Object></List></Field>";
			ProjectConversionResult result;
			string[] messages;
			// Library conversion of two alarm configurations with a text list between them. The
			// first configuration holds the class and the group Motor; the second holds the text
			// lists "___Texts" and "Leftover".
			int nProjectHandle = Host.Convert(new ElreViaLibraryConverterFactory(), Host.WriteFile("Alarms.lib",
				Host.Obj(Host.AlarmConfig, "Alarms", Host.Obj("{BFB46DD1-CDF8-4162-B771-4ECB7B28EA97}", "Error", stClass) + Host.Obj(Host.AlarmGroup, "Motor", stAlarm))
				+ Host.Obj(Host.TextList, "System_Motor", stRows)
				+ Host.Obj(Host.AlarmConfig, "More alarms", Host.Obj(Host.TextList, "___Texts") + Host.Obj(Host.TextList, "Leftover"))), out result, out messages);

			// Single throws unless exactly one text list is named Motor, so the System_Motor list
			// must be converted under the group's name and not kept beside it.
			ITextListObject textList = Host.ObjectMgr.GetAllObjects(nProjectHandle).Select(g => Host.ObjectMgr.GetObjectToRead(nProjectHandle, g))
				.Where(mo => mo.Name == "Motor").Select(mo => mo.Object).OfType<ITextListObject>().Single();
			Assert.Null(Host.Find(nProjectHandle, "System_Motor"));
			// Row 1, which matches alarm ID 1, has its LIMIT and DEADBAND rewritten to LATCH1 and
			// LATCH2 in both texts. Row 2 keeps LIMIT.
			Assert.Equal("Speed over LATCH1, LATCH2", textList.GetTextListRowAt(0).Default);
			Assert.Equal("Speed over LATCH1, LATCH2", textList.GetTextListRowAt(0).LanguageTexts[0]);
			Assert.Equal("LIMIT", textList.GetTextListRowAt(1).Default);
			// "___Texts" loses its leading underscores and stays under "More alarms", while
			// "Leftover" is dropped.
			Assert.Equal("More alarms", Host.ParentName(nProjectHandle, "Texts"));
			Assert.Null(Host.Find(nProjectHandle, "Leftover"));

			IMetaObject alarmClass = Host.Find(nProjectHandle, "Error");
			// The class's Active display options now refer to "red", and the global image pool
			// holds exactly that one image.
			Assert.Equal("red", ((IAlarmClassObject)alarmClass.Object).GetDisplayOptions(AlarmState.Active).BitmapID);
			Assert.Equal(new[] { "red" }, ((GlobalImagePoolObject)Host.Find(nProjectHandle, "GlobalImagePool").Object).Items.Select(i => i.ID));
			IAlarmGroupObject group = Host.ObjectMgr.GetAllObjects(nProjectHandle).Select(g => Host.ObjectMgr.GetObjectToRead(nProjectHandle, g).Object).OfType<IAlarmGroupObject>().Single();
			// The converted alarm is linked to its class by the class object's GUID.
			Assert.Equal(alarmClass.ObjectGuid, ((Alarm)group.Alarms[0]).AlarmClass);
		}

		[Fact]
		public void UnitConversionsTakeOffsetAndFactor()
		{
			ProjectConversionResult result;
			string[] messages;
			// Each key carries offset and factor between pipes: "5|2" sets both, "5|" only the
			// offset and "|2" only the factor. The values become the conversion names.
			int nProjectHandle = Host.Convert(new ElreViaLibraryConverterFactory(), Host.WriteFile("Units.lib", Host.GlobalData(
				"Project.UnitConversion|5|2|mm", "Both", "Project.UnitConversion|5||mm", "Offset", "Project.UnitConversion||2|mm", "Factor")), out result, out messages);
			UnitConversion[] conversions = ((UnitConversionObject)Host.Find(nProjectHandle, "UnitConversion").Object).Conversions;
			// With only an offset, the factor is 1 and the text is "+ 5"; with only a factor, the
			// offset is 0. The strings are sorted, so the order of Conversions does not matter.
			Assert.Equal(new[] { "Both: * 2 + 5 (2, 5)", "Factor: * 2 (2, 0)", "Offset: + 5 (1, 5)" },
				conversions.Select(c => string.Format("{0}: {1} ({2}, {3})", c.Name, c.Conversion, c.Type.Factor, c.Type.Offset)).OrderBy(s => s));
		}

		[Fact]
		public void TheVisuManagerGetsUserGroupsAndTheCurrentVisuVariable()
		{
			ProjectConversionResult result;
			string[] messages;
			// User management is on, two passwords are given as a quoted comma list, and the
			// current visualization variable is enabled.
			int nProjectHandle = Host.Convert(new ElreViaLibraryConverterFactory(), Host.WriteFile("Users.lib", Host.Obj(Host.VisuManager, "Visualization Manager")
				+ Host.GlobalData("Project.UseVisuUserMgmt", "true", "Project.VisuUserMgmtLevelPasswords", "'admin', 'service'", "Project.UseCurrentVisu", "true")), out result, out messages);
			VisualManagerObject manager = (VisualManagerObject)Host.Find(nProjectHandle, "Visualization Manager").Object;
			Assert.True(manager.UseCurrentVisuVariable);
			VisuUserManagement users = (VisuUserManagement)manager.VisuUserMgmt;
			// Nine groups: Level0 to Level7 with IDs 1 to 8, then None with ID 0 last.
			Assert.Equal(new[] { "Level0:1", "Level1:2", "Level2:3", "Level3:4", "Level4:5", "Level5:6", "Level6:7", "Level7:8", "None:0" }, users.Groups.Select(g => g.Name + ":" + g.Id));
			// The first two users take the given passwords; the third, with none given, gets its
			// level name Level2.
			Assert.Equal(new[] { "admin", "service", "Level2" }, users.Users.Take(3).Select(u => u.Password));
			Assert.Equal(new[] { "Level0" }, users.Groups[0].Members);
			Assert.Equal("Level3", users.Groups[3].GroupNameIndex);
			// The global text list holds nine entries, as many as there are groups.
			Assert.Equal(9, ((ITextListObject)Host.Find(nProjectHandle, "GlobalTextList").Object).Count);
			// The only library added is VisuUserMgmtLibraryInserter.LIBRARY.
			Assert.Equal(new[] { VisuUserMgmtLibraryInserter.LIBRARY }, ((ILibManObject)Host.Find(nProjectHandle, "Library Manager").Object).Libraries);
		}
	}
}
