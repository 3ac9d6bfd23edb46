/*
 * Describes the Secured.DatabaseSettings table, which holds a plug-in type id, a database
 * identifier and a settings text for Estimating, plus the same three for Operations. Definition
 * adds these six columns and the shared common columns, then returns the new Table.
 */
using System.Data;
using BrineTia.Common.SQLServer.SchemaManagement;

namespace BrineTia.BuyOut.Core.Schema.Secured
{
    public static class DatabaseSettings
    {       
        public const string EstimatingPlugInTypeID = "EstimatingPlugInTypeID";
        public const string EstimatingDatabaseIdentifier = "EstimatingDatabaseIdentifier";
        public const string EstimatingSettings = "EstimatingSettings";
        public const string OperationsPlugInTypeID = "OperationsPlugInTypeID";
        public const string OperationsDatabaseIdentifier = "OperationsDatabaseIdentifier";
        public const string OperationsSettings = "OperationsSettings";

        public static Table Definition()
        {            
            // No primary key, index or foreign key is declared, so the returned Table carries only
            // columns.
            Table table = new Table("Secured", "DatabaseSettings");
            // The plug-in type and database identifier columns use VarChar, while the two settings
            // columns use NText.
            table.Columns.Add(EstimatingPlugInTypeID, SqlDbType.VarChar, 36);
            table.Columns.Add(EstimatingDatabaseIdentifier, SqlDbType.VarChar, 1000);
            table.Columns.Add(EstimatingSettings, SqlDbType.NText);
            table.Columns.Add(OperationsPlugInTypeID, SqlDbType.VarChar, 36);
            table.Columns.Add(OperationsDatabaseIdentifier, SqlDbType.VarChar, 1000);
            table.Columns.Add(OperationsSettings, SqlDbType.NText);

            CommonColumns.Add(table);          

            return table;
        }
    }
}
