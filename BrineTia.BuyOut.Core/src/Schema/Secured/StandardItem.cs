/*
 * Describes the StandardItem table: items in a standard catalog, each belonging to a standard
 * phase. Other code uses its column-name constants. VendorItem rows point here through
 * StandardItemId, and the vendor item view reads the description and unit of measure as fallbacks.
 */
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public class StandardItem
    {
        public const string StandardItemId   = "StandardItemId";
        public const string StandardPhaseId  = "StandardPhaseId";
        public const string ItemType         = "ItemType";
        public const string ItemNumber       = "ItemNumber";
        public const string Description      = "Description";
        public const string UnitOfMeasure    = "UnitOfMeasure";
        public const string Notes            = "Notes";

        public static Table Definition()
        {
            var table = new Table("Secured", "StandardItem");

            table.Columns.Add(StandardItemId,      SqlDbType.BigInt, 0    , false, true);
            table.Columns.Add(StandardPhaseId,     SqlDbType.BigInt, 0    , true, false);
            table.Columns.Add(ItemType, SqlDbType.Int, 0, true, false);
            table.Columns.Add(ItemNumber, SqlDbType.NVarChar, 20, true, false);
            table.Columns.Add(Description, SqlDbType.NVarChar, 100, true, false);
            table.Columns.Add(UnitOfMeasure, SqlDbType.NVarChar, 10, true, false);
            // Notes uses NText with size 0, while sized text columns pass their maximum length.
            table.Columns.Add(Notes, SqlDbType.NText, 0, true, false);
            
            CommonColumns.Add(table);

            table.PrimaryKey.Add(table.Columns[StandardItemId]);

            // The index pairs the phase with the item number, so items sort by number within their
            // phase.
            table.Indexes.Add("IDX_StandardItem_PhaseItem", StandardPhaseId, ItemNumber);

            table.ForeignKeys.Add("FK_StandardItem_StandardPhase", "Secured", "StandardPhase"
                , new ForeignKeyColumn(StandardPhaseId, StandardPhaseId));

            return table;
        }
    }
}
