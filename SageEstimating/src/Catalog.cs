/*
 * Models a tree of catalogs: each node has an ID, name and expansion flag, plus child catalogs and
 * estimates.
 */
using System.Collections.Generic;

namespace BrineTia.BuyOut.PlugIns
{
    public class Catalog{
        public string ID { get; set; }
        public string Name { get; set; }
        public bool IsExpanded { get; set; }
        /// <summary>
        /// Getter-only lists start empty, so callers fill them in place.
        /// </summary>
        public List<Catalog> SubBranches { get; } = new List<Catalog>();
        public List<CatalogEstimate> Estimates { get; } = new List<CatalogEstimate>();

        public Catalog(string id, string name, bool isExpanded){
            ID = id;
            Name = name;
            IsExpanded = isExpanded;
        }
    }
}
