using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;

namespace _3S.ElreVia.RepositoryElementsResolver
{
	/// <summary>
	/// Contains shortcuts for the system instances of interface
	/// <see cref="_3S.ElreVia.RepositoryElementsResolver.IDeviceResolver"/> and
	/// <see cref="_3S.ElreVia.RepositoryElementsResolver.ILibraryResolver"/>
	/// </summary>
	[ReleasedClass]
	public abstract class ResolverInstances
	{
		/// <summary>
		/// Stores the singleton object for the <see cref="ILibraryResolver"/>.
		/// </summary>
		private static ILibraryResolver s_libresolver;
		
		/// <summary>
		/// Stores the singleton object for the <see cref="IDeviceResolver"/>.
		/// </summary>
		private static IDeviceResolver s_devresolver;
		
		/// <summary>
		/// Returns the singleton object for the <see cref="IDeviceResolver"/>.
		/// </summary>
		public static IDeviceResolver DeviceResolver
		{
			get
			{
				// The system instance is fetched on first access and cached. A null result is not
				// cached, so the lookup is repeated on the next access until an instance exists.
				if (s_devresolver == null)
				{
					// Reading and assigning here has no locking, so concurrent first calls may
					// each fetch the instance.
					s_devresolver = ComponentManager.Singleton.GetSystemInstance<IDeviceResolver>();
				}
				return s_devresolver;
			}
		}
		
		/// <summary>
		/// Returns the singleton object for the <see cref="ILibraryResolver"/>.
		/// </summary>
		public static ILibraryResolver LibraryResolver
		{
			get
			{
				// Same lazy pattern as DeviceResolver: fetched once, retried while null.
				if (s_libresolver == null)
				{
					s_libresolver = ComponentManager.Singleton.GetSystemInstance<ILibraryResolver>();
				}
				return s_libresolver;
			}
		}
	}
}
