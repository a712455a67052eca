// Stand-in of the host IDE's structured views: the POUs view and the devices view of a project,
// with nodes, folders, copy to and paste from a stream, and remove.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.Core.Objects
{
	public interface ISVNode
	{
		Guid ObjectGuid { get; }
		string Name { get; }
		bool IsFolder { get; }
		Type ObjectType { get; }
		ISVNode[] Children { get; }
		void AddObject(Guid objectGuid, IObject obj, string stName, int nIndex);
	}

	public interface IStructuredView
	{
		ISVNode[] RootNodes { get; }
		ISVNode GetNode(Guid objectGuid);
		void CopyToStream(ISVNode[] nodes, Stream stream, bool bWithChildren);
		void PasteFromStream(ISVNode parentNode, Stream stream, ISVNode nodeBefore, List<Guid> pastedGuids);
		void Remove(ISVNode[] nodes);
	}
}

namespace _3S.ElreVia.Core.Views
{
	/// <summary>
	/// The devices view holds the device objects and the folders made for it; the POUs view holds
	/// every other top-level object.
	/// </summary>
	public class StructuredView : IStructuredView
	{
		public static readonly Guid GUID_SVPOUS = new Guid("{21AF5390-2942-461a-BF89-951AAF6999F1}");
		public static readonly Guid GUID_SVDEVICES = new Guid("{D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84}");

		private IObjectManager8 _objectMgr;
		private int _nProjectHandle;
		private Guid _viewGuid;

		public StructuredView(IObjectManager8 objectMgr, int nProjectHandle, Guid viewGuid)
		{
			if (viewGuid != GUID_SVPOUS && viewGuid != GUID_SVDEVICES)
				throw new ArgumentException("Unknown structured view " + viewGuid);
			_objectMgr = objectMgr;
			_nProjectHandle = nProjectHandle;
			_viewGuid = viewGuid;
		}

		private Guid ViewOf(IMetaObjectStub mos)
		{
			IObject obj = _objectMgr.GetObjectToRead(_nProjectHandle, mos.ObjectGuid).Object;
			if (obj is IFolderObject)
				return ((IFolderObject)obj).StructuredViewGuid == GUID_SVDEVICES ? GUID_SVDEVICES : GUID_SVPOUS;
			return obj is DeviceObject.IDeviceObject ? GUID_SVDEVICES : GUID_SVPOUS;
		}

		public ISVNode[] RootNodes
		{
			get
			{
				return _objectMgr.GetAllObjects(_nProjectHandle)
					.Select(g => _objectMgr.GetMetaObjectStub(_nProjectHandle, g))
					.Where(mos => mos.ParentObjectGuid == Guid.Empty && ViewOf(mos) == _viewGuid)
					.Select(mos => (ISVNode)new SVNode(this, mos.ObjectGuid)).ToArray();
			}
		}

		public ISVNode GetNode(Guid objectGuid)
		{
			if (!_objectMgr.ExistsObject(_nProjectHandle, objectGuid))
				return null;
			IMetaObjectStub mos = _objectMgr.GetMetaObjectStub(_nProjectHandle, objectGuid);
			while (mos.ParentObjectGuid != Guid.Empty)
				mos = _objectMgr.GetMetaObjectStub(_nProjectHandle, mos.ParentObjectGuid);
			return ViewOf(mos) == _viewGuid ? new SVNode(this, objectGuid) : null;
		}

		public void CopyToStream(ISVNode[] nodes, Stream stream, bool bWithChildren)
		{
			XmlWriter writer = XmlWriter.Create(stream);
			writer.WriteStartElement("Archive");
			foreach (ISVNode node in nodes)
				ArchiveSerializer.WriteProjectObject(writer, _objectMgr, _nProjectHandle, node.ObjectGuid);
			writer.WriteEndElement();
			writer.Flush();
		}

		/// <summary>
		/// Adds the copied objects below the parent node, with new GUIDs.
		/// </summary>
		public void PasteFromStream(ISVNode parentNode, Stream stream, ISVNode nodeBefore, List<Guid> pastedGuids)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);
			List<Guid> added = ArchiveSerializer.ReadProjectObjects(doc.DocumentElement, _objectMgr, _nProjectHandle, parentNode.ObjectGuid, true);
			if (pastedGuids != null)
				pastedGuids.AddRange(added);
		}

		public void Remove(ISVNode[] nodes)
		{
			foreach (ISVNode node in nodes)
				_objectMgr.RemoveObject(_nProjectHandle, node.ObjectGuid);
		}

		private class SVNode : ISVNode
		{
			private StructuredView _view;

			public SVNode(StructuredView view, Guid objectGuid)
			{
				_view = view;
				ObjectGuid = objectGuid;
			}

			public Guid ObjectGuid { get; private set; }

			private IMetaObjectStub Stub
			{
				get { return _view._objectMgr.GetMetaObjectStub(_view._nProjectHandle, ObjectGuid); }
			}

			public string Name
			{
				get { return Stub.Name; }
			}

			public bool IsFolder
			{
				get { return typeof(IFolderObject).IsAssignableFrom(ObjectType); }
			}

			public Type ObjectType
			{
				get { return Stub.ObjectType; }
			}

			public ISVNode[] Children
			{
				get { return Stub.SubObjectGuids.Select(g => (ISVNode)new SVNode(_view, g)).ToArray(); }
			}

			public void AddObject(Guid objectGuid, IObject obj, string stName, int nIndex)
			{
				_view._objectMgr.AddObject(_view._nProjectHandle, ObjectGuid, objectGuid, obj, stName, nIndex);
			}
		}
	}
}
