using System;

using SelveVia.ScavAPI.Collections;

namespace SelveVia.ScavAPI.MMF
{
    /// <summary>
    /// Type collection 
    /// </summary>
    public class TypesCollection : SonicCollectionBase
    {
        public TypesCollection()
        {
        }

        /// <summary>
        /// Read-only object index
        /// </summary>
        public Type this[int iIndex]
        {
            get
            {
                // Out-of-range indexes give null rather than throwing.
                if(iIndex<0 || iIndex>=Count)
                    return null;

                return (Type)m_alObjects[iIndex];
            }
        }

        /// <summary>
        /// Add type
        /// </summary>
        /// <param name="type">type to add</param>
        /// <returns>Zero-based index of type within collection if successful, -1 if not</returns>
        public int Add(Type type)
        {
            // Adds only Type objects through this typed entry point.
            return base.Add(type);
        }

        /// <summary>
        /// Remove type
        /// </summary>
        /// <param name="iIndex">Zero-based index of type to be removed</param>
        /// <returns>Zero-based index of last element within collection</returns>
        public new int Remove(int iIndex)
        {
            // An out-of-range index leaves the collection as it is and returns Count, not the last
            // element's index that the summary describes.
            if(iIndex<0 || iIndex>=Count)
                return Count;

            return base.Remove(iIndex);
        }
    }
}
