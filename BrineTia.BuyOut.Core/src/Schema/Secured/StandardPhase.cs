/*
 * Describes the StandardPhase table, a tree of phases. ParentPhaseId refers back to
 * StandardPhaseId in the same table. The vendor item view walks this chain to list the ancestors
 * of an item's phase.
 */
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public class StandardPhase
    {
        public const string StandardPhaseId  = "StandardPhaseId";
        public const string PhaseCode        = "PhaseCode";
        public const string ParentPhaseId    = "ParentPhaseId";
        public const string Description      = "Description";
        public const string Notes            = "Notes";
        
        public static Table Definition()
        {
            var table = new Table("Secured", "StandardPhase");

            table.Columns.Add(StandardPhaseId,      SqlDbType.BigInt, 0    , false, true);
            table.Columns.Add(PhaseCode, SqlDbType.NVarChar, 20, true, false);
            table.Columns.Add(ParentPhaseId, SqlDbType.BigInt, 0, true, false);
            table.Columns.Add(Description, SqlDbType.NVarChar, 100, true, false);
            table.Columns.Add(Notes, SqlDbType.NText, 0, true, false);
            
            CommonColumns.Add(table);

            table.PrimaryKey.Add(table.Columns[StandardPhaseId]);

            table.Indexes.Add("IDX_StandardPhase_Code", PhaseCode);

            // The foreign key references this same table, which makes each phase's parent another
            // StandardPhase row. A NULL ParentPhaseId marks a top-level phase.
            table.ForeignKeys.Add("FK_StandardPhase_ParentPhase", "Secured", "StandardPhase"
                , new ForeignKeyColumn(ParentPhaseId, StandardPhaseId));
            
            return table;
        }
    }
}
