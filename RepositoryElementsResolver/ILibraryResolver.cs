using _3S.ElreVia.Core.Components;

namespace _3S.ElreVia.RepositoryElementsResolver
{
	/// <summary>
	/// Manages the access to the database, that contains information about library repository items in several
	/// different contexts. It provides methods for retreiving the library name.
	/// <p>
	/// The component is needed especially in the case of a missing library, to present some information about 
	/// the missing library.
	/// </p>
    /// </summary>
    /// <seealso cref="T:_3S.ElreVia.RepositoryElementsResolver.IDeviceResolver"/>
    [ReleasedInterface]
    public interface ILibraryResolver
    {
        /// <summary>
        /// Looks up the display name of a library repository item by its key, so that a library
        /// missing from the installation can still be presented by name.
        /// </summary>
        string GetLibraryDisplayName(string stKey);
    }
}
