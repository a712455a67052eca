/*
 * Gives the import code static access to the platform services it needs. APEnvironment forwards
 * each member to one DependencyBag, which is built lazily on first use. The bag's constructor asks
 * the ComponentModel singleton to fill its attributed provider properties. Most properties read a
 * shared provider's Value, and the Create methods ask a single-instance provider for an instance.
 * Only the project structure event manager may be absent, and then it yields null. No call order
 * is required, because the first access of any member creates the bag.
 */
using System;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.ObjectManagerUtilities;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.ImagePool;
using _3S.ElreVia.AlarmConfigurationObjects;
using _3S.ElreVia.UnitConversionObject;
using _3S.ElreVia.Core.ComponentModel;
using _3S.ElreVia.RepositoryElementsResolver;
using _3S.ElreVia.TaskConfigUtilities;
using _3S.ElreVia.LibManObject;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Options;
using _3S.ElreVia.VisualObject;
using _3S.ElreVia.TextList;
using _3S.ElreVia.WorkspaceObject;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.LibManEditor;
using _3S.ElreVia.Core.TargetSettings;
using _3S.ElreVia.ApplicationObject;

namespace _3S.ElreVia.ObneLia
{
    /// <summary>
    /// Every member goes through s_bag.Value, so the first member touched triggers injection, and
    /// all later calls reuse the same bag and providers.
    /// </summary>
    internal static class APEnvironment
    {
        #region 1st level dependencies
        /// <summary>
        /// Nothing is cached in APEnvironment; each call reads the provider's Value again.
        /// </summary>
        public static IMessageServiceWithKeys MessageService
        {
            get { return s_bag.Value.MessageServiceProvider.Value; }
        }

        /// <summary>
        /// Reads FrameForm from the injected proxy on each call, so the wrapper is looked up when
        /// it is needed rather than when the bag is built.
        /// </summary>
        public static IWinFormWrapper FrameForm
        {
            get
            {
                return s_bag.Value.FrameFormProxy.FrameForm;
            }
        }

        /// <summary>
        /// Unlike the properties, which read a provider's Value, this asks the single-instance
        /// provider's Create on every call.
        /// </summary>
        public static IImagePoolObject CreateGlobalImagePoolObject()
        {
            return s_bag.Value.GlobalImagePoolObjectProvider.Create();
        }
        #endregion

        #region 2nd level dependencies
        public static IObjectFactory CreateDeviceObjectFactory()
        {
            return (s_bag.Value.DeviceObjectFactoryProvider.Create());
        }

        /// <summary>
        /// This is the only member that uses ?., because its provider is injected with Optional =
        /// true and may be null. In that case it returns null, so callers must check, as the alarm
        /// post-processing toggles do.
        /// </summary>
        public static IProjectStructureEventListenerManager ProjectStructureEventListenerMgrOrNull
        {
            get { return s_bag.Value.ProjectStructureEventListenerMgrProvider?.Value; }
        }

        /// <summary>
        /// Used to list text list objects in a project, either everywhere or below a given parent.
        /// </summary>
        public static IObjectManagerUtilities ObjectMgrUtilities
        {
            get { return s_bag.Value.ObjectMgrUtilitiesProvider.Value; }
        }

        public static IConversionTypeFactory CreateTypeOffsetAndFactorFactory()
        {
            return (s_bag.Value.TypeOffsetAndFactorFactoryProvider.Create());
        }

        /// <summary>
        /// The object manager that the alarm post-processing uses to get objects for modification
        /// and to save, rename and remove them.
        /// </summary>
        public static IObjectManager8 ObjectMgr
        {
            get { return s_bag.Value.ObjectMgrProvider.Value; }
        }

        public static ILibraryResolver LibraryResolver
        {
            get { return s_bag.Value.LibraryResolverProvider.Value; }
        }

        public static ITaskConfigUtilities CreateTaskConfigUtilities()
        {
            return (s_bag.Value.TaskConfigUtilitiesProvider.Create());
        }
        #endregion

        #region 3rd level dependencies
        public static IManagedLibraryManager2 ManagedLibraryMgr
        {
            get { return s_bag.Value.ManagedLibraryMgrProvider.Value; }
        }

        public static ILibraryLoader6 LibraryLoader
        {
            get { return s_bag.Value.LibraryLoaderProvider.Value; }
        }

        public static IObjectFactory CreateUnitConversionObjectFactory()
        {
            return (s_bag.Value.UnitConversionObjectFactoryProvider.Create());
        }


        public static IFolderObject CreateFolderObject()
        {
            return (s_bag.Value.FolderObjectProvider.Create());
        }

        public static _3S.ElreVia.Core.Messages.IMessageStorage MessageStorage
        {
            get { return s_bag.Value.MessageStorageProvider.Value; }
        }

        public static _3S.ElreVia.Core.Options.IOptionStorage OptionStorage
        {
            get { return s_bag.Value.OptionStorageProvider.Value; }
        }


        public static IVisuUserMgmtLibraryInserter CreateVisuUserMgmtLibraryInserter()
        {
            return (s_bag.Value.VisuUserMgmtLibraryInserterProvider.Create());
        }


        public static ITextListObject CreateGlobalTextListObject()
        {
            return (s_bag.Value.GlobalTextListObjectProvider.Create());
        }

        public static _3S.ElreVia.Core.IEngine3 Engine
        {
            get { return s_bag.Value.EngineProvider.Value; }
        }


        public static IWorkspaceObject CreateWorkspaceObject()
        {
            return (s_bag.Value.WorkspaceObjectProvider.Create());
        }

        public static IBuildProperty CreateBuildProperty()
        {
            return (s_bag.Value.BuildPropertyProvider.Create());
        }

        /// <summary>
        /// Reads the provider's TypeGuid without creating a build property.
        /// </summary>
        public static Guid BuildPropertyTypeGuid
        {
            get { return s_bag.Value.BuildPropertyProvider.TypeGuid; }
        }

        public static IDeviceCatalogueFilter CreatePLCFilter()
        {
            return s_bag.Value.PLCFilterProvider.Create();
        }

        public static _3S.ElreVia.DeviceObject.IDeviceRepository DeviceRepository
        {
            get { return s_bag.Value.DeviceRepositoryProvider.Value; }
        }

        public static ILibraryUIServices LibraryUIServices
        {
            get { return s_bag.Value.LibraryUIServicesProvider.Value; }
        }

        public static ITargetSettingsManager TargetSettingsMgr
        {
            get { return s_bag.Value.TargetSettingsMgrProvider.Value; }
        }
        /// <summary>
        /// Returns the ITargetSettingsProvider service itself, read from
        /// TargetSettingsProviderProvider, which is separate from the manager above.
        /// </summary>
        public static ITargetSettingsProvider TargetSettingsProvider
        {
            get { return s_bag.Value.TargetSettingsProviderProvider.Value; }
        }

        #endregion

        #region 4th level dependencies

        /// <summary>
        /// Uses the multiple-instances provider and returns only what CreateFirst yields, not every
        /// registered catalogue.
        /// </summary>
        public static IDeviceCatalogue CreateFirstDeviceCatalogue()
        {
            return s_bag.Value.DeviceCataloguesProvider.CreateFirst();
        }

        public static IApplicationObject CreateApplicationObject()
        {
            return (s_bag.Value.ApplicationObjectProvider.Create());
        }
        #endregion


        /// <summary>
        /// Lazy&lt;T&gt; with the default mode is thread safe, so the bag and its injection
        /// are created exactly once, even if several threads touch APEnvironment at the same time.
        /// </summary>
        private static readonly System.Lazy<DependencyBag> s_bag = new System.Lazy<DependencyBag>(() => new DependencyBag());
    }

    internal class DependencyBag : IDependencyInjectable
    {
        /// <summary>
        /// Injection happens inside the constructor, so the bag is complete by the time Lazy hands
        /// it out. If injection throws, Lazy in its default mode caches the exception and rethrows
        /// it on every later access to APEnvironment.
        /// </summary>
        public DependencyBag()
        {
            _3S.ElreVia.Core.ComponentModel.ComponentModel.Singleton.InjectDependencies(this, GetType());
        }

        /// <summary>
        /// Callback of IDependencyInjectable. It is empty because the bag needs no work once its
        /// properties are set.
        /// </summary>
        public void InjectionComplete()
        {
        }


        /// <summary>
        /// The setters are private, so these properties are filled only by the injection that the
        /// constructor starts. Non-shared single-instance providers expose Create, which the Create
        /// methods of APEnvironment call.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IImagePoolObject> GlobalImagePoolObjectProvider { get; private set; }

        /// <summary>
        /// Same type as UnitConversionObjectFactoryProvider below. CreateDeviceObjectFactory uses
        /// this one and CreateUnitConversionObjectFactory uses the other, so the two must not be
        /// swapped.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IObjectFactory> DeviceObjectFactoryProvider { get; private set; }

        /// <summary>
        /// Shared and Optional, so injection may leave this null; that is why
        /// ProjectStructureEventListenerMgrOrNull reads it with ?.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true, Optional = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<IProjectStructureEventListenerManager> ProjectStructureEventListenerMgrProvider { get; private set; }
        
        /// <summary>
        /// Shared providers expose Value, which the plain properties of APEnvironment read on each
        /// call.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<IObjectManagerUtilities> ObjectMgrUtilitiesProvider { get; private set; }
        
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IConversionTypeFactory> TypeOffsetAndFactorFactoryProvider { get; private set; }
        
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<IObjectManager8> ObjectMgrProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<ILibraryResolver> LibraryResolverProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<ITaskConfigUtilities> TaskConfigUtilitiesProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<IManagedLibraryManager2> ManagedLibraryMgrProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<ILibraryLoader6> LibraryLoaderProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IObjectFactory> UnitConversionObjectFactoryProvider { get; private set; }
        
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IFolderObject> FolderObjectProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<_3S.ElreVia.Core.Messages.IMessageStorage> MessageStorageProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<_3S.ElreVia.Core.Options.IOptionStorage> OptionStorageProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IVisuUserMgmtLibraryInserter> VisuUserMgmtLibraryInserterProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<ITextListObject> GlobalTextListObjectProvider { get; private set; }

        /// <summary>
        /// Backs APEnvironment.Engine.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<_3S.ElreVia.Core.IEngine3> EngineProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IWorkspaceObject> WorkspaceObjectProvider { get; private set; }

        /// <summary>
        /// Serves both CreateBuildProperty and BuildPropertyTypeGuid.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IBuildProperty> BuildPropertyProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IDeviceCatalogueFilter> PLCFilterProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<_3S.ElreVia.DeviceObject.IDeviceRepository> DeviceRepositoryProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<ILibraryUIServices> LibraryUIServicesProvider { get; private set; }

        /// <summary>
        /// Backs APEnvironment.MessageService.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }
        
        /// <summary>
        /// Injected as a proxy through its own InjectFrameForm attribute and read by
        /// APEnvironment.FrameForm.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectFrameForm()]
        public IWinFormWrapperProxy FrameFormProxy { get; private set; }
        
        /// <summary>
        /// Multiple-instances injection; APEnvironment uses it only through CreateFirst.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectMultipleInstances()]
        public IMultipleInstancesProvider<IDeviceCatalogue> DeviceCataloguesProvider { get; private set; }
        
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance()]
        public _3S.ElreVia.Core.ComponentModel.ISingleInstanceProvider<IApplicationObject> ApplicationObjectProvider { get; private set; }

        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<_3S.ElreVia.Core.TargetSettings.ITargetSettingsManager> TargetSettingsMgrProvider { get; private set; }
        
        /// <summary>
        /// Backs APEnvironment.TargetSettingsProvider.
        /// </summary>
        [_3S.ElreVia.Core.ComponentModel.InjectSingleInstance(Shared = true)]
        public _3S.ElreVia.Core.ComponentModel.ISharedSingleInstanceProvider<_3S.ElreVia.Core.TargetSettings.ITargetSettingsProvider> TargetSettingsProviderProvider { get; private set; }
    }
}
