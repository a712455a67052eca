/*
 * Gives imported placeholder objects a fixed, inert IObject behaviour: no namespace, no renaming,
 * empty search text, no embedded or child objects, and a place only at the top level.
 */
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.ObneLia
{
	public abstract class DummyImportObject : GenericObject2, IObject
	{
		#region IObject Members

		private IMetaObject _metaObject;

		public IMetaObject MetaObject
		{
			get { return this._metaObject; }
			set { this._metaObject = value; }
		}

		public Guid Namespace
		{
			get { return Guid.Empty; }
		}

		public bool CheckName(string stName)
		{
			return true;
		}

		public bool CanRename
		{
			get { return false; }
		}

		public void HandleRenamed()
		{ }

		public string GetPositionText(long nPosition)
		{
			return string.Empty;
		}

		public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
		{
			return string.Empty;
		}

		public IEmbeddedObject[] EmbeddedObjects
		{
			get { return null; }
		}

		/// <summary>
		/// Each instance has its own id generator.
		/// </summary>
		private LocalUniqueIdGenerator _idgen = new LocalUniqueIdGenerator();

		public IUniqueIdGenerator UniqueIdGenerator
		{
			get { return this._idgen; }
		}

		public bool AcceptsParentObject(IObject parentObject)
		{
			// Only a null parent is accepted, so these objects cannot be nested under another
			// object.
			return (parentObject == null);
		}

		public bool AcceptsChildObject(Type childObjectType)
		{
			return false;
		}

		public int CheckRelationships(IObject parentObject, IObject[] childObjects)
		{
			return -1;
		}

		#endregion
	}
}
