/*
 * Holds one estimate entry, a numeric ID and a name, listed under a Catalog.
 */
namespace BrineTia.BuyOut.PlugIns
{
    public class CatalogEstimate
    {
        public int ID { get; set; }
        public string Name { get; set; }

        public CatalogEstimate(int id, string name){
            ID = id;
            Name = name;
        }
    }
}
