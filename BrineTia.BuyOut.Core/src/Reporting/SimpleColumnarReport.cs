/*
 * Prints the rows of a DataTable as a grid of boxed cells, laid out by the Columns list. On the
 * first page the column widths are scaled to fill the printable width. Each page then shows an
 * optional document heading (first page only), a gray caption row, and as many data rows as fit.
 * mCurrentRow is reset in PrepareToPrint and advanced in PrintPageContent; HasMorePages reads it
 * to decide whether another page follows. DataSource must be set before printing, otherwise the
 * row access throws and the base OnPrintPage logs the exception and cancels printing.
 */
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.BuyOut.Core.Data;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Data;


namespace BrineTia.BuyOut.Core.Reporting
{
    public class SimpleColumnarReport : ReportBase
    {
        // Class for Simple Columnar Report
        public class Column
        {
            /// <summary>
            /// The width is in page units and may be rescaled when printing starts. The format
            /// string is only applied to numeric and byte values.
            /// </summary>
            public Column(string caption, string dataPropertyName, int width = 100, string formatString = "", ContentAlignment textAlign = ContentAlignment.TopLeft)
            {
                this.Caption = caption;
                this.DataPropertyName = dataPropertyName;
                this.ColumnWidth = width;
                this.FormatString = formatString;
                this.TextAlign = textAlign;
            }

            public string Caption { get; set; }
            public string DataPropertyName { get; set; }
            /// <summary>
            /// Holds the formatted text of the row being printed: it is set while the row is
            /// measured and read again when its cells are drawn.
            /// </summary>
            public string CurrentValue { get; set; }
            public int ColumnWidth { get; set; } = 100;
            public string FormatString { get; set; } = "";
            public ContentAlignment TextAlign { get; set; } = ContentAlignment.TopLeft;
        }


        public SimpleColumnarReport(string documentTitle) : base(documentTitle)
        {
        }

        /// <summary>
        /// The columns are printed left to right in list order. Each DataPropertyName must name a
        /// column in DataSource.
        /// </summary>
        public List<Column> Columns { get; set; } = new List<Column>();
        public virtual string DocumentHeading { get { return ""; } }
        public DataTable DataSource { get; set; }
        /// <summary>
        /// The index of the next DataSource row to print. It carries over from one page to the
        /// next.
        /// </summary>
        private int mCurrentRow = 0;

        /// <summary>
        /// Runs from OnBeginPrint, so each preview or print run starts again from the first row.
        /// </summary>
        protected override void PrepareToPrint()
        {
            mCurrentRow = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            // Adjust column widths so that they take full width of page
            if (this.PageNumber == 0)
            {
                // Determine column width total
                int columWidthTotal = 0;
                // This runs only while PageNumber is still 0, which is before the base handler
                // numbers the first page.
                foreach (Column col in this.Columns)
                    columWidthTotal += col.ColumnWidth;

                // Adjust widths
                if (columWidthTotal != (e.PageBounds.Width - this.MarginLeft - this.MarginRight))
                {
                    // Float division gives the scale factor. For example, widths 100, 200 and 100
                    // (total 400) with 650 printable give 1.625, which turns them into about
                    // 162.5, 325 and 162.5 before SafeCast.ToInt32 makes them integers.
                    float adjustment = (e.PageBounds.Width - this.MarginLeft - this.MarginRight) / columWidthTotal;
                    // The scaled widths are written back to the Column objects, so they are kept
                    // for later print runs.
                    foreach (Column col in this.Columns)
                        col.ColumnWidth = SafeCast.ToInt32((col.ColumnWidth * adjustment), 0);
                }
            }

            // Handle base class method
            base.OnPrintPage(e);
        }

        /// <summary>
        /// There is no setter, so the value stays null unless a derived class overrides it.
        /// </summary>
        public virtual string QueryText
        {
            get;
        }

        protected override RectangleF PrintDocumentHeader(PointF startingPoint, PrintPageEventArgs e)
        {
            // Document heading (title)
            var textArea = this.PrintText(this.DocumentHeading, this.Heading1Font, e.Graphics, startingPoint.X, startingPoint.Y + 12, XCoordinateEnum.Left, YCoordinateEnum.Top);
            // The heading is drawn 12 below the start point, and the returned height adds 24,
            // leaving 12 above and 12 below the heading.
            return new RectangleF(startingPoint, new SizeF(textArea.Width, textArea.Height + 24));
        }

        protected override RectangleF PrintContentHeader(PointF startingPoint, PrintPageEventArgs e)
        {
            var headingArea = new RectangleF(startingPoint, new SizeF(0, 0));

            // Re-usable point
            var pt = new PointF(startingPoint.X, startingPoint.Y);

            // Determine tallest header, at least as tall as one row height
            float maxHeaderHeight = 0;
            foreach (Column col in this.Columns)
            {
                // Each caption is measured wrapped to its column width minus the left and right
                // padding, and the tallest caption sets the row height.
                float height = GetTextHeight(col.Caption, e, col.ColumnWidth - Convert.ToInt32(TextBoxPaddingLeft) - Convert.ToInt32(TextBoxPaddingRight));
                if (height > maxHeaderHeight)
                    maxHeaderHeight = height;
            }
            maxHeaderHeight += TextBoxPaddingTop;
            maxHeaderHeight += TextBoxPaddingBottom;

            // Print headings
            foreach (Column col in this.Columns)
            {
                // The extra 12 on top of the padding gives the bottom-centered bold captions more
                // room in their gray boxes. The caption row is printed on every page.
                headingArea = this.PrintTextWithBox(pt, col.Caption, col.ColumnWidth, maxHeaderHeight + 12f, e, true, true, ContentAlignment.BottomCenter, true);
                pt = new PointF(headingArea.Right, headingArea.Top);
            }

            // return content header area
            return new RectangleF(startingPoint.X, startingPoint.Y, headingArea.Right - startingPoint.X, headingArea.Bottom - startingPoint.Y);
        }

        /// <summary>
        /// A row that would cross the bottom margin ends the page, unless it is the first row on a
        /// page after page 1. For example, an overly tall first row is skipped on page 1, because
        /// PageNumber is 1 there, and is then printed on page 2 even though it overflows; this way
        /// a row that never fits cannot keep producing new pages.
        /// </summary>
        protected override RectangleF PrintPageContent(PointF startingPoint, PrintPageEventArgs e)
        {
            var pt = startingPoint;
            var contentArea = new RectangleF(pt, new SizeF(0, 0));

            // Print rows
            while (this.mCurrentRow < this.DataSource.Rows.Count)
            {
                // Get row from data source
                var row = this.DataSource.Rows[this.mCurrentRow];

                // Determine if row should be printed in bold
                bool isBold = zzBoldRow(row);

                // Determine tallest cell, at least as tall as one row height
                float maxRowHeight = 0;
                foreach (Column col in this.Columns)
                {
                    // Every cell of the row is formatted and measured before any is drawn, so all
                    // cells in the row share the height of the tallest one.
                    col.CurrentValue = zzGetFormattedColumnValue(col, row[col.DataPropertyName]);
                    float height = GetTextHeight(col.CurrentValue, e,
                    col.ColumnWidth - Convert.ToInt32(TextBoxPaddingLeft) - Convert.ToInt32(TextBoxPaddingRight), isBold ? ContentBoldFont : ContentFont);
                    if (height > maxRowHeight)
                        maxRowHeight = height;
                }
                maxRowHeight += TextBoxPaddingTop;
                maxRowHeight += TextBoxPaddingBottom;

                // set up top left corner of new row
                pt = new PointF(startingPoint.X, contentArea.Bottom);

                // Ensure space for row, otherwise exit method so that caller knows to start a new page.
                if ((pt.Y + maxRowHeight) > (e.PageBounds.Height - this.MarginBottom) && (contentArea.Bottom > startingPoint.Y || this.PageNumber == 1))
                    return new RectangleF(startingPoint, new SizeF(contentArea.Right - startingPoint.X, contentArea.Bottom - startingPoint.Y));

                // Print columns for the row
                foreach (Column col in this.Columns)
                {
                    // Each cell starts at the right edge of the previous cell, and the last cell's
                    // rectangle becomes contentArea, whose bottom is where the next row starts.
                    contentArea = PrintTextWithBox(pt, col.CurrentValue, col.ColumnWidth, maxRowHeight, e, false, true, col.TextAlign, isBold);
                    pt = new PointF(contentArea.Right, contentArea.Top);
                }
                this.mCurrentRow += 1;
            }
            // When there are no rows left, the returned size is measured from the last printed
            // cell.
            return new RectangleF(startingPoint, new SizeF(contentArea.Right - startingPoint.X, contentArea.Bottom - startingPoint.Y));
        }

        private string zzGetFormattedColumnValue(Column col, object value)
        {
            // Null and DBNull values print as empty cells.
            if (value == null || value == System.DBNull.Value)
                return "";
            var column = DataSource.Columns[col.DataPropertyName];
            // The branch is chosen by the DataTable column's declared type, and the value is
            // unboxed to exactly that type before it is formatted.
            switch (column.DataType.Name)
            {
                // Booleans print as "[x]" for true and "[_]" for false.
                case "Boolean":
                    return (bool)value ? "[x]" : "[_]";
                case "Byte":
                    return ((byte)value).ToString(col.FormatString);
                case "SByte":
                    return ((sbyte)value).ToString(col.FormatString);
                case "Char":
                    return ((char)value).ToString();
                case "Decimal":
                    return ((decimal)value).ToString(col.FormatString);
                case "Double":
                    return ((double)value).ToString(col.FormatString);
                case "Single":
                    return ((float)value).ToString(col.FormatString);
                case "Int32":
                    return ((int)value).ToString(col.FormatString);
                case "UInt32":
                    return ((uint)value).ToString(col.FormatString);
                case "Int64":
                    return ((long)value).ToString(col.FormatString);
                case "UInt64":
                    return ((ulong)value).ToString(col.FormatString);
                case "Int16":
                    return ((short)value).ToString(col.FormatString);
                case "UInt16":
                    return ((ushort)value).ToString(col.FormatString);
                // Strings, dates and any other types use their plain ToString, so FormatString has
                // no effect for them.
                default:
                    return value.ToString();
            }
        }
        private bool zzBoldRow(DataRow row)
        {
            try
            {
                // A row is bold only if the table has a "_FormatBold" column and its value
                // converts to true. If that column is missing, the lookup throws and the catch
                // turns it into false.
                return SafeCast.ToBoolean(row["_FormatBold"], false);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true while unprinted rows remain, so the base OnPrintPage asks for another page.
        /// </summary>
        protected override bool HasMorePages()
        {
            return (this.mCurrentRow < this.DataSource.Rows.Count);
        }


    }
}
