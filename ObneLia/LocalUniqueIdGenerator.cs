/*
 * Exposes DefaultUniqueIdGenerator through IUniqueIdGenerator by explicit interface
 * implementation; each interface member forwards unchanged to the base method of the same name.
 */
using _3S.ElreVia.Utilities;
using _3S.ElreVia.Core.Objects;

namespace _3S.ElreVia.ObneLia
{
    class LocalUniqueIdGenerator : DefaultUniqueIdGenerator, IUniqueIdGenerator
    {
        #region IUniqueIdGenerator Members

        /// <summary>
        /// Explicit members are reachable only through an IUniqueIdGenerator reference.
        /// </summary>
        void IUniqueIdGenerator.Reset()
        {
            base.Reset();
        }

        long IUniqueIdGenerator.GetNext(bool bMarkAsUsed)
        {
            return base.GetNext(bMarkAsUsed);
        }

        void IUniqueIdGenerator.Use(long nId)
        {
            base.Use(nId);
        }

        bool IUniqueIdGenerator.IsUsed(long nId)
        {
            return base.IsUsed(nId);
        }

        void IUniqueIdGenerator.RestoreFromString(string st)
        {
            base.RestoreFromString(st);
        }

        string IUniqueIdGenerator.StoreToString()
        {
            return base.StoreToString();
        }

        #endregion

    }
}
