/*
 * Fills a columnar report with the rows of one buyout package. Callers set BuyoutPackageId. The
 * heading loads that package on demand and caches it for its description. PrepareToPrint runs the
 * subclass's QueryText with the id as a parameter, gives the rows to the base report as its
 * DataSource, and then lets the base class continue.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace BrineTia.BuyOut.Core.Reporting
{
    public class BuyoutPackageReport : SimpleColumnarReport
    {
        private BrineTia.BuyOut.Core.Data.Database mDb;
        /// <summary>
        /// Holds the last package that was read, so that building the heading does not query again
        /// until BuyoutPackageId changes.
        /// </summary>
        protected BrineTia.BuyOut.Core.Models.BuyOutPackage mPackage = null;
        
        public BuyoutPackageReport(BrineTia.BuyOut.Core.Data.Database db, string title, string heading = "") : base(title)
        {
            mDb = db;
        }

        public long BuyoutPackageId { get; set; }

        public override string DocumentHeading
        {
            get
            {
                // When no package is cached, the current id counts as 0. So an id of 0 with
                // nothing cached skips the read and gives the placeholder heading, and a read that
                // returns null gives the same placeholder.
                if (this.zzCurrentPackageId() != this.BuyoutPackageId)
                {
                    mPackage = mDb.BuyOutPackages.SafeRead(this.BuyoutPackageId);
                }

                if (mPackage == null)
                    return "No Buyout Package Selected";
                else
                {
                    return "Buyout Package: " + mPackage.Description;
                }
            }
        }

        private long zzCurrentPackageId()
        {
            if (mPackage == null)
                return 0;
            return mPackage.BuyOutPackageId;
        }

        protected override void PrepareToPrint()
        {
            string sql = "";

            try
            {
                sql = QueryText;

                SqlCommand command = new SqlCommand(sql, mDb.Connection);
                // QueryText is expected to reference @BuyoutPackageId, and the id is bound here
                // rather than built into the SQL text.
                command.Parameters.AddWithValue("@BuyoutPackageId", BuyoutPackageId);

                DataTable result = new DataTable();
                // The reader is drained into the table and closed before the base class prints, so
                // printing works from the in-memory rows alone.
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    result.Load(reader);
                }

                this.DataSource = result;

                base.PrepareToPrint();
            }
            catch (Exception ex)
            {
                // Records the SQL text with the failure, then throws the exception object that the
                // logging call returns.
                throw BrineTia.Common.Diagnostics.Logging.LogException(ex, "sql", sql);
            }
        }
    }
}
