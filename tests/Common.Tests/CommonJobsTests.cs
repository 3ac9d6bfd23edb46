/*
 * Checks four Common helpers independently: a filter set saved to XML and loaded back, exception
 * logging into the current log file, XSL transformation of an XML document, and storage of
 * per-user preferences. Each test uses GUID-based names or a temporary file so that earlier runs
 * cannot affect the result.
 */
using System;
using System.IO;
using System.Xml;
using BrineTia.Common;
using BrineTia.Common.Diagnostics;
using BrineTia.Common.Filters;
using Xunit;

namespace BrineTia.Common.Tests
{
    public class CommonJobsTests
    {
        [Fact]
        public void FilterSetRoundTripsThroughXml()
        {
            var tables = new FilterTables();
            tables.Add("Quote").Columns.Add("Vendor");
            tables.Add("QuoteItem").Columns.Add("Amount", FilterColumnDataTypeEnum.Double);
            var set = new FilterSet { Tables = tables };
            // The nested Or group checks that both group nesting and the group operator survive
            // the round trip.
            var nested = new FilterGroup(FilterLogicalOperatorEnum.Or);
            set.RootGroup.Members.Add(nested);
            nested.Members.Add(new FilterTerm { Column = tables["Quote"].Columns["Vendor"], Operator = FilterComparisonTypeEnum.Like, Value = "Acme%" });
            // A OneOf term carries a collection of values. The test expects it to load back as a
            // FilterValueCollection of doubles, not as strings.
            var oneOf = new FilterValueCollection { 10.5, 20.0 };
            nested.Members.Add(new FilterTerm { Column = tables["QuoteItem"].Columns["Amount"], Operator = FilterComparisonTypeEnum.OneOf, Value = oneOf });

            var loaded = new FilterSet { Tables = tables };
            loaded.LoadFromXML(set.SaveToXML());

            var group = Assert.IsType<FilterGroup>(Assert.Single(loaded.RootGroup.Members));
            Assert.Equal(FilterLogicalOperatorEnum.Or, group.Operator);
            var like = (FilterTerm)group.Members[0];
            Assert.Same(tables["Quote"].Columns["Vendor"], like.Column);
            Assert.Equal("Acme%", like.Value);
            var values = Assert.IsType<FilterValueCollection>(((FilterTerm)group.Members[1]).Value);
            Assert.Equal(new object[] { 10.5, 20.0 }, values);
            // Saving the loaded set must give identical XML, so nothing is lost or reordered on
            // load.
            Assert.Equal(set.SaveToXML().OuterXml, loaded.SaveToXML().OuterXml);
        }

        [Fact]
        public void LogExceptionWritesTodaysLogFile()
        {
            string marker = Guid.NewGuid().ToString();
            // LogException returns the exception it logged, so a caller can rethrow it. The extra
            // arguments alternate name and value, and the log shows each pair as name='value'
            // joined by commas.
            var returned = new InvalidOperationException(marker).LogException("customer", "Acme", "id", 5);
            Assert.Equal(marker, returned.Message);
            string log = File.ReadAllText(Logging.CurrentLogFileName());
            Assert.Contains(marker, log);
            Assert.Contains("customer='Acme',id='5'", log);
        }

        [Fact]
        public void TransformAppliesAnXslFile()
        {
            string xsl = Path.GetTempFileName();
            // The text output method makes the transform return plain text instead of an XML
            // fragment.
            File.WriteAllText(xsl, "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:output method='text'/>" +
                "<xsl:template match='/Quote'>Quote for <xsl:value-of select='Vendor'/>: <xsl:value-of select='count(Item)'/> items</xsl:template></xsl:stylesheet>");
            var doc = new XmlDocument();
            doc.LoadXml("<Quote><Vendor>Acme</Vendor><Item/><Item/></Quote>");
            Assert.Equal("Quote for Acme: 2 items", XMLHelper.Transform(doc, xsl));
            File.Delete(xsl);
        }

        [Fact]
        public void UserPreferencesAreStoredAndReadBack()
        {
            string name = "Test" + Guid.NewGuid().ToString("N");
            // The random name guarantees the preference is absent, so the default comes back
            // first.
            Assert.Equal("none", RegistryHelper.GetUserPreference(name, "none", "Tests"));
            RegistryHelper.SetUserPreference(name, "Folder 7", "Tests");
            Assert.Equal("Folder 7", RegistryHelper.GetUserPreference(name, "none", "Tests"));
            // Stored with the QWord kind, the value is expected to read back as the long 42 when
            // the default is a long.
            RegistryHelper.SetUserPreference(name, 42L, "Tests", Microsoft.Win32.RegistryValueKind.QWord);
            Assert.Equal(42L, RegistryHelper.GetUserPreference(name, 0L, "Tests"));
        }
    }
}
