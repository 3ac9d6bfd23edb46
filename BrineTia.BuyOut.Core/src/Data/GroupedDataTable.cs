/*
 * Wraps a source DataTable whose columns are tagged detail, distinct or summary; each row can be
 * fingerprinted by hashing the values of its distinct columns into an added _HASH column, so rows
 * with equal distinct values get equal fingerprints.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using BrineTia.Common;

namespace BrineTia.BuyOut.Core.Data
{
    public class GroupedDataTable : System.Data.DataTable
    {
        private System.Data.DataTable mDetail;
        private System.Data.DataTable mSummary;

        /// <summary>
        /// Adds _HASH to the caller's table itself, so the source must not already have a column of
        /// that name.
        /// </summary>
        public GroupedDataTable(System.Data.DataTable sourceTable)
        {
            mDetail = sourceTable;
            mDetail.Columns.Add("_HASH");
        }

        public enum ColumnTypeEnum
        {
            Detail,
            Distinct,
            Summary,
        }

        /// <summary>
        /// The column must exist in the source table; a repeat call replaces the earlier type.
        /// </summary>
        public void SetColumnType(string columnName, ColumnTypeEnum colType)
        {
            System.Data.DataColumn col = mDetail.Columns[columnName];

            if (!col.ExtendedProperties.ContainsKey("ColumnType")) col.ExtendedProperties.Add("ColumnType", colType);
            else col.ExtendedProperties["ColumnType"] = colType;
        }

        private bool zzIsColDistinct(System.Data.DataColumn col)
        {
            if (!col.ExtendedProperties.ContainsKey("ColumnType")) return false;
            return ((ColumnTypeEnum)(col.ExtendedProperties["ColumnType"]) == ColumnTypeEnum.Distinct);
        }

        /// <summary>
        /// Joins the distinct columns' text with tabs in column order, e.g. values "A" and "" give
        /// "A\t", then stores the SHA-512 of its ASCII bytes as 128 lowercase hex characters.
        /// </summary>
        private void zzAssignHash(System.Data.DataRow row)
        {
            List<string> distinctList = new List<string>();

            foreach (System.Data.DataColumn column in mDetail.Columns)
            {
                if (zzIsColDistinct(column))
                {
                    distinctList.Add(SafeCast.ToString(row[column.ColumnName]));
                }
            }

            string concat = String.Join("\t", distinctList);

            SHA512 sha512 = new SHA512CryptoServiceProvider();
            byte[] data = sha512.ComputeHash(Encoding.ASCII.GetBytes(concat));

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(data[i].ToString("x2"));
            }

            row.BeginEdit();
            row["_HASH"] = sb.ToString();
            row.EndEdit();
        }
    }
}
