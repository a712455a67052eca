// Stand-in of the host IDE's visualization objects: visualizations, target and web visualization,
// the visualization manager with its user management, and the inserter of the user management
// library.
using System;
using System.Collections;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.VisualObject
{
	public interface IVisualObject : IObject
	{
	}

	[TypeGuid("{995429DB-5808-4095-AD75-7AE67C84841D}")]
	public class VisualObject : ObjectBase, IVisualObject
	{
	}

	public interface ITargetVisualizationViewSettings
	{
		string StartVisu { get; set; }
		int UpdateRate { get; set; }
	}

	public interface ITargetVisualizationViewSettings2 : ITargetVisualizationViewSettings
	{
		int VisuTaskPriority { get; set; }
		int VisuTaskCycleTime { get; set; }
	}

	public interface ITargetVisualizationObject : IObject
	{
		ITargetVisualizationViewSettings ViewSettings { get; }
	}

	public interface IWebVisualizationViewSettings
	{
		string StartVisu { get; set; }
	}

	public interface IWebVisualizationObject : IObject
	{
		IWebVisualizationViewSettings ViewSettings { get; }
	}

	public class VisualizationViewSettings : GenericObject2, ITargetVisualizationViewSettings2, IWebVisualizationViewSettings
	{
		[DefaultSerialization("StartVisu")]
		private string _stStartVisu;
		[DefaultSerialization("UpdateRate")]
		private int _nUpdateRate = 200;
		[DefaultSerialization("VisuTaskPriority")]
		private int _nVisuTaskPriority = 31;
		[DefaultSerialization("VisuTaskCycleTime")]
		private int _nVisuTaskCycleTime = 100;

		public string StartVisu
		{
			get { return _stStartVisu; }
			set { _stStartVisu = value; }
		}

		public int UpdateRate
		{
			get { return _nUpdateRate; }
			set { _nUpdateRate = value; }
		}

		public int VisuTaskPriority
		{
			get { return _nVisuTaskPriority; }
			set { _nVisuTaskPriority = value; }
		}

		public int VisuTaskCycleTime
		{
			get { return _nVisuTaskCycleTime; }
			set { _nVisuTaskCycleTime = value; }
		}
	}

	[TypeGuid("{B358BF3A-DFAF-47C5-A5AA-E65FD99F3FD0}")]
	public class TargetVisualizationObject : ObjectBase, ITargetVisualizationObject
	{
		[DefaultSerialization("ViewSettings")]
		private VisualizationViewSettings _settings = new VisualizationViewSettings();

		public ITargetVisualizationViewSettings ViewSettings
		{
			get { return _settings; }
		}
	}

	[TypeGuid("{13DB27CE-3710-4196-B31A-51102086755E}")]
	public class WebVisualizationObject : ObjectBase, IWebVisualizationObject
	{
		[DefaultSerialization("ViewSettings")]
		private VisualizationViewSettings _settings = new VisualizationViewSettings();

		public IWebVisualizationViewSettings ViewSettings
		{
			get { return _settings; }
		}
	}

	public enum TimeUnit
	{
		Seconds,
		Minutes,
		Hours
	}

	public interface IVisuUser
	{
		string Name { get; }
	}

	public interface IVisuGroup
	{
		string Name { get; }
		int Id { get; set; }
		string GroupNameIndex { get; set; }
		void AddMember(IVisuUser user);
	}

	public interface IVisuGroups
	{
		IVisuGroup Create(string stName);
		IVisuGroup Create(string stName, bool bLogoutOnInactivity, int nInactivityTime, TimeUnit unit, bool bMultipleLogins, string stDescription);
		void AddGroupToObject(IVisuGroup group, int nIndex, IVisuUserManagement userMgmt);
	}

	public interface IVisuUsers
	{
		IVisuUser Create(string stName, string stFullName, string stPassword, string stDescription, string stEmail, bool bLocked, bool bMayChangePassword);
		void AddUserToObject(IVisuUser user, int nIndex, IVisuUserManagement userMgmt);
	}

	public interface IVisuUserManagement
	{
		IVisuGroups GetGroups();
		IVisuUsers GetUser();
	}

	public class VisuUser : GenericObject2, IVisuUser
	{
		[DefaultSerialization("Name")]
		internal string _stName;
		[DefaultSerialization("FullName")]
		internal string _stFullName;
		[DefaultSerialization("Password")]
		internal string _stPassword;

		public string Name
		{
			get { return _stName; }
		}

		public string Password
		{
			get { return _stPassword; }
		}
	}

	public class VisuGroup : GenericObject2, IVisuGroup
	{
		[DefaultSerialization("Name")]
		internal string _stName;
		[DefaultSerialization("Id")]
		private int _nId;
		[DefaultSerialization("GroupNameIndex")]
		private string _stGroupNameIndex;
		[DefaultSerialization("Members")]
		private ArrayList _members = new ArrayList();

		public string Name
		{
			get { return _stName; }
		}

		public int Id
		{
			get { return _nId; }
			set { _nId = value; }
		}

		public string GroupNameIndex
		{
			get { return _stGroupNameIndex; }
			set { _stGroupNameIndex = value; }
		}

		public string[] Members
		{
			get { return _members.Cast<string>().ToArray(); }
		}

		public void AddMember(IVisuUser user)
		{
			_members.Add(user.Name);
		}
	}

	/// <summary>
	/// Groups and users of the visualization user management; a new group gets the next free id.
	/// </summary>
	public class VisuUserManagement : GenericObject2, IVisuUserManagement, IVisuGroups, IVisuUsers
	{
		[DefaultSerialization("Groups")]
		private ArrayList _groups = new ArrayList();
		[DefaultSerialization("Users")]
		private ArrayList _users = new ArrayList();

		public IVisuGroups GetGroups()
		{
			return this;
		}

		public IVisuUsers GetUser()
		{
			return this;
		}

		public VisuGroup[] Groups
		{
			get { return _groups.Cast<VisuGroup>().ToArray(); }
		}

		public VisuUser[] Users
		{
			get { return _users.Cast<VisuUser>().ToArray(); }
		}

		public IVisuGroup Create(string stName)
		{
			VisuGroup group = new VisuGroup { _stName = stName };
			group.Id = _groups.Count == 0 ? 1 : _groups.Cast<VisuGroup>().Max(g => g.Id) + 1;
			return group;
		}

		public IVisuGroup Create(string stName, bool bLogoutOnInactivity, int nInactivityTime, TimeUnit unit, bool bMultipleLogins, string stDescription)
		{
			return Create(stName);
		}

		public void AddGroupToObject(IVisuGroup group, int nIndex, IVisuUserManagement userMgmt)
		{
			((VisuUserManagement)userMgmt)._groups.Insert(nIndex < 0 ? _groups.Count : nIndex, group);
		}

		public IVisuUser Create(string stName, string stFullName, string stPassword, string stDescription, string stEmail, bool bLocked, bool bMayChangePassword)
		{
			return new VisuUser { _stName = stName, _stFullName = stFullName, _stPassword = stPassword };
		}

		public void AddUserToObject(IVisuUser user, int nIndex, IVisuUserManagement userMgmt)
		{
			((VisuUserManagement)userMgmt)._users.Insert(nIndex < 0 ? _users.Count : nIndex, user);
		}
	}

	public interface IVisualManagerObject : IObject
	{
	}

	public interface IVisualManagerObject5 : IVisualManagerObject
	{
		void CreateVisuUserManagement();
		IVisuUserManagement VisuUserMgmt { get; }
		bool UseCurrentVisuVariable { get; set; }
	}

	[TypeGuid("{EC893E2B-9523-4F4D-9405-A14A0DFF2BFE}")]
	public class VisualManagerObject : ObjectBase, IVisualManagerObject5
	{
		[DefaultSerialization("UseCurrentVisuVariable")]
		private bool _bUseCurrentVisuVariable;
		[DefaultSerialization("VisuUserMgmt")]
		private VisuUserManagement _userMgmt;

		public void CreateVisuUserManagement()
		{
			_userMgmt = new VisuUserManagement();
		}

		public IVisuUserManagement VisuUserMgmt
		{
			get { return _userMgmt; }
		}

		public bool UseCurrentVisuVariable
		{
			get { return _bUseCurrentVisuVariable; }
			set { _bUseCurrentVisuVariable = value; }
		}
	}

	public interface IVisuUserMgmtLibraryInserter
	{
		void TryToInsertVisuUserMgmtLibrary(int nProjectHandle, Guid visuManagerGuid);
	}

	/// <summary>
	/// Inserts the user management library into the library manager nearest to the visualization
	/// manager: beside it, or further up, or the project's top-level one.
	/// </summary>
	public class VisuUserMgmtLibraryInserter : IVisuUserMgmtLibraryInserter
	{
		public const string LIBRARY = "VisuUserManagement, * (System)";

		public void TryToInsertVisuUserMgmtLibrary(int nProjectHandle, Guid visuManagerGuid)
		{
			IObjectManager8 objectMgr = ObjectBase.ObjectMgr;
			ObjectManagerUtilities.IObjectManagerUtilities utilities = ComponentManager.Singleton.GetSystemInstance<ObjectManagerUtilities.IObjectManagerUtilities>();
			Guid parent = visuManagerGuid == Guid.Empty ? Guid.Empty : objectMgr.GetMetaObjectStub(nProjectHandle, visuManagerGuid).ParentObjectGuid;
			System.Collections.Generic.IList<IObject> libMans = utilities.GetAllObjects(nProjectHandle, typeof(LibManObject.ILibManObject), parent);
			while (libMans.Count == 0 && parent != Guid.Empty)
			{
				parent = objectMgr.GetMetaObjectStub(nProjectHandle, parent).ParentObjectGuid;
				libMans = utilities.GetAllObjects(nProjectHandle, typeof(LibManObject.ILibManObject), parent);
			}
			if (libMans.Count > 0)
				ComponentManager.Singleton.GetSystemInstance<LibManObject.ILibraryLoader6>().LoadLibrary(LIBRARY, nProjectHandle, libMans[0].MetaObject.ObjectGuid, false);
		}
	}
}
