// The host's part, as short as it can be: starts the stand-in host and calls the plug-in's classes.
//   convert FILE          converts a 2.3 project or library with the factory whose file filter fits
//   options               shows the converter's option page in an options dialog
//   resolve-device KEY    prints what the device resolver answers
//   resolve-library KEY   prints what the library resolver answers
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Host;
using _3S.ElreVia.LibManObject;
using _3S.ElreVia.ObneLia;
using _3S.ElreVia.RepositoryElementsResolver;

namespace ObneLiaExample
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			// Runs before the switch, so every command below works against a started host.
			StandInHost.Start(null, typeof(ObneLiaFactory).Assembly);
			// With no arguments the switch gets an empty string, which falls to the usage text and
			// exit code 2.
			switch (args.Length > 0 ? args[0] : "")
			{
				case "convert":
					return Convert(args[1]);
				case "options":
					ShowOptions();
					return 0;
				case "resolve-device":
					object id = ResolverInstances.DeviceResolver.GetDeviceIdentification(args[1]);
					Console.WriteLine(id == null ? "no device found for " + args[1] : id.ToString());
					return 0;
				case "resolve-library":
					string stName = ResolverInstances.LibraryResolver.GetLibraryDisplayName(args[1]);
					Console.WriteLine(stName ?? "no library found for " + args[1]);
					return 0;
				default:
					Console.WriteLine("usage: ObneLiaExample convert FILE | options | resolve-device KEY | resolve-library KEY");
					return 2;
			}
		}

		static int Convert(string stFileName)
		{
			IProjectConverterFactory[] factories = { new ObneLiaFactory(), new ElreViaLibraryConverterFactory() };
			// Takes the part of FileFilter after the first '|', splits it on ';', strips the
			// leading '*' from each pattern and compares it with the end of the file name,
			// ignoring case. For a filter part "*.abc;*.def" and the file "X.ABC", the pattern
			// ".abc" matches. The ObneLia factory is tried first, and First throws
			// InvalidOperationException when no factory fits.
			IProjectConverterFactory factory = factories.First(f => f.FileFilter.Split('|')[1].Split(';')
				.Any(stPattern => stFileName.EndsWith(stPattern.TrimStart('*'), StringComparison.OrdinalIgnoreCase)));
			IObjectManager8 objectMgr = ComponentManager.Singleton.GetSystemInstance<IObjectManager8>();
			// The project is named after the file without its extension and gets the chosen
			// factory's project type. It must exist before Convert, which receives its handle.
			int nProjectHandle = objectMgr.CreateProject(Path.GetFileNameWithoutExtension(stFileName), factory.ProjectType);
			Console.WriteLine("{0}: {1}", factory.Name, stFileName);
			try
			{
				Console.WriteLine("Result: {0}", factory.Create().Convert(stFileName, nProjectHandle));
			}
			catch (CancelledByUserException)
			{
				// Catching the cancellation lets the messages and the tree below still be printed
				// for a cancelled conversion.
				Console.WriteLine("Result: cancelled by the user");
			}
			// Only messages stored under ImportMessageCategory are listed.
			foreach (IMessage message in ComponentManager.Singleton.GetSystemInstance<IMessageStorage>().GetMessages(typeof(ImportMessageCategory)))
				Console.WriteLine("{0}: {1}", message.Severity, message.Text);
			Console.WriteLine("Project:");
			// Top-level objects are those whose parent GUID is Guid.Empty; each one is printed
			// with all its sub-objects below it.
			foreach (Guid guid in objectMgr.GetAllObjects(nProjectHandle).Where(g => objectMgr.GetMetaObjectStub(nProjectHandle, g).ParentObjectGuid == Guid.Empty))
				PrintTree(objectMgr, nProjectHandle, guid, "  ");
			return 0;
		}

		/// <summary>
		/// Prints depth first, adding two spaces of indent per level. For a library manager object
		/// it also prints its libraries, one level deeper than the object.
		/// </summary>
		static void PrintTree(IObjectManager8 objectMgr, int nProjectHandle, Guid guid, string stIndent)
		{
			IMetaObject mo = objectMgr.GetObjectToRead(nProjectHandle, guid);
			Console.WriteLine("{0}{1} ({2})", stIndent, mo.Name, mo.Object.GetType().Name);
			if (mo.Object is ILibManObject)
				foreach (string stLibrary in ((ILibManObject)mo.Object).Libraries)
					Console.WriteLine("{0}  - {1}", stIndent, stLibrary);
			foreach (Guid sub in objectMgr.GetMetaObjectStub(nProjectHandle, guid).SubObjectGuids)
				PrintTree(objectMgr, nProjectHandle, sub, stIndent + "  ");
		}

		static void ShowOptions()
		{
			ConverterOptionEditor editor = new ConverterOptionEditor();
			using (Form form = new Form())
			{
				Control control = editor.CreateControl();
				// The control's size is read before docking, and the client area is set to that
				// width and to that height plus the 30-pixel button panel.
				System.Drawing.Size size = control.Size;
				control.Dock = DockStyle.Fill;
				Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
				Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
				Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
				buttons.Controls.Add(okButton);
				buttons.Controls.Add(cancelButton);
				form.Controls.Add(control);
				form.Controls.Add(buttons);
				form.Text = editor.Name;
				form.ClientSize = new System.Drawing.Size(size.Width, size.Height + buttons.Height);
				form.AcceptButton = okButton;
				form.CancelButton = cancelButton;
				if (form.ShowDialog() == DialogResult.OK)
				{
					string stMessage = null;
					Control failedControl = null;
					// Reached only after OK; Cancel or closing the form saves nothing. On failure
					// Save fills stMessage, which is printed, and failedControl is not used here.
					Console.WriteLine(editor.Save(control, ref stMessage, ref failedControl) ? "Options saved." : "Options not saved: " + stMessage);
				}
			}
		}
	}
}
