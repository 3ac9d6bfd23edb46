using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    /// <summary>
    /// The audit and concurrency columns every table carries. ControllerBase stamps them on each
    /// write, and RowVersion (a GUID in text form) guards updates against concurrent edits.
    /// </summary>
    public static class CommonColumns
    {
        public const string CreatedBy = "CreatedBy";
        public const string CreatedDateTime = "CreatedDateTime";
        public const string LastModifiedBy = "LastModifiedBy";
        public const string LastModifiedDateTime = "LastModifiedDateTime";
        public const string RowVersion = "RowVersion";

        public static void Add(Table table)
        {
            table.Columns.Add(CreatedBy, SqlDbType.NVarChar, 128);
            table.Columns.Add(CreatedDateTime, SqlDbType.DateTime);
            table.Columns.Add(LastModifiedBy, SqlDbType.NVarChar, 128);
            table.Columns.Add(LastModifiedDateTime, SqlDbType.DateTime);
            table.Columns.Add(RowVersion, SqlDbType.VarChar, 36);
        }
    }

    /// <summary>
    /// Schema names used by the table definitions.
    /// </summary>
    public static class SqlMaintain
    {
        public const string SchemaName_Secured = Schemas.Secured;
    }
}
