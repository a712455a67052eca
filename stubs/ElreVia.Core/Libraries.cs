// Stand-in of the host IDE's library management: library manager objects, the managed library
// manager (the installed libraries, filled in by the host's start), the library loader and the
// library UI services (a small dialog that lists the installed libraries).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ProjectInfoObject;

namespace _3S.ElreVia.LibManObject
{
	public interface ILibManObject : IObject
	{
		string[] Libraries { get; }
	}

	/// <summary>
	/// Holds the display names of the referenced libraries.
	/// </summary>
	[TypeGuid("{DC51E9CB-F42E-423E-B071-89E0F3BE5170}")]
	public class LibManObject : ObjectBase, ILibManObject
	{
		[DefaultSerialization("Libraries")]
		private ArrayList _libraries = new ArrayList();

		public string[] Libraries
		{
			get { return _libraries.Cast<string>().ToArray(); }
		}

		internal void AddLibrary(string stDisplayName)
		{
			if (!_libraries.Contains(stDisplayName))
				_libraries.Add(stDisplayName);
		}
	}

	public interface IManagedLibrary
	{
		string DisplayName { get; }
		IProjectInfoObject ProjectInfo { get; }
	}

	public interface IManagedLibraryManager2
	{
		IManagedLibrary[] GetAllLibraries(bool bIncludeHidden);
		IManagedLibrary InstallLibrary(int nProjectHandle);
	}

	public interface ILibraryLoader6
	{
		void LoadLibrary(string stDisplayName, int nProjectHandle, Guid libManGuid, bool bSystemLibrary);
	}

	public class ManagedLibrary : IManagedLibrary
	{
		public string DisplayName { get; set; }
		public IProjectInfoObject ProjectInfo { get; set; }

		/// <summary>
		/// The repository key: company, title and version.
		/// </summary>
		public string Key { get; set; }
	}

	public class ManagedLibraryManager : IManagedLibraryManager2
	{
		private List<ManagedLibrary> _libraries = new List<ManagedLibrary>();

		public static ManagedLibraryManager Instance
		{
			get { return (ManagedLibraryManager)ComponentManager.Singleton.GetSystemInstance<IManagedLibraryManager2>(); }
		}

		/// <summary>
		/// Installs a library under the display name "Title, Version (Company)".
		/// </summary>
		public ManagedLibrary Install(string stTitle, string stVersion, string stCompany, string stPlaceholder)
		{
			ProjectInfoObject.ProjectInfoObject info = new ProjectInfoObject.ProjectInfoObject();
			info.SetValue("Title", stTitle);
			info.SetValue("Version", stVersion);
			info.SetValue("Company", stCompany);
			info.SetValue("Placeholder", stPlaceholder);
			ManagedLibrary library = new ManagedLibrary
			{
				DisplayName = string.Format("{0}, {1} ({2})", stTitle, stVersion, stCompany),
				ProjectInfo = info,
				Key = string.Format("{0}/{1}/{2}", stCompany, stTitle, stVersion)
			};
			_libraries.RemoveAll(lib => lib.DisplayName == library.DisplayName);
			_libraries.Add(library);
			return library;
		}

		public IManagedLibrary[] GetAllLibraries(bool bIncludeHidden)
		{
			return _libraries.ToArray();
		}

		/// <summary>
		/// Installs a library project with the values of its project information; a missing title
		/// is the project's name, a missing placeholder the title.
		/// </summary>
		public IManagedLibrary InstallLibrary(int nProjectHandle)
		{
			ObjectManager objectMgr = (ObjectManager)ObjectBase.ObjectMgr;
			if (objectMgr.GetProjectType(nProjectHandle) != ProjectType.Library)
				throw new ArgumentException("Only a library project can be installed");
			IProjectInfoObject info = (IProjectInfoObject)ComponentManager.Singleton.GetSystemInstance<ObjectManagerUtilities.IObjectManagerUtilities>()
				.GetAllObjects(nProjectHandle, typeof(IProjectInfoObject)).FirstOrDefault();
			Func<string, string, string> value = (stKey, stDefault) => (info == null ? null : info.GetValue(stKey) as string) ?? stDefault;
			string stTitle = value("Title", objectMgr.GetProjectName(nProjectHandle));
			return Install(stTitle, value("Version", "1.0.0.0"), value("Company", "Unknown"), value("Placeholder", stTitle));
		}
	}

	/// <summary>
	/// Inserts a library reference into a library manager object.
	/// </summary>
	public class LibraryLoader : ILibraryLoader6
	{
		public void LoadLibrary(string stDisplayName, int nProjectHandle, Guid libManGuid, bool bSystemLibrary)
		{
			IMetaObject mo = ObjectBase.ObjectMgr.GetObjectToModify(nProjectHandle, libManGuid);
			((LibManObject)mo.Object).AddLibrary(stDisplayName);
			ObjectBase.ObjectMgr.SetObject(mo, true, null);
		}
	}
}

namespace _3S.ElreVia.LibManEditor
{
	public interface ILibraryUIServices
	{
		string SelectLibrary(IWin32Window owner, string stTitle, string stText);
	}

	/// <summary>
	/// SelectLibrary shows the installed libraries and returns the chosen display name, or null.
	/// </summary>
	public class LibraryUIServices : ILibraryUIServices
	{
		public string SelectLibrary(IWin32Window owner, string stTitle, string stText)
		{
			using (Form form = new Form())
			{
				Label label = new Label { Text = stText, Dock = DockStyle.Top, Height = 40 };
				ListBox listBox = new ListBox { Dock = DockStyle.Fill };
				foreach (LibManObject.IManagedLibrary library in LibManObject.ManagedLibraryManager.Instance.GetAllLibraries(false))
					listBox.Items.Add(library.DisplayName);
				Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
				Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
				Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
				buttons.Controls.Add(okButton);
				buttons.Controls.Add(cancelButton);
				listBox.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
				form.Controls.Add(listBox);
				form.Controls.Add(label);
				form.Controls.Add(buttons);
				form.Text = stTitle;
				form.ClientSize = new System.Drawing.Size(400, 300);
				form.StartPosition = FormStartPosition.CenterParent;
				form.AcceptButton = okButton;
				form.CancelButton = cancelButton;
				if (form.ShowDialog(owner) != DialogResult.OK || listBox.SelectedItem == null)
					return null;
				return (string)listBox.SelectedItem;
			}
		}
	}
}
