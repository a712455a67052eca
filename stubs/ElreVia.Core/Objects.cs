// Stand-in of the host IDE's object manager: projects by handle and their objects (GUID, name,
// parent, sub-objects, properties), kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Views;

namespace _3S.ElreVia.Core
{
	public enum ProjectType
	{
		Project,
		Library
	}

	public enum ProjectConversionResult
	{
		OK,
		EventuallyFalse,
		Failed
	}

	public interface IProjectConverter
	{
		ProjectConversionResult Convert(string stFileName, int nProjectHandle);
	}

	public interface IProjectConverterFactory
	{
		IProjectConverter Create();
		string Name { get; }
		string FileFilter { get; }
		ProjectType ProjectType { get; }
	}
}

namespace _3S.ElreVia.Core.Objects
{
	public enum DuplicationMethod
	{
		NoCopy,
		Reference
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class DefaultSerializationAttribute : Attribute
	{
		public DefaultSerializationAttribute(string stName)
		{
			Name = stName;
		}

		public string Name { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class DefaultDuplicationAttribute : Attribute
	{
		public DefaultDuplicationAttribute(DuplicationMethod method)
		{
			Method = method;
		}

		public DuplicationMethod Method { get; private set; }
	}

	/// <summary>
	/// Base of the objects whose [DefaultSerialization] fields the archive writes and reads.
	/// </summary>
	public abstract class GenericObject2
	{
	}

	public interface IMetaObject
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		Guid ParentObjectGuid { get; }
		string Name { get; }
		IObject Object { get; }
		IObjectProperty GetProperty(Guid propertyTypeGuid);
		void AddProperty(IObjectProperty property);
	}

	public interface IMetaObjectStub
	{
		int ProjectHandle { get; }
		Guid ObjectGuid { get; }
		Guid ParentObjectGuid { get; }
		string Name { get; }
		Type ObjectType { get; }
		Guid[] SubObjectGuids { get; }
	}

	public interface IObject
	{
		IMetaObject MetaObject { get; set; }
		bool AcceptsParentObject(IObject parentObject);
	}

	public interface IEmbeddedObject
	{
	}

	public interface IObjectProperty
	{
	}

	public interface IUniqueIdGenerator
	{
		void Reset();
		long GetNext(bool bMarkAsUsed);
		void Use(long nId);
		bool IsUsed(long nId);
		void RestoreFromString(string st);
		string StoreToString();
	}

	public interface IObjectFactory
	{
		IObject Create();
		IObject Create(string[] stBatchArguments);
		void ObjectCreated(int nProjectHandle, Guid objectGuid);
	}

	public interface IFolderObject : IObject
	{
		Guid StructuredViewGuid { get; set; }
	}

	public interface IProjectStructureEventListenerManager
	{
		bool EnableProjectStructureEvents { get; set; }
	}

	/// <summary>
	/// Reads a 2.3 file and hands on the project it holds as XML archive text.
	/// </summary>
	public interface ILegacyReader
	{
		string ReadProjectAsXml(string stFileName);
	}

	/// <summary>
	/// Reads the objects of an XML archive into a project.
	/// </summary>
	public interface IXmlArchiveReader
	{
		void ReadIntoProject(byte[] data, int nProjectHandle);
	}

	public interface IObjectManager
	{
		Guid[] GetAllObjects(int nProjectHandle);
		bool ExistsObject(int nProjectHandle, Guid objectGuid);
		IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid);
		Guid AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName, int nIndex);
		Guid AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName);
		IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid);
		IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid);
		void SetObject(IMetaObject mo, bool bDirty, object data);
		void SetObject(IMetaObject mo, bool bDirty);
		void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName);
		void RemoveObject(int nProjectHandle, Guid objectGuid);
	}

	public interface IObjectManager8 : IObjectManager
	{
		int CreateProject(string stName, ProjectType projectType);
		IStructuredView GetStructuredView(int nProjectHandle, Guid structuredViewGuid);
	}

	public class MetaObject : IMetaObject, IMetaObjectStub
	{
		internal List<Guid> _subObjects = new List<Guid>();
		internal List<IObjectProperty> _properties = new List<IObjectProperty>();

		public int ProjectHandle { get; internal set; }
		public Guid ObjectGuid { get; internal set; }
		public Guid ParentObjectGuid { get; internal set; }
		public string Name { get; internal set; }
		public IObject Object { get; internal set; }

		public Type ObjectType
		{
			get { return Object.GetType(); }
		}

		public Guid[] SubObjectGuids
		{
			get { return _subObjects.ToArray(); }
		}

		public IObjectProperty GetProperty(Guid propertyTypeGuid)
		{
			return _properties.FirstOrDefault(p => Attributes.AttributeHelper.GetTypeGuid(p.GetType()) == propertyTypeGuid);
		}

		public void AddProperty(IObjectProperty property)
		{
			_properties.Add(property);
		}
	}

	/// <summary>
	/// The objects of each project, in the order they were added. A project starts with a
	/// top-level library manager, as a new project in the host does.
	/// </summary>
	public class ObjectManager : IObjectManager8
	{
		private class Project
		{
			public string Name;
			public ProjectType ProjectType;
			public List<MetaObject> Objects = new List<MetaObject>();
		}

		private Dictionary<int, Project> _projects = new Dictionary<int, Project>();
		private int _nNextHandle = 1;

		public int CreateProject(string stName, ProjectType projectType)
		{
			int nHandle = _nNextHandle++;
			_projects[nHandle] = new Project { Name = stName, ProjectType = projectType };
			AddObject(nHandle, Guid.Empty, Guid.NewGuid(), new LibManObject.LibManObject(), "Library Manager");
			return nHandle;
		}

		public ProjectType GetProjectType(int nProjectHandle)
		{
			return GetProject(nProjectHandle).ProjectType;
		}

		public string GetProjectName(int nProjectHandle)
		{
			return GetProject(nProjectHandle).Name;
		}

		private Project GetProject(int nProjectHandle)
		{
			Project project;
			if (!_projects.TryGetValue(nProjectHandle, out project))
				throw new ArgumentException("No project with handle " + nProjectHandle);
			return project;
		}

		private MetaObject Find(int nProjectHandle, Guid objectGuid)
		{
			return GetProject(nProjectHandle).Objects.FirstOrDefault(mo => mo.ObjectGuid == objectGuid);
		}

		private MetaObject Get(int nProjectHandle, Guid objectGuid)
		{
			MetaObject mo = Find(nProjectHandle, objectGuid);
			if (mo == null)
				throw new ArgumentException("No object " + objectGuid + " in project " + nProjectHandle);
			return mo;
		}

		public Guid[] GetAllObjects(int nProjectHandle)
		{
			return GetProject(nProjectHandle).Objects.Select(mo => mo.ObjectGuid).ToArray();
		}

		public bool ExistsObject(int nProjectHandle, Guid objectGuid)
		{
			return Find(nProjectHandle, objectGuid) != null;
		}

		public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid)
		{
			return Get(nProjectHandle, objectGuid);
		}

		public Guid AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName)
		{
			return AddObject(nProjectHandle, parentGuid, objectGuid, obj, stName, -1);
		}

		public Guid AddObject(int nProjectHandle, Guid parentGuid, Guid objectGuid, IObject obj, string stName, int nIndex)
		{
			if (ExistsObject(nProjectHandle, objectGuid))
				throw new ArgumentException("The object " + objectGuid + " exists already");
			MetaObject parent = parentGuid == Guid.Empty ? null : Get(nProjectHandle, parentGuid);
			if (!obj.AcceptsParentObject(parent == null ? null : parent.Object))
				throw new InvalidOperationException(string.Format("'{0}' cannot be inserted there", stName));
			MetaObject mo = new MetaObject { ProjectHandle = nProjectHandle, ObjectGuid = objectGuid, ParentObjectGuid = parentGuid, Name = stName, Object = obj };
			obj.MetaObject = mo;
			GetProject(nProjectHandle).Objects.Add(mo);
			if (parent != null)
			{
				if (nIndex < 0 || nIndex > parent._subObjects.Count)
					parent._subObjects.Add(objectGuid);
				else
					parent._subObjects.Insert(nIndex, objectGuid);
			}
			// an application gets its library manager
			if (obj is ApplicationObject.IApplicationObject)
				AddObject(nProjectHandle, objectGuid, Guid.NewGuid(), new LibManObject.LibManObject(), "Library Manager");
			return objectGuid;
		}

		public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid)
		{
			return Get(nProjectHandle, objectGuid);
		}

		public IMetaObject GetObjectToModify(int nProjectHandle, Guid objectGuid)
		{
			return Get(nProjectHandle, objectGuid);
		}

		public void SetObject(IMetaObject mo, bool bDirty, object data)
		{
			Get(mo.ProjectHandle, mo.ObjectGuid);
		}

		public void SetObject(IMetaObject mo, bool bDirty)
		{
			SetObject(mo, bDirty, null);
		}

		public void RenameObject(int nProjectHandle, Guid objectGuid, string stNewName)
		{
			Get(nProjectHandle, objectGuid).Name = stNewName;
		}

		/// <summary>
		/// Removes the object with all its sub-objects.
		/// </summary>
		public void RemoveObject(int nProjectHandle, Guid objectGuid)
		{
			MetaObject mo = Get(nProjectHandle, objectGuid);
			foreach (Guid sub in mo.SubObjectGuids)
				RemoveObject(nProjectHandle, sub);
			if (mo.ParentObjectGuid != Guid.Empty)
				Get(nProjectHandle, mo.ParentObjectGuid)._subObjects.Remove(objectGuid);
			GetProject(nProjectHandle).Objects.Remove(mo);
		}

		public IStructuredView GetStructuredView(int nProjectHandle, Guid structuredViewGuid)
		{
			GetProject(nProjectHandle);
			return new StructuredView(this, nProjectHandle, structuredViewGuid);
		}
	}
}
