/*
 * Holds one query condition: a column name, a value, and a comparison operator, SQL type and
 * length that fall back to EqualTo, Variant and zero. The constructors chain from the longest down
 * to the two-argument one, so the field and value are always set first and each longer overload
 * adds one setting on top. Controllers such as EstimateController build arrays of these and pass
 * them to their base class's query methods.
 */
using System;
using System.Data;

namespace BrineTia.BuyOut.Core.Controllers
{
    /// <summary>
    /// One condition for a query: a column name, the value to compare, and optionally the SQL type,
    /// length and comparison operator.
    /// </summary>
    public class Filter
    {
        private string mField;
        private object mValue;
        /// <summary>
        /// Every constructor except the five-argument one leaves the operator at EqualTo, so plain
        /// filters match on equality.
        /// </summary>
        private FilterOperatorEnum mOperator = FilterOperatorEnum.EqualTo;
        /// <summary>
        /// Variant and a length of zero are the defaults when only a field and value are given.
        /// </summary>
        private SqlDbType mDataType = SqlDbType.Variant;
        private int mLength = 0;

        public enum FilterOperatorEnum
        {
            EqualTo,
            NotEqualTo,
            GreaterThan,
            LessThan,
            GreaterOrEqual,
            LessOrEqual
        }

        // ========================================================================================
        public Filter(string field, object value, SqlDbType dataType) : this(field, value)
        {
            // The field and value have already gone through the two-argument constructor,
            // including its null-to-DBNull step, before the type is set here.
            this.DataType = dataType;
        }
        // ----------------------------------------------------------------------------------------
        public Filter(string field, object value, SqlDbType dataType, int length) : this(field, value, dataType)
        {
            this.Length = length;
        }
        // ----------------------------------------------------------------------------------------
        public Filter(string field, object value, SqlDbType dataType, int length, FilterOperatorEnum filterOp) : this(field, value, dataType, length)
        {
            // For example, new Filter("Amount", 100, SqlDbType.Money, 0,
            // FilterOperatorEnum.GreaterThan) runs the two-, three- and four-argument constructors
            // in turn and then sets GreaterThan.
            this.Operator = filterOp;
        }
        // ----------------------------------------------------------------------------------------
        public Filter(string field, object value)
        {
            Field = field;

            // A null value becomes DBNull.Value so it can be sent to ADO.NET as a parameter value.
            if (value == null)
                Value = DBNull.Value;
            else
                Value = value;
        }
        // ----------------------------------------------------------------------------------------
        public static Filter Create(string field, object value)
        {
            // Gives the same result as the two-argument constructor, including turning a null
            // value into DBNull.Value.
            return new Filter(field, value);
        }
        // ----------------------------------------------------------------------------------------
        public string Field
        {
            get
            {
                return mField;
            }

            set
            {
                // The name is stored as given, with no check for null or empty.
                mField = value;
            }
        }
        // ----------------------------------------------------------------------------------------
        public object Value
        {
            get
            {
                return mValue;
            }

            set
            {
                // Unlike the constructor, this setter stores null as given and does not turn it
                // into DBNull.Value.
                mValue = value;
            }
        }
        // ----------------------------------------------------------------------------------------
        public FilterOperatorEnum Operator
        {
            get
            {
                return mOperator;
            }
            set
            {
                mOperator = value;
            }
        }
        // ----------------------------------------------------------------------------------------
        public SqlDbType DataType
        {
            get
            {
                return mDataType;
            }
            set
            {
                mDataType = value;
            }
        }
        // ----------------------------------------------------------------------------------------
        public int Length
        {
            get
            {
                return mLength;
            }
            set
            {
                // The length is stored as given, and zero stays the value unless the four- or
                // five-argument constructor or this setter changes it.
                mLength = value;
            }
        }

    }
}
