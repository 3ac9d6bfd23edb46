/*
 * Checks that a purchase-order commitment with two items turns into import text and into XML. One
 * builder makes the same order for both tests. The first test splits the CSV text on CRLF and
 * checks the header line and one line per item. The second appends the order under an empty root
 * element and reads its header and detail elements back.
 */
using System;
using System.Xml;
using BrineTia.BuyOut.PlugIns.Purchasing;
using Xunit;

namespace BrineTia.BuyOut.PlugIns.Tests
{
    public class PurchaseOrderTests
    {
        /// <summary>
        /// Two items: the first description holds a comma and quotes, and the second carries a
        /// scope of work, so both quoting and the XML description choice are exercised.
        /// </summary>
        private static POCommitmentInfo zzPurchaseOrder()
        {
            var po = new POCommitmentInfo { CommitmentId = "PO-17", Description = "Lumber", VendorId = "ACME", Date = new DateTime(2026, 3, 4) };
            po.Items.Add(new POCommitmentItemInfo { Description = "2x4, \"kiln\" dried", Job = "1001", CostCode = "06-100", Category = "M", Units = 3, UnitCost = 2.5, UnitOfMeasure = "EA", Amount = 7.5 });
            po.Items.Add(new POCommitmentItemInfo { Description = "Plywood", ScopeOfWork = "Roof sheathing, 3/4 in", Job = "1001", CostCode = "06-200", Category = "M", Units = 1, UnitCost = 40, UnitOfMeasure = "SHT", Amount = 40 });
            return po;
        }

        [Fact]
        public void PurchaseOrderBecomesImportTextWithDescriptionsInOneField()
        {
            string[] lines = zzPurchaseOrder().GetCSVText().Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(3, lines.Length);
            Assert.Equal($"C,\"PO-17\",,\"Lumber\",\"ACME\",{new DateTime(2026, 3, 4).ToShortDateString()}", lines[0]);
            // Embedded quotes come out doubled inside a quoted field, so the comma stays part of
            // one description field.
            Assert.StartsWith("CI,\"PO-17\",,\"2x4, \"\"kiln\"\" dried\",,,,\"1001\",,\"06-100\",\"M\",", lines[1]);
            // Units and unit cost print with four decimals and the amount with two, in the current
            // culture; 3, 2.5 and 7.5 become 3.0000, 2.5000 and 7.50 where the decimal mark is a
            // period.
            Assert.EndsWith($",{3.0.ToString("0.0000")},{2.5.ToString("0.0000")},\"EA\",{7.5.ToString("0.00")}", lines[1]);
            Assert.StartsWith("CI,\"PO-17\",,\"Plywood\"", lines[2]);
        }

        [Fact]
        public void PurchaseOrderBecomesXml()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<orders/>");
            zzPurchaseOrder().AddXMLNode(doc);
            var order = (XmlElement)doc.SelectSingleNode("/orders/order");
            Assert.Equal("PO-17", order["Hponumber"].InnerText);
            Assert.Equal("ACME", order["Hsupplier"].InnerText);
            var lines = order.SelectNodes("orderdetail");
            Assert.Equal(2, lines.Count);
            Assert.Equal("2", lines[1]["Dpoline"].InnerText);
            // The XML description of the second line is its scope of work, not its item
            // description.
            Assert.Equal("Roof sheathing, 3/4 in", lines[1]["Ddescription"].InnerText);
            Assert.Equal("40", lines[1]["Dorigextendedvalue"].InnerText);
        }
    }
}
