// Writes RequestForQuoteTemplate.xltx and PurchaseOrderTemplate.xltx, the workbooks QuoteWorkbook fills, into the
// current folder. Run from this folder with Mono's C# shell and EPPlus 4.5.3.3 (the Core's package):
//   csharp -r:System.Drawing -r:System.IO.Compression -r:$HOME/.nuget/packages/epplus/4.5.3.3/lib/net40/EPPlus.dll make-templates.csx
// Each has the cells QuoteWorkbook names (RequestDateTime, QuoteGroup, QuoteDueDateTime, CommitmentNumber,
// CommitmentDate, Tax, FromCompany, ToCompany, Project), the table QuoteItems with the Amount column in F, a name
// for each item column on its header cell, and a blank last table row so inserted item rows stay in the table.
using System.IO;
using System.IO.Compression;
using OfficeOpenXml;
using OfficeOpenXml.Table;

static class Templates
{
public static void Make(string file, string title, string[,] cells)
{
    using (var ep = new ExcelPackage())
    {
        var ws = ep.Workbook.Worksheets.Add(title);
        ws.Cells["A1"].Value = title;
        ws.Cells["A1"].Style.Font.Bold = true;
        ws.Cells["A1"].Style.Font.Size = 14;
        // Label in column A, value in B, from row 3; the address blocks wrap over several lines.
        for (int i = 0; i < cells.GetLength(0); i++)
        {
            ws.Cells[3 + i, 1].Value = cells[i, 0];
            ep.Workbook.Names.Add(cells[i, 1], ws.Cells[3 + i, 2]);
            ws.Cells[3 + i, 2].Style.WrapText = true;
        }
        int header = 3 + cells.GetLength(0) + 1;
        string[] names = { "LineNumber", "Description", "Units", "UnitOfMeasure", "UnitPrice", "Amount", "PhaseCode", "ItemNumber", "VendorPartNumber", "IdList" };
        string[] heads = { "Line", "Description", "Quantity", "Unit", "Unit Price", "Amount", "Phase", "Item", "Part Number", "IdList" };
        for (int c = 0; c < names.Length; c++)
        {
            ws.Cells[header, c + 1].Value = heads[c];
            ep.Workbook.Names.Add(names[c], ws.Cells[header, c + 1]);
        }
        var table = ws.Tables.Add(ws.Cells[header, 1, header + 2, names.Length], "QuoteItems");
        table.TableStyle = TableStyles.Light1;
        ws.Cells[header + 1, 3, header + 2, 3].Style.Numberformat.Format = "#,##0.000";
        ws.Cells[header + 1, 5, header + 2, 6].Style.Numberformat.Format = "#,##0.00";
        ws.Cells[header + 3, 5].Value = "Total";
        ws.Column(1).Width = 16; ws.Column(2).Width = 40; ws.Column(10).Hidden = true;
        for (int c = 3; c <= 9; c++) ws.Column(c).Width = 13;
        ep.SaveAs(new FileInfo(file));
    }
    // EPPlus writes a workbook's content type; a template names itself a template. The parts are written anew
    // (a zip updated in place by Mono is one EPPlus cannot read).
    var parts = new System.Collections.Generic.Dictionary<string, byte[]>();
    using (var zip = ZipFile.OpenRead(file))
        foreach (var entry in zip.Entries)
            using (var stream = entry.Open())
            using (var data = new MemoryStream())
            {
                stream.CopyTo(data);
                parts[entry.FullName] = data.ToArray();
            }
    parts["[Content_Types].xml"] = System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetString(parts["[Content_Types].xml"])
        .Replace("spreadsheetml.sheet.main+xml", "spreadsheetml.template.main+xml"));
    using (var zip = new ZipArchive(new FileStream(file, FileMode.Create), ZipArchiveMode.Create))
        foreach (var part in parts)
            using (var stream = zip.CreateEntry(part.Key).Open())
                stream.Write(part.Value, 0, part.Value.Length);
}
}

Templates.Make("RequestForQuoteTemplate.xltx", "Request For Quote", new string[,] {
    { "Requested", "RequestDateTime" }, { "Quote group", "QuoteGroup" }, { "Quotes due by", "QuoteDueDateTime" },
    { "From", "FromCompany" }, { "To", "ToCompany" }, { "Project", "Project" } });
Templates.Make("PurchaseOrderTemplate.xltx", "Purchase Order", new string[,] {
    { "Purchase order", "CommitmentNumber" }, { "Date", "CommitmentDate" }, { "Quote group", "QuoteGroup" }, { "Tax", "Tax" },
    { "From", "FromCompany" }, { "To", "ToCompany" }, { "Project", "Project" } });
