/*
 * Imports a legacy 2.3 project or library file into an open project. Convert first checks the file
 * header for protection. It then has the legacy reader produce XML, re-encodes that as UTF-16 and
 * reads it into the project, after which the imported placeholder objects are replaced one kind at
 * a time: legacy devices become a target device whose application receives the POUs-view objects,
 * global data objects process themselves, alarms are post-processed, and legacy library references
 * are resolved to installed libraries. Library references come last because the target library
 * manager depends on the application GUID that device conversion stores. The remembered answers
 * and the call-depth counter are static, so nested converters for referenced libraries share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.TargetSettings;
using _3S.ElreVia.DUTObject;
using _3S.ElreVia.GVLObject;
using _3S.ElreVia.LibManObject;
using _3S.ElreVia.PlcLogicObject;
using _3S.ElreVia.POUObject;
using _3S.ElreVia.ProjectInfoObject;
using _3S.ElreVia.Utilities;
using _3S.ElreVia.VisualObject;

using Resources = _3S.ElreVia.ObneLia.Strings;

namespace _3S.ElreVia.ObneLia
{
    public partial class ElreViaProjectLibraryConverter : IProjectConverter
    {
        /// <summary>
        /// Created lazily by the MessageCategory property and shared by all converter instances.
        /// </summary>
        private static IMessageCategory s_messageCategory;
        /// <summary>
        /// Counts the ConvertAndInstallLibrary calls in progress; each call raises it before the
        /// nested conversion and lowers it again in its finally block.
        /// </summary>
        private static int s_nCallDepth = 0;
        /// <summary>
        /// Only ProjectType.Project makes Convert build a target device; a library import only
        /// removes the legacy devices.
        /// </summary>
        private ProjectType _projecttype;
        private static readonly Guid GUID_DEVICEOBJECT = new Guid("{225bfe47-7336-4dbc-9419-4105a7c831fa}");
        private static readonly Guid GUID_VISUALOBJECT = new Guid("{F18BEC89-9FEF-401d-9953-2F11739A6808}");
        internal static readonly Guid GUID_GLOBALTEXTLISTOBJECT = new Guid("{B5430773-3042-47d6-A6D3-28650A6CE532}");
        internal static readonly Guid GUID_GLOBALIMAGEPOOLOBJECT = new Guid("{FC78C95F-A5AE-4a77-AECD-C933E8F27592}");
        /// <summary>
        /// Equals the TypeGuid of ElreViaLibraryConverterFactory, which ConvertAndInstallLibrary
        /// instantiates through it.
        /// </summary>
        private static readonly Guid GUID_ELREVIALIBRARYCONVERTERFACTORY = new Guid("{941937BF-9A12-4174-814E-63D1523C94CC}");
        private static readonly Guid GUID_SFCPROPERTY = new Guid("{58548D2C-F1B1-453d-9195-66C94E2A3AE0}");
        private static readonly Guid GUID_SVPOUS = new Guid("{21AF5390-2942-461a-BF89-951AAF6999F1}");
        private static readonly Guid GUID_SVDEVICES = new Guid("{D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84}");
        /// <summary>
        /// Component that Convert creates to read the re-encoded XML bytes into the project.
        /// </summary>
        private static readonly Guid GUID_XMLARCHIVEREADER = new Guid("{0062BBB3-1CC2-4e64-B515-CAB76C9F7EBB}");
        private static readonly int HRESULT_SERIALIZATIONFAILED = unchecked((int)0x8004000C);
        /// <summary>
        /// These three are compared with the TypeGuidAttribute of object types in IsCNCObject and
        /// IsCamObject.
        /// </summary>
        private static readonly Guid GUID_CNC_OBJ = new Guid("{30632BEB-BEBE-47a5-ACB5-99BEC76BB971}");
        private static readonly Guid GUID_CNC_SET = new Guid("{2E9FCEEC-3D94-4d80-AC3F-7622E790E799}");
        private static readonly Guid GUID_CAM_OBJ = new Guid("{FEA841A8-CB28-421c-8D22-C7226C528B66}");

        /// <summary>
        /// The answers of the library reference dialog that the user asked to remember, by library
        /// path, for the rest of this run.
        /// </summary>
        internal static Dictionary<string, string> s_htRememberedLibraries = new Dictionary<string, string>();
        /// <summary>
        /// Set by ConvertDevice to the application found under the PLC logic. It stays Empty for
        /// library imports or devices without PLC logic, and then references go to the first
        /// top-level library manager.
        /// </summary>
        private Guid _guidApplication = Guid.Empty;

        public ElreViaProjectLibraryConverter(ProjectType pt)
        {
            _projecttype = pt;
        }

        /// <summary>
        /// Converts the 2.3 file into the project: reads it, replaces the legacy device by the
        /// target device with its application, adds the global image pool, takes over the global
        /// data, post-processes the alarm objects and inserts the referenced libraries.
        /// </summary>
        public ProjectConversionResult Convert(string stFileName, int nProjectHandle)
        {
            // Only the first 64 bytes are needed; nLength can be smaller for a short file and
            // bounds what the header check sees.
            byte[] header = new byte[64];
            int nLength;
            using (FileStream stream = File.OpenRead(stFileName))
            {
                nLength = stream.Read(header, 0, header.Length);
            }
            // A protected file ends the import at once with an error message, before anything is
            // read into the project.
            if (GuessPasswordProtected(header, nLength))
            {
                APEnvironment.MessageStorage.AddMessage(MessageCategory, new ImportMessage(Severity.Error, String.Format(Resources.Error_ProjectPasswordProtected, stFileName)));
                return ProjectConversionResult.Failed;
            }

            string stXml = ComponentManager.Singleton.GetSystemInstance<ILegacyReader>().ReadProjectAsXml(stFileName);
            IXmlArchiveReader reader = (IXmlArchiveReader)ComponentManager.Singleton.CreateInstance(GUID_XMLARCHIVEREADER);
            // GetBytes and ConvertToUnicodeXml both pass null through, so a null XML string
            // reaches the reader as null bytes.
            reader.ReadIntoProject(GetBytes(ConvertToUnicodeXml(stXml)), nProjectHandle);

            // Stays OK unless a device or library step fails, which turns it into EventuallyFalse
            // without stopping the import; a user cancel propagates as an exception instead.
            ProjectConversionResult result = ProjectConversionResult.OK;
            foreach (Guid guid in GetObjectsOfType<LegacyDevice>(nProjectHandle))
            {
                // A library project has no device.
                if (_projecttype == ProjectType.Project)
                {
                    // The device is only built when the mapper returns a non-empty description;
                    // the legacy device is removed in every case.
                    TargetDeviceDescription target = DeviceMapper.GetTargetDevice((LegacyDevice)APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, guid).Object);
                    if (target != null && !target.IsEmpty && ConvertDevice(nProjectHandle, target) != ProjectConversionResult.OK)
                        result = ProjectConversionResult.EventuallyFalse;
                }
                APEnvironment.ObjectMgr.RemoveObject(nProjectHandle, guid);
            }

            // Added at top level under the fixed GUID unless the imported data already contained
            // an image pool.
            if (!APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, GUID_GLOBALIMAGEPOOLOBJECT))
            {
                APEnvironment.ObjectMgr.AddObject(nProjectHandle, Guid.Empty, GUID_GLOBALIMAGEPOOLOBJECT, APEnvironment.CreateGlobalImagePoolObject(), "GlobalImagePool", -1);
            }

            foreach (Guid guid in GetObjectsOfType<ImportGlobalDataObject>(nProjectHandle))
            {
                ((ImportGlobalDataObject)APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, guid).Object).HandleAfterImport(nProjectHandle);
                APEnvironment.ObjectMgr.RemoveObject(nProjectHandle, guid);
            }

            foreach (Guid guid in APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle))
            {
                // The post-processing removes some text lists, so each object is looked up afresh.
                if (APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, guid))
                    AlarmImportPostProcessing.PostProcessAlarmObject(APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid));
            }

            // Runs after device conversion because ConvertLibraryReference reads _guidApplication
            // to choose the library manager.
            foreach (Guid guid in GetObjectsOfType<LegacyLibrary>(nProjectHandle))
            {
                if (!ConvertLibraryReference(nProjectHandle, ((LegacyLibrary)APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, guid).Object).AbsolutePath))
                    result = ProjectConversionResult.EventuallyFalse;
                APEnvironment.ObjectMgr.RemoveObject(nProjectHandle, guid);
            }
            return result;
        }

        private Guid[] GetObjectsOfType<T>(int nProjectHandle)
        {
            // ToArray evaluates the filter at once, so the loops in Convert can remove objects
            // without changing the list they iterate.
            return APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle).Where(g => IsObjectOfType<T>(nProjectHandle, g)).ToArray();
        }

        /// <summary>
        /// Adds the target device at top level. A PLC gets an application, into which the objects
        /// of the POUs view are moved.
        /// </summary>
        private ProjectConversionResult ConvertDevice(int nProjectHandle, TargetDeviceDescription target)
        {
            // The identification is used only to look up the target settings that supply the
            // default application name.
            IDeviceIdentification deviceId = APEnvironment.DeviceRepository.CreateDeviceIdentification(target.TypeId, target.DeviceId, target.Version);
            IObjectFactory factory = APEnvironment.CreateDeviceObjectFactory();
            IObject device = factory.Create(new string[] { target.TypeId.ToString(), target.DeviceId, target.Version });
            Guid guidDevice = APEnvironment.ObjectMgr.AddObject(nProjectHandle, Guid.Empty, Guid.NewGuid(), device, "Device", -1);
            // The factory is notified after AddObject, once the device exists in the project under
            // its new GUID.
            factory.ObjectCreated(nProjectHandle, guidDevice);
            // Each PLC logic below the new device gets an application and the POUs view content;
            // with several, _guidApplication ends at the last one.
            foreach (Guid guidPlcLogic in APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guidDevice).SubObjectGuids)
            {
                if (IsObjectOfType<IPlcLogicObject>(nProjectHandle, guidPlcLogic))
                {
                    AddApplicationIfNecessary(deviceId, APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guidPlcLogic));
                    // First finds an application here because AddApplicationIfNecessary has just
                    // added one where none existed.
                    _guidApplication = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guidPlcLogic).SubObjectGuids.First(g => IsObjectOfType<IApplicationObject>(nProjectHandle, g));
                    IStructuredView svPous = APEnvironment.ObjectMgr.GetStructuredView(nProjectHandle, GUID_SVPOUS);
                    IStructuredView svDevices = APEnvironment.ObjectMgr.GetStructuredView(nProjectHandle, GUID_SVDEVICES);
                    // Moves the root nodes of the POUs view, with their folders, under the
                    // application's node in the devices view.
                    MoveNamedObjects(svPous, svDevices, svPous.RootNodes, svDevices.GetNode(_guidApplication));
                }
            }
            // The returned result depends only on whether the target can hold the imported CAM and
            // CNC objects.
            return CheckCAMAndCNCObjects(nProjectHandle, target);
        }

        /// <summary>
        /// Inserts the library for a 2.3 library reference: the answer remembered in this run, else
        /// the newest installed candidate, else the user's choice. The library goes into the
        /// application's library manager, or the top-level one where there is no application.
        /// Returns false where the library could not be converted.
        /// </summary>
        private bool ConvertLibraryReference(int nProjectHandle, string stAbsolutePath)
        {
            string stLibrary;
            // A remembered answer skips both the search and the dialog; a remembered null inserts
            // nothing but still counts as success.
            if (!s_htRememberedLibraries.TryGetValue(stAbsolutePath, out stLibrary))
            {
                // Candidates are installed libraries whose "Placeholder" value equals the file
                // name without extension, e.g. "Util" for a path ending in "Util.lib".
                string[] candidates = FindNewestCandidatesForPlaceholder(Path.GetFileNameWithoutExtension(stAbsolutePath));
                if (candidates.Length > 0)
                {
                    // Takes the first name in alphabetical order, which is the newest version of
                    // that title and company but not necessarily the newest across different
                    // titles.
                    stLibrary = candidates[0];
                }
                else
                {
                    LibraryReferenceConverterDialog dlg = new LibraryReferenceConverterDialog();
                    dlg.Initialize(stAbsolutePath);
                    if (dlg.ShowDialog(APEnvironment.FrameForm) != DialogResult.OK)
                    {
                        // Cancelling aborts the whole conversion, as in the device dialog.
                        throw new CancelledByUserException();
                    }
                    if (dlg.Method == LibraryReferenceConverterMethod.ConvertAndInstall)
                    {
                        // A failed conversion has already been logged; returning before the
                        // remember step means the dialog appears again for the same path.
                        stLibrary = ConvertAndInstallLibrary(stAbsolutePath);
                        if (stLibrary == null)
                            return false;
                    }
                    else if (dlg.Method == LibraryReferenceConverterMethod.UseInstalled)
                    {
                        stLibrary = dlg.LibraryName;
                    }
                    // Remembered by full path for the rest of the run, including nested library
                    // conversions, since the dictionary is static.
                    if (dlg.Remember)
                        s_htRememberedLibraries[stAbsolutePath] = stLibrary;
                }
            }
            if (stLibrary != null)
            {
                // Uses the application's library manager, or Guid.Empty when the application has
                // none. Without an application the first top-level ILibManObject is used, so at
                // least one must exist.
                Guid guidLibMan = (_guidApplication != Guid.Empty) ? GetApplicationLibMan(nProjectHandle, _guidApplication)
                    : APEnvironment.ObjectMgrUtilities.GetAllObjects(nProjectHandle, typeof(ILibManObject), Guid.Empty)[0].MetaObject.ObjectGuid;
                // Referenced libraries are always inserted as non-system libraries.
                TryToInsertLibrary(nProjectHandle, guidLibMan, stLibrary, false);
            }
            return true;
        }

        /// <summary>
        /// Converts the 2.3 library into a new library project and installs it. Returns the
        /// installed library's display name, or null with an error message.
        /// </summary>
        private string ConvertAndInstallLibrary(string stAbsolutePath)
        {
            // Through the GUID this is ElreViaLibraryConverterFactory, so the nested converter
            // runs as ProjectType.Library and skips device creation, while its own library
            // references recurse through this method.
            IProjectConverterFactory factory = (IProjectConverterFactory)ComponentManager.Singleton.CreateInstance(GUID_ELREVIALIBRARYCONVERTERFACTORY);
            int nLibraryHandle = APEnvironment.ObjectMgr.CreateProject(Path.GetFileNameWithoutExtension(stAbsolutePath), factory.ProjectType);
            s_nCallDepth++;
            try
            {
                // Only Failed prevents installation; a nested result of EventuallyFalse is still
                // installed.
                if (factory.Create().Convert(stAbsolutePath, nLibraryHandle) == ProjectConversionResult.Failed)
                    return null;
                return APEnvironment.ManagedLibraryMgr.InstallLibrary(nLibraryHandle).DisplayName;
            }
            catch (Exception ex) when (!(ex is CancelledByUserException))
            {
                APEnvironment.MessageStorage.AddMessage(MessageCategory, new ImportMessage(Severity.Error, String.Format(Resources.Error_LibraryNotConverted, stAbsolutePath, ex.Message)));
                return null;
            }
            finally
            {
                s_nCallDepth--;
            }
        }

        private void TryToInsertLibrary(int nProjectHandle, Guid objectGuid, string stLibrary, bool bSystemLibrary)
        {
            APEnvironment.LibraryLoader.LoadLibrary(stLibrary, nProjectHandle, objectGuid, bSystemLibrary);
        }

        private const string DEFAULT_APPLICATION_NAME = "Application";

        /// <summary>
        /// Splits "Title, Version (Company)" at the first ',', the next '(' and the next ')':
        /// "Util, 3.2.1 (Vendor)" gives "Util", a 3.2.1 ExactVersion and "Vendor". Text without a
        /// ',' all lands in the title, leaves the version empty and so fails.
        /// </summary>
        private static bool ParseDisplayName(string stDisplayName, out string stTitle,
            out AbstractVersion version, out string stCompany)
        {
            Debug.Assert(stDisplayName != null);

            // Is display name well formed?
            int k = 0;
            LStringBuilder stbTitle = new LStringBuilder();
            LStringBuilder stbVersion = new LStringBuilder();
            LStringBuilder stbCompany = new LStringBuilder();
            // Copying title
            while (k < stDisplayName.Length)
            {
                if (stDisplayName[k] == ',')
                {
                    ++k; break;
                }
                stbTitle.Append(stDisplayName[k]);
                ++k;
            }
            // Copying version
            while (k < stDisplayName.Length)
            {
                if (stDisplayName[k] == '(')
                {
                    ++k; break;
                }
                stbVersion.Append(stDisplayName[k]);
                ++k;
            }
            // Copying company
            while (k < stDisplayName.Length)
            {
                if (stDisplayName[k] == ')')
                {
                    ++k; break;
                }
                stbCompany.Append(stDisplayName[k]);
                ++k;
            }

            // The catch covers the exceptions from AbstractVersion.Parse; on failure all outputs
            // are null. A parsed result still counts only when the title has non-blank text.
            try
            {
                stTitle = stbTitle.ToString();
                version = AbstractVersion.Parse(stbVersion.ToString());
                stCompany = stbCompany.ToString();
                return stTitle.Trim().Length > 0;
            }
            catch
            {
                stTitle = null;
                version = null;
                stCompany = null;
                return false;
            }
        }

        /// <summary>
        /// Keeps, for each title and company pair, the highest exact version among libraries with
        /// the given placeholder. For example, "Util, 3.2.1 (Vendor)" and "Util, 3.4.0 (Vendor)"
        /// both map to the key "Util, * (Vendor)", and only 3.4.0 is kept.
        /// </summary>
        private static string[] FindNewestCandidatesForPlaceholder(string placeholder)
        {
            Dictionary<string, Version> newestPerName = new Dictionary<string, Version>();
            foreach (IManagedLibrary managedLib in APEnvironment.ManagedLibraryMgr.GetAllLibraries(true))
            {
                // A library whose data throws is skipped, so it cannot stop the search.
                try
                {
                    IProjectInfoObject libPIO = managedLib.ProjectInfo;
                    Object libPlaceholder = (libPIO == null ? null : libPIO.GetValue("Placeholder"));
                    if (libPlaceholder != null && libPlaceholder is String && (String)libPlaceholder == placeholder)
                    {
                        string libTitle;
                        AbstractVersion libVersion;
                        string libCompany;
                        // Wildcard and "=" versions in a display name are not counted; only exact
                        // versions can be compared.
                        if (ParseDisplayName(managedLib.DisplayName, out libTitle, out libVersion, out libCompany)
                            && libVersion is ExactVersion)
                        {
                            string libDNwoV = string.Format("{0}, * ({1})", libTitle, libCompany);
                            Version newest;
                            newestPerName.TryGetValue(libDNwoV, out newest);
                            // TryGetValue leaves newest null for a new key; after that the larger
                            // System.Version replaces the stored one.
                            if (newest == null || newest < ((ExactVersion)libVersion).ToVersion())
                                newestPerName[libDNwoV] = ((ExactVersion)libVersion).ToVersion();
                        }
                    }
                }
                catch
                {
                }
            }

            List<string> builtDisplayNames = new List<string>();
            foreach (KeyValuePair<string, Version> entry in newestPerName)
            {
                // Writes the kept version over the "*": "Util, * (Vendor)" with 3.4.0 becomes
                // "Util, 3.4.0 (Vendor)".
                builtDisplayNames.Add(entry.Key.Replace("*", entry.Value.ToString()));
            }

            // Sorting gives ConvertLibraryReference a fixed choice when several titles or
            // companies share one placeholder.
            builtDisplayNames.Sort();
            return builtDisplayNames.ToArray();
        }

        /// <summary>
        /// Gets the GUID of a (the) ApplicationLibMan in the application object
        /// that has the specified guid.
        /// </summary>
        private static Guid GetApplicationLibMan(int nProjectHandle, Guid applicationObjectGuid)
        {
            // Returns the first sub-object whose type is a library manager, or Guid.Empty when the
            // application has none.
            IMetaObjectStub metaApplication =
                APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, applicationObjectGuid);
            Debug.Assert(metaApplication != null);
            Guid[] subGuids = metaApplication.SubObjectGuids;
            Debug.Assert(subGuids != null);
            foreach (Guid subGuid in subGuids)
            {
                IMetaObjectStub metaSub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, subGuid);
                Debug.Assert(metaSub != null);
                if (typeof(ILibManObject).IsAssignableFrom(metaSub.ObjectType))
                {
                    return subGuid;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// An unknown GUID or a missing stub gives false instead of an exception, which lets
        /// callers test GUIDs of removed objects.
        /// </summary>
        private bool IsObjectOfType<T>(int projectHandle, Guid g)
        {
            if(!APEnvironment.ObjectMgr.ExistsObject(projectHandle, g))
                return false;
            IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, g);
            return stub != null && typeof(T).IsAssignableFrom(stub.ObjectType);
        }

        /// <summary>
        /// Adds an application under the PLC logic when none of its sub-objects is one. It is named
        /// "Application" unless the device's target settings give a non-blank fixed application
        /// name.
        /// </summary>
        private void AddApplicationIfNecessary(IDeviceIdentification deviceId, IMetaObjectStub mosPlcLogic)
        {
            Debug.Assert(mosPlcLogic != null);
            Debug.Assert(typeof(IPlcLogicObject).IsAssignableFrom(mosPlcLogic.ObjectType));
            
            bool didNotFindAnyApp;
            if(mosPlcLogic.SubObjectGuids == null || mosPlcLogic.SubObjectGuids.Length < 1)
            {
                didNotFindAnyApp = true;
            }
            else
            {
                didNotFindAnyApp = !(mosPlcLogic.SubObjectGuids.Any(g => IsObjectOfType<IApplicationObject>(mosPlcLogic.ProjectHandle, g)));
            }
            if (didNotFindAnyApp)
            {
                IApplicationObject appObj = APEnvironment.CreateApplicationObject();
                Guid appGuid = Guid.NewGuid();
                string appName = DEFAULT_APPLICATION_NAME;
                // Set default app name from target settings
                if(deviceId != null)
                {
                    var settings = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceId);
                    string initName = LocalTargetSettings.FixedAppName.GetStringValue(settings);
                    if(!string.IsNullOrWhiteSpace(initName))
                        appName = initName;
                }
                APEnvironment.ObjectMgr.AddObject(
                    mosPlcLogic.ProjectHandle, mosPlcLogic.ObjectGuid, appGuid, appObj, appName, -1);
            }
        }

        private static bool IsCNCOrCamFolderName(string stFoldername)
        {
            // Exact, case-sensitive comparison against the folder names listed here.
            return Fun.Exists(new string[] {
                "CNC programs", "CAM tables", "Programmes CNC", "CAMs",
                "CNC Programme", "Kurvenscheiben", "CNC プログラム", "CAM テーブル",
                "Programas CNC", "CAM tables"}, st => string.Equals(st, stFoldername));
        }

        /// <summary>
        /// Compared with TargetDeviceDescription.TypeId in IsMotionDevice.
        /// </summary>
        private const int MOTION_DEVICE_TYPE = 0x1006;

        /// <summary>
        /// For a target that is not a motion device, each CAM or CNC object yields an error message
        /// and EventuallyFalse, but the objects stay in the project. A motion device always gives
        /// OK.
        /// </summary>
        private static ProjectConversionResult CheckCAMAndCNCObjects(int nProjectHandle, TargetDeviceDescription dev)
        {
            ProjectConversionResult res = ProjectConversionResult.OK;
            if(!IsMotionDevice(dev))
            {
                Guid[] guids = APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle);
                foreach(Guid guid in guids)
                {
                    IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
                    Debug.Assert(stub != null);
                    // An empty message means the object is neither kind, and no error is added for
                    // it.
                    string message = "";
                    if (IsCamObject(stub.ObjectType))
                    {
                        message = String.Format(Resources.Error_ImportCAMWrongDevice_1, stub.Name);
                    }
                    else if (IsCNCObject(stub.ObjectType))
                    {
                        message = String.Format(Resources.Error_ImportCNCWrongDevice_1, stub.Name);
                    }
                    if (message != "")
                    {
                        APEnvironment.MessageStorage.AddMessage(MessageCategory, new ImportMessage(Severity.Error, message));
                        res = ProjectConversionResult.EventuallyFalse;
                    }
                }
            }
            return res;
        }

        private static bool IsCNCObject(Type t)
        {
            TypeGuidAttribute tga = GetTypeGuid(t);
            return GuidEq(tga, GUID_CNC_OBJ) || GuidEq(tga, GUID_CNC_SET);
        }

        private static bool IsCamObject(Type t)
        {
            return GuidEq(GetTypeGuid(t), GUID_CAM_OBJ);
        }

        /// <summary>
        /// Reads only attributes declared on the type itself (inherit false); untagged types give
        /// null, which GuidEq treats as no match.
        /// </summary>
        private static TypeGuidAttribute GetTypeGuid(Type t)
        {
            object[] attrs = t.GetCustomAttributes(typeof(TypeGuidAttribute), false);
            if (attrs == null || attrs.Length == 0)
            {
                return null;
            }
            else
            {
                return (TypeGuidAttribute)attrs[0];
            }
        }

        private static bool GuidEq(TypeGuidAttribute attr, Guid gd)
        {
            return attr != null && attr.Guid == gd;
        }

        private static bool IsMotionDevice(TargetDeviceDescription dev)
        {
            return (dev.TypeId == MOTION_DEVICE_TYPE);
        }
        
        private static ChunkedMemoryStream ConvertToUnicodeXml(string stXml)
        {
            if (stXml != null)
            {
                var xmlDoc = new XmlDocument();
                // A null resolver keeps LoadXml from fetching any external DTD or entity.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(stXml);
                ChunkedMemoryStream res = new ChunkedMemoryStream();
                // Re-serializes the document as UTF-16 bytes into the stream.
                var xmlTextWriter = new XmlTextWriter(res, Encoding.Unicode);
                xmlDoc.Save(xmlTextWriter);
                xmlTextWriter.Flush();
                // Rewinds so that GetBytes reads from the start.
                res.Seek(0, SeekOrigin.Begin);
                return res;
            }
            return null;
        }

        private static byte[] GetBytes(ChunkedMemoryStream stream)
        {
            if(stream == null)
                return null;
            int nRead = 0;
            int nAll = 0;
            byte[] res = new byte[stream.Length];
            // Read may return fewer bytes than asked for, so the loop continues until the buffer
            // is full or Read returns 0.
            while((nRead = stream.Read(res, nAll, res.Length - nAll)) > 0)
                nAll += nRead;
            return res;
        }

        internal static IMessageCategory MessageCategory
        {
            get
            {
                // Created on first use and then reused for every message this converter adds.
                if (s_messageCategory == null)
                {
                    s_messageCategory = new ImportMessageCategory();
                }
                Debug.Assert(s_messageCategory != null);
                return s_messageCategory;
            }
        }

        /// <summary>
        /// Folders are recreated in the devices view under new GUIDs and filled recursively before
        /// the source folder is removed, since the recursion reads that folder's children. Objects
        /// of the listed kinds are copied through a stream, pasted and then removed; nodes of any
        /// other type stay in the source view.
        /// </summary>
        private void MoveNamedObjects(
            IStructuredView svsrc, IStructuredView svdst, ISVNode[] srcnodes, ISVNode dst)
        {
            foreach (var node in srcnodes)
            {
                if(node.IsFolder)
                {
                    IFolderObject folder = APEnvironment.CreateFolderObject();
                    // Marks the new folder as belonging to the devices view, where it is added.
                    folder.StructuredViewGuid = GUID_SVDEVICES;
                    Guid guid = Guid.NewGuid();
                    dst.AddObject(guid, folder, node.Name, -1);
                    MoveNamedObjects(svsrc, svdst, node.Children, svdst.GetNode(guid));
                    ISVNode[] src = {node};
                    svsrc.Remove(src);
                }
                else if (typeof(IGVLObject).IsAssignableFrom(node.ObjectType)
                    || typeof(IPOUObject).IsAssignableFrom(node.ObjectType)
                    || typeof(IDUTObject).IsAssignableFrom(node.ObjectType)
                    || typeof(IVisualObject).IsAssignableFrom(node.ObjectType)
                    || IsCamObject(node.ObjectType)
                    || IsCNCObject(node.ObjectType))
                {
                    ISVNode[] src = {node};
                    MemoryStream stream = new MemoryStream();
                    svsrc.CopyToStream(src, stream, true);
                    // CopyToStream leaves the position at the end, so the stream is rewound before
                    // the paste reads it.
                    stream.Seek(0, SeekOrigin.Begin);
                    svdst.PasteFromStream(dst, stream, null, null);
                    stream.Close();
                    svsrc.Remove(src);
                }
            }
        }

        /// <summary>
        /// Header check on the bytes read by Convert. Any exception, such as EndOfStreamException
        /// on a buffer that is too short, counts as not protected.
        /// </summary>
        private bool GuessPasswordProtected(byte[] buffer, int length)
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, 0, length)))
                {
                    // The first 7 bytes are skipped; the character in the eighth byte selects the
                    // case.
                    reader.ReadBytes(7);
                    char ch1 = (char)reader.ReadByte();
                    switch (ch1)
                    {
                        case '!': case '#': // compressed/encrypted
                            return true;

                        case '&': // encrypted
                            return true;

                        // For this marker a following byte of 1 leads to reading a length, one
                        // byte and a format version. The number of fields skipped next depends on
                        // that version: 40 skips five Int16 and one Int32, while 100 skips six
                        // Int16 and one Int32. The byte read after them decides the result.
                        case '+':
                            if (reader.ReadByte() == 1)
                            {
                                // Read only to move past it; the value is not used.
                                int nLength = reader.ReadInt32();
                                reader.ReadByte();
                                int nVersion = reader.ReadInt32();

                                if (reader.ReadByte() == 13)
                                {
                                    reader.ReadInt16();
                                    reader.ReadInt16();
                                    if (nVersion >= 2)
                                        reader.ReadInt16();
                                    if (nVersion >= 8 && nVersion < 95)
                                        reader.ReadInt16();
                                    if (nVersion >= 33)
                                        reader.ReadInt16();
                                    if (nVersion >= 37)
                                        reader.ReadInt32();
                                    if (nVersion >= 57)
                                    {
                                        reader.ReadInt16();
                                        reader.ReadInt16();
                                    }
                                }
                                return (reader.ReadByte() == 31);
                            }
                            return false;

                        default:
                            return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
