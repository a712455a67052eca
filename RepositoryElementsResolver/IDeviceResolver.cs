using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;

namespace _3S.ElreVia.RepositoryElementsResolver
{
    /// <summary>
    /// Manages the access to the database, that contains information about device repository items in several
    /// different contexts. It provides methods for retreiving device identification.
    /// <p>
    /// The component is needed especially in the case of missing devices, to present some information about 
    /// the missing device.
    /// </p>
    /// </summary>
    /// <seealso cref="T:_3S.ElreVia.RepositoryElementsResolver.ILibraryResolver"/>
    [ReleasedInterface]
    public interface IDeviceResolver
    {
        /// <summary>
        /// Looks up the identification of a device repository item by its key, so that a device
        /// missing from the installation can still be described. Implementations come from the
        /// system instance.
        /// </summary>
        IDeviceIdentification GetDeviceIdentification(string stKey);
    }
}
