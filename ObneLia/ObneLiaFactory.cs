/*
 * Provides the two converter factories the platform uses to import legacy files, one for projects
 * and one for libraries. Both create the same converter class and differ only in the ProjectType
 * passed to it and in the resource strings for name and file filter. The converter builds a target
 * device only for ProjectType.Project.
 */
using System.Text;

using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Attributes;
using Resources = _3S.ElreVia.ObneLia.Strings;

namespace _3S.ElreVia.ObneLia
{
    [TypeGuid("{E3BC006A-5E3E-4f8f-AEE7-27FD1E0F2A3F}")]
    public class ObneLiaFactory : IProjectConverterFactory
    {
        public IProjectConverter Create()
        {
            // The converter keeps this ProjectType and uses it to decide whether to build a
            // device.
            return new ElreViaProjectLibraryConverter(this.ProjectType);
        }

        public string Name
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ProjectFactoryName");
            }
        }

        public string FileFilter
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ProjectFileFilter");
            }
        }

        public ProjectType ProjectType
        {
            get { return ProjectType.Project; }
        }
    }

    /// <summary>
    /// This GUID matches GUID_ELREVIALIBRARYCONVERTERFACTORY in the converter, so changing either
    /// one breaks that link.
    /// </summary>
    [TypeGuid("{941937BF-9A12-4174-814E-63D1523C94CC}")]
    public class ElreViaLibraryConverterFactory : IProjectConverterFactory
    {
        public IProjectConverter Create()
        {
            // The converter also creates this factory by its TypeGuid to convert libraries
            // referenced by an import.
            return new ElreViaProjectLibraryConverter(this.ProjectType);
        }

        public string Name
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "LibraryFactoryName");
            }
        }

        public string FileFilter
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "LibraryFileFilter");
            }
        }

        /// <summary>
        /// ConvertAndInstallLibrary also uses this value as the type of the new project that
        /// receives a referenced library.
        /// </summary>
        public ProjectType ProjectType
        {
            get { return ProjectType.Library; }
        }
    }
}
