/*
 * Fills an Excel template with quote data from an XML document and saves the result under a new
 * file name. CreateWorkbook opens the template from an Excel folder beside the assembly. It first
 * writes recognised workbook-level named cells from children of the root element or from composed
 * name and address blocks. It then fills the QuoteItems table with one row per Item element,
 * inserting and styling extra rows, and writes a sum formula below the table. Item columns are
 * located through workbook names that match the column names, so a column without such a name is
 * skipped.
 */
using System;
using System.IO;
using System.Xml;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using XMLHelper=BrineTia.Common.XMLHelper;
using System.Drawing;
using System.Reflection;

namespace BrineTia.BuyOut.Core.Excel
{
	/// <summary>
	/// The only state is the template file name, so one instance can build several workbooks one
	/// after another.
	/// </summary>
	public class QuoteWorkbook
	{
		private string mTemplateFile;
		
		public QuoteWorkbook(string templateFile)
		{
			// save the template file name
			mTemplateFile = templateFile;
		}
		
		/// <summary>
		/// The template is loaded, and SaveAs writes to fileName, so the template file on disk is
		/// not changed.
		/// </summary>
		public void CreateWorkbook(XmlDocument quoteData, string fileName)
		{
			string			template = "";
			
			try
			{
				// For example, a template name of PurchaseOrderTemplate.xltx resolves to <assembly
				// dir>\Excel\PurchaseOrderTemplate.xltx.
				template = Path.Combine(AssemblyDirectory, "Excel", mTemplateFile);
				
				using (ExcelPackage ep = new ExcelPackage(
					new FileInfo(template), true))
				{
					zzPopulateCells(ep, quoteData);
					zzPopulateItems(ep, quoteData);
					
					// save the document
					ep.SaveAs(new System.IO.FileInfo(fileName));
				}
			}
			catch (Exception ex)
			{
				// LogException's return value is what gets thrown, so callers receive the failure
				// after fileName and the resolved template path have been logged.
				throw Common.Diagnostics.Logging.LogException(ex, "fileName", fileName, "template", template);
			}
		}
		
		private void zzPopulateCells(ExcelPackage ep, XmlDocument quoteData)
		{		
			try
			{
				// get list of named cells
				var names = ep.Workbook.Names;
				// Every workbook-level name is offered here. The item column names used by
				// zzColumnIndex also appear, and they fall through to the default case.
				foreach (ExcelNamedRange namedCell in names)
					zzPopulateNamedCell(namedCell, quoteData);
		   }
		   catch (Exception ex)
		   {
				throw Common.Diagnostics.Logging.LogException(ex);
		   }
		}
		
		private void zzPopulateNamedCell(ExcelNamedRange namedCell, XmlDocument quoteData)
		{		
			string	cellName = "";
			string	value = "";
			
			try
			{
				cellName = namedCell.Name;
			
				// Matching is case-insensitive on the range name, but the XML element read is
				// fixed-case. For example, a name of REQUESTDATETIME or RequestDateTime both read
				// the RequestDateTime element, and a missing element gives "".
				switch(cellName.ToLower())
				{
					case "requestdatetime":
						value = XMLHelper.GetElementText(quoteData.DocumentElement, "RequestDateTime", "");
						break;
					case "quotegroup":
						value = XMLHelper.GetElementText(quoteData.DocumentElement, "QuoteGroup", "");
						break;
					case "quoteduedatetime":
						value = XMLHelper.GetElementText(quoteData.DocumentElement, "QuoteDueDateTime", "");
						break;
					case "commitmentnumber":
						value = XMLHelper.GetElementText(quoteData.DocumentElement, "CommitmentNumber", "");
						break;
					case "commitmentdate":
						value = XMLHelper.GetElementText(quoteData.DocumentElement, "CommitmentDate", "");
						break;
					case "tax":
						value = XMLHelper.GetElementText(quoteData.DocumentElement, "Tax", "");
						break;
					// The three company and project cells get a multi-line block built by
					// zzNameAddressBlock instead of a single element's text.
					case "fromcompany":
						value = zzNameAddressBlock(quoteData, "FromCompany");
						break;
					case "tocompany":
						value = zzNameAddressBlock(quoteData, "ToCompany");
						break;
					case "project":
						value = zzNameAddressBlock(quoteData, "Project");
						break;
					// Unrecognised names return before the write, so their cells keep whatever the
					// template holds.
					default:
						return;
				}
				
				// save value
				namedCell.Worksheet.Cells[namedCell.Start.Row, namedCell.Start.Column].Value = value;
		   }
		   catch (Exception ex)
		   {
				throw Common.Diagnostics.Logging.LogException(ex, "name", cellName, "value", value);
		   }
		}
		
		private void zzPopulateItems(ExcelPackage ep, XmlDocument quoteData)
		{
			try
			{
				// get the quote items table
				var tbl = zzFindTable(ep);
				
				// bail if we didn't find a table
				if (tbl == null)
					return;
				
				// get list of quote items
				var items = quoteData.DocumentElement.SelectNodes("Item");
				// i is both the 1-based line number and the row offset from the table's first row.
				// For a table starting at row 10, items go to rows 11, 12 and 13.
				int	i = 1;
				foreach (XmlElement qi in items)
				{
					// figure out what row we're going to populate with this 
					// quote item
					int row = tbl.Address.Start.Row + i;
					
					
					
					// The first item reuses the template's existing data row. Each later item
					// inserts a sheet row at its own position and copies styles column by column
					// from that first data row.
					bool included, lumpSum;
					
					// insert a new row if we are going to need one
					if (i > 1)
					{
						// add a new row after the last row
						tbl.WorkSheet.InsertRow(row, 1);
						
						// copy the cell styles from the previous row
						for (int n = 0; n < tbl.Columns.Count; n++)
							zzCopyCellStyle(
								tbl.WorkSheet.Cells[tbl.Address.Start.Row + 1, tbl.Address.Start.Column + n],
								tbl.WorkSheet.Cells[row, tbl.Address.Start.Column + n]
							);
					}
					
					// row number
					zzSetItemCellValue(tbl, row, "LineNumber", i.ToString());
					
					// regular columns
					zzSetItemCellValue(tbl, row, "Description", qi, typeof(string));
					// An empty value leaves the cell blank. A non-numeric value makes
					// Convert.ChangeType throw, which aborts the whole workbook.
					zzSetItemCellValue(tbl, row, "Units", qi, typeof(double));
					zzSetItemCellValue(tbl, row, "UnitOfMeasure", qi, typeof(string));
					
					// A missing IsIncluded or IsLumpSum element falls back to the text "false".
					included = Common.SafeCast.ToBoolean(
						Common.XMLHelper.GetElementText(qi, "IsIncluded", "false"), false);
					lumpSum = Common.SafeCast.ToBoolean(
						Common.XMLHelper.GetElementText(qi, "IsLumpSum", "false"), false);
					
					// Included takes precedence over lump sum. An included item shows the word
					// Included in both price columns. A lump-sum item shows Lump Sum as its unit
					// price but keeps its numeric Amount.
					if (included)
					{
						zzSetItemCellValue(tbl, row, "UnitPrice", "Included");
						zzSetItemCellValue(tbl, row, "Amount", "Included");
					}
					else
					{
						if (lumpSum)
							zzSetItemCellValue(tbl, row, "UnitPrice", "Lump Sum");
						else
							zzSetItemCellValue(tbl, row, "UnitPrice", qi, typeof(double));
						
						zzSetItemCellValue(tbl, row, "Amount", qi, typeof(double));
					}
					
					zzSetItemCellValue(tbl, row, "PhaseCode", qi, typeof(string));
					zzSetItemCellValue(tbl, row, "ItemNumber", qi, typeof(string));
					zzSetItemCellValue(tbl, row, "VendorPartNumber", qi, typeof(string));
					zzSetItemCellValue(tbl, row, "IdList", qi, typeof(string));
					// After the loop, i equals the item count plus one, so the formula goes in
					// column F at start row + count + 2. For a table at row 10 with 3 items that
					// is F15, leaving row 14 empty. With no items it is F12. Column F is fixed
					// whatever column Amount occupies.
					i++;
				}
				
				// add sum total formula
				tbl.WorkSheet.Cells["F" + (tbl.Address.Start.Row + i + 1).ToString()].Formula =
					"=SUM(QuoteItems[Amount])";
				
		   }
		   catch (Exception ex)
		   {
				throw Common.Diagnostics.Logging.LogException(ex);
		   }
		}
		
		/// <summary>
		/// Failures here are logged but not rethrown, so a cell whose style cannot be copied is
		/// left partly styled while the workbook still builds.
		/// </summary>
		private void zzCopyCellStyle(ExcelRange fromCell, ExcelRange toCell)
		{
			string fromCellAddr = "";
			string toCelllAddr = "";
			
			try
			{
				fromCellAddr = fromCell.Address;
				toCelllAddr = toCell.Address;
				
				// copy the cell style
				toCell.StyleName = fromCell.StyleName;
				toCell.Style.Locked = fromCell.Style.Locked;
				toCell.Style.Border = fromCell.Style.Border;
				toCell.Style.VerticalAlignment = fromCell.Style.VerticalAlignment;
				toCell.Style.HorizontalAlignment = fromCell.Style.HorizontalAlignment;
				toCell.Style.Font = fromCell.Style.Font;
				toCell.Style.WrapText = fromCell.Style.WrapText;
				// The background is copied only when the source has an RGB hex string, which is
				// prefixed with # for ColorTranslator.FromHtml.
				if ((fromCell.Style.Fill.BackgroundColor.Rgb ?? "") != "")
					toCell.Style.Fill.BackgroundColor.SetColor(
						ColorTranslator.FromHtml("#" + fromCell.Style.Fill.BackgroundColor.Rgb));
				
				// copy the borders
				zzCopyBorder(fromCell.Style.Border.Left, toCell.Style.Border.Left);
				zzCopyBorder(fromCell.Style.Border.Right, toCell.Style.Border.Right);
				zzCopyBorder(fromCell.Style.Border.Top, toCell.Style.Border.Top);
				zzCopyBorder(fromCell.Style.Border.Bottom, toCell.Style.Border.Bottom);
				
				// The number format is copied after the borders, so a border failure above skips
				// it for that cell.
				toCell.Style.Numberformat.Format = fromCell.Style.Numberformat.Format;
			}
			catch (Exception ex)
			{
				Common.Diagnostics.Logging.LogException(ex, "fromCellAddr", fromCellAddr,
					"toCelllAddr", toCelllAddr);
			}
		}
		
		/// <summary>
		/// Copies only the line style. Any side with a line gets a fixed opaque gray (192, 192,
		/// 192) rather than the source colour, and failures are rethrown to zzCopyCellStyle, which
		/// only logs them.
		/// </summary>
		private void zzCopyBorder(ExcelBorderItem fromBorder, ExcelBorderItem toBorder)
		{
			try
			{
				toBorder.Style = fromBorder.Style;
				
				// Sides with no line get no colour.
				if (toBorder.Style == ExcelBorderStyle.None)
					return;
					
				toBorder.Color.SetColor(255, 192, 192, 192);
			}
			catch (Exception ex)
			{
				throw Common.Diagnostics.Logging.LogException(ex);
			}
		}
		
		/// <summary>
		/// Writes literal text, such as the line number or the word Included, without conversion.
		/// If the column has no workbook name, nothing is written.
		/// </summary>
		private void zzSetItemCellValue(
			OfficeOpenXml.Table.ExcelTable	tbl, int row, string columnName, string text)
		{
			object value = null;
			int colIndex = -1;
			
			try
			{
				colIndex = zzColumnIndex(tbl.WorkSheet.Workbook, columnName);
				// if cannot find a matching column, bail
				if (colIndex < 0)
					return;
				
				// set the cell value
				tbl.WorkSheet.Cells[row, colIndex].Value = text;
			}
			catch (Exception ex)
			{
				throw Common.Diagnostics.Logging.LogException(ex, "row", row, "columnName",
					columnName, "value", value, "colIndex", colIndex);
			}
		}
		
		/// <summary>
		/// Reads the child element whose name equals the column name and converts its text to
		/// dataType before writing.
		/// </summary>
		private void zzSetItemCellValue(
			OfficeOpenXml.Table.ExcelTable	tbl, int row, string columnName, XmlElement quoteItem, Type dataType)
		{
			object value = null;
			int colIndex = -1;
			
			try
			{
				colIndex = zzColumnIndex(tbl.WorkSheet.Workbook, columnName);
				// if cannot find a matching column, bail
				if (colIndex < 0)
					return;
				
				// get value from XML
				string text = XMLHelper.GetElementText(quoteItem, columnName, "");
				// Blank text in a non-string column becomes null, leaving the cell empty, while
				// string columns keep "". For example, Amount "120.5" with typeof(double) stores
				// 120.5, and a blank Amount stores null.
				value = (dataType != typeof(string) && string.IsNullOrWhiteSpace(text))
					? null : Convert.ChangeType(text, dataType);
				
				// set the cell value
				tbl.WorkSheet.Cells[row, colIndex].Value = value;
			}
			catch (Exception ex)
			{
				throw Common.Diagnostics.Logging.LogException(ex, "row", row, "columnName",
					columnName, "value", value, "colIndex", colIndex);
			}
		}
		
		/// <summary>
		/// The column comes from the first cell of a workbook-level name, not from the table's
		/// header text, so the template must define a name such as Description over that column. A
		/// missing name gives -1.
		/// </summary>
		private int zzColumnIndex(ExcelWorkbook wb, string columnName)
		{
			try
			{
				ExcelNamedRange	nm = null;
				if (!zzNameExists(wb, columnName, ref nm))
					return -1;
					
				return nm.Start.Column;
			}
			catch (Exception ex)
			{
				throw Common.Diagnostics.Logging.LogException(ex, "columnName", columnName);
			}
		}
		
		/// <summary>
		/// Any exception from the name lookup counts as a missing name and clears namedRange.
		/// </summary>
		private bool zzNameExists(ExcelWorkbook wb, string name, ref ExcelNamedRange namedRange)
		{
			try
			{
				namedRange = wb.Names[name];
				return true;
			}
			catch (Exception)
			{
				namedRange = null;
				return false;
			}
		}
		
		/// <summary>
		/// Searches worksheets in order and returns the first table named exactly QuoteItems. Null
		/// makes zzPopulateItems write no item rows.
		/// </summary>
		private OfficeOpenXml.Table.ExcelTable zzFindTable(ExcelPackage ep)
		{
			try
			{
				foreach (ExcelWorksheet ws in ep.Workbook.Worksheets)
				{
					foreach (OfficeOpenXml.Table.ExcelTable tbl in ws.Tables)
					{
						if (tbl.Name == "QuoteItems")
							return tbl;
					}
				}
				return null;
			}
			catch (Exception ex)
			{
				throw Common.Diagnostics.Logging.LogException(ex);
			}
		}
		
		/// <summary>
		/// Builds the lines in this order, each appended with a newline separator through
		/// Str.AppendText: contact name and job title, company, four address lines,
		/// city/state/postal/country, phone and fax, then email.
		/// </summary>
		private string zzNameAddressBlock(XmlDocument quoteData, string nodeName)
		{
			string nameAddress = "";
			
			try
			{
				// nodeName is a direct child of the root element, such as FromCompany, ToCompany
				// or Project.
				var xmlnode = quoteData.DocumentElement.SelectSingleNode(nodeName);
				
				var name = Common.XMLHelper.GetElementText(xmlnode, "ContactName", "");
				Common.Str.AppendText(ref name, Common.XMLHelper.GetElementText(xmlnode, "ContactJobTitle", ""), ", ");
				nameAddress = name;
				
				Common.Str.AppendText(ref nameAddress, Common.XMLHelper.GetElementText(xmlnode, "CompanyName", ""), "\n");
				Common.Str.AppendText(ref nameAddress, Common.XMLHelper.GetElementText(xmlnode, "Address1", ""), "\n");
				Common.Str.AppendText(ref nameAddress, Common.XMLHelper.GetElementText(xmlnode, "Address2", ""), "\n");
				Common.Str.AppendText(ref nameAddress, Common.XMLHelper.GetElementText(xmlnode, "Address3", ""), "\n");
				Common.Str.AppendText(ref nameAddress, Common.XMLHelper.GetElementText(xmlnode, "Address4", ""), "\n");
				var cityRow = Common.XMLHelper.GetElementText(xmlnode, "City", "");
				Common.Str.AppendText(ref cityRow, Common.XMLHelper.GetElementText(xmlnode, "StateOrProvince", ""), ", ");
				Common.Str.AppendText(ref cityRow, Common.XMLHelper.GetElementText(xmlnode, "PostalCode", ""), "  ");
				Common.Str.AppendText(ref cityRow, Common.XMLHelper.GetElementText(xmlnode, "Country", ""), "  ");
				Common.Str.AppendText(ref nameAddress, cityRow, "\n");
				var phoneRows = Common.XMLHelper.GetElementText(xmlnode, "Phone", "");
				var faxNo = Common.XMLHelper.GetElementText(xmlnode, "Fax", "");
				// The Fax label is added only when fax text is present.
				if (faxNo != "")
					faxNo = "Fax " + faxNo;
				Common.Str.AppendText(ref phoneRows, faxNo, " / ");
				Common.Str.AppendText(ref nameAddress, phoneRows, "\n");
				Common.Str.AppendText(ref nameAddress, Common.XMLHelper.GetElementText(xmlnode, "Email", ""), "\n");
				
				return nameAddress;
			}
			catch (Exception ex)
			{
				throw Common.Diagnostics.Logging.LogException(ex, "nodeName", nodeName, "nameAddress", nameAddress);
			}
		}
		
		/// <summary>
		/// Converts the assembly's CodeBase URI to a local directory. UnescapeDataString turns
		/// escapes such as %20 back into characters, so a path containing spaces still resolves.
		/// </summary>
		public static string AssemblyDirectory
        {
            get
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(codeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }
	}
}
