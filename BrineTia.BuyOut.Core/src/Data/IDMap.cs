/*
 * Maps source model IDs to destination model IDs, grouped by type name; Add fills the map and the
 * lookups read it back.
 */
using System.Collections.Generic;
using BrineTia.BuyOut.Core.Models;

namespace BrineTia.BuyOut.Core.Data
{
    public class IDMap
    {
        private Dictionary<string, Dictionary<long, long>> mMap = new Dictionary<string, Dictionary<long, long>>();

        public void Add(ModelBase source, ModelBase destination)
        {
            string lKey = source.GetType().Name;
            if (!mMap.ContainsKey(lKey)) mMap.Add(lKey, new Dictionary<long, long>());

            // Adding the same source ID twice for one type throws.
            mMap[lKey].Add(source.ID, destination.ID);
        }

        public long NewIdFor<T>(long id)
        {
            // Throws if the type or the ID was never added.
            return mMap[typeof(T).Name][id];
        }

        public long? NewNullableIdFor<T>(long? id)
        {
            if (!id.HasValue) return null;

            return mMap[typeof(T).Name][id.Value];
        }
    }
}
