/*
 * Holds a serialized legacy device's Id and Version, read-only, which DeviceMapper uses to choose
 * a replacement device.
 */
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.ObneLia
{
	[TypeGuidAttribute("{63A4E01A-A454-44f3-8B0C-7FA36AC735D8}")]
	[StorageVersionAttribute("3.3.0.0")]
	public class LegacyDevice : DummyImportObject
	{
		/// <summary>
		/// Filled only through serialization under the names "Id" and "Version"; no setter exists.
		/// </summary>
		[DefaultSerializationAttribute("Id")]
		[StorageVersionAttribute("3.3.0.0")]
		[DefaultDuplicationAttribute(DuplicationMethod.NoCopy)]
		int _nId;

		[DefaultSerializationAttribute("Version")]
		[StorageVersionAttribute("3.3.0.0")]
		[DefaultDuplicationAttribute(DuplicationMethod.NoCopy)]
		string _Version;

		public int Id
		{
			get { return this._nId; }
		}

		public string Version
		{
			get { return this._Version; }
		}
	}
}
