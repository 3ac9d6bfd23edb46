<?xml version="1.0" encoding="utf-8"?>
<!-- HTML body of a request for quote e-mail (RequestForQuoteEmail), from the quote XML of QuoteController.GetQuoteXML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:template match="/Quote">
    <html>
      <body>
        <p>Dear <xsl:value-of select="ToCompany/ContactName"/><xsl:if test="not(ToCompany/ContactName != '')"><xsl:value-of select="ToCompany/CompanyName"/></xsl:if>,</p>
        <p>Please quote the items below for <b><xsl:value-of select="QuoteGroup"/></b><xsl:if test="QuoteDueDateTime != ''"> by <b><xsl:value-of select="QuoteDueDateTime"/></b></xsl:if>.</p>
        <xsl:call-template name="Attachment"/>
        <p>Project: <xsl:for-each select="Project/*[. != '']"><xsl:value-of select="."/><xsl:if test="position() != last()">, </xsl:if></xsl:for-each></p>
        <table border="1" cellpadding="3" cellspacing="0">
          <tr><th>Item</th><th>Description</th><th>Quantity</th><th>Unit</th><th>Part number</th></tr>
          <xsl:for-each select="Item">
            <tr>
              <td><xsl:value-of select="Item"/></td>
              <td><xsl:value-of select="Description"/></td>
              <td align="right"><xsl:value-of select="format-number(Units, '#,##0.###')"/></td>
              <td><xsl:value-of select="UnitOfMeasure"/></td>
              <td><xsl:value-of select="VendorPartNumber"/></td>
            </tr>
          </xsl:for-each>
        </table>
        <p>Requested <xsl:value-of select="RequestDateTime"/> by
          <xsl:for-each select="FromCompany/ContactName | FromCompany/CompanyName | FromCompany/Phone | FromCompany/Email"><xsl:if test=". != ''"><br/><xsl:value-of select="."/></xsl:if></xsl:for-each></p>
      </body>
    </html>
  </xsl:template>
  <!-- The _WithAttachment stylesheet imports this one and says here that the workbook is attached. -->
  <xsl:template name="Attachment"/>
</xsl:stylesheet>
