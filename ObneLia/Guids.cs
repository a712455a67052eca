using System;
namespace _3S.ElreVia.ObneLia
{
    /// <summary>
    /// Guid for (some?) obejct factories
    /// </summary>
    internal abstract class Guids
    {
        /// <summary>
        /// Fixed identifier; changing it breaks lookup of this factory by anything that already
        /// stores or matches this Guid.
        /// </summary>
        public static readonly Guid UnitConversionObjectFactory = new Guid("{3017336F-46C2-4D41-B1B6-6D15D5EC4C1E}");

        /// <summary>
        /// Must stay distinct from the unit conversion Guid, or the two factories could not be told
        /// apart.
        /// </summary>
        public static readonly Guid OffsetAndFactorFactory = new Guid("{5E5CCBE6-FCC9-45B8-A3B8-292606D1AB3D}");

        /// <summary>
        /// protected ctor to hide default ctor
        /// </summary>
        protected Guids(){}
    }
}
