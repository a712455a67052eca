using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.ObneLia
{
	/// <summary>
	/// Stands for a library reference of the 2.3 project until the converter has inserted the
	/// library.
	/// </summary>
	[TypeGuidAttribute("{549E808A-9431-47DD-9511-A454F0D19B4E}")]
	[StorageVersionAttribute("3.3.0.0")]
	public class LegacyLibrary : DummyImportObject
	{
		[DefaultSerializationAttribute("AbsolutePath")]
		[StorageVersionAttribute("3.3.0.0")]
		[DefaultDuplicationAttribute(DuplicationMethod.NoCopy)]
		string _stAbsolutePath;

		public string AbsolutePath
		{
			get { return this._stAbsolutePath; }
		}
	}
}
