<?xml version="1.0" encoding="utf-8"?>
<!-- HTML body of a purchase order e-mail (PurchaseOrderEmail), from the quote XML of QuoteController.GetQuoteXML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:template match="/Quote">
    <html>
      <body>
        <p>Dear <xsl:value-of select="ToCompany/ContactName"/><xsl:if test="not(ToCompany/ContactName != '')"><xsl:value-of select="ToCompany/CompanyName"/></xsl:if>,</p>
        <p>Please supply the items below for <b><xsl:value-of select="QuoteGroup"/></b> under purchase order <b><xsl:value-of select="CommitmentNumber"/></b><xsl:if test="CommitmentDate != ''"> of <xsl:value-of select="CommitmentDate"/></xsl:if>.</p>
        <xsl:call-template name="Attachment"/>
        <p>Project: <xsl:for-each select="Project/*[. != '']"><xsl:value-of select="."/><xsl:if test="position() != last()">, </xsl:if></xsl:for-each></p>
        <table border="1" cellpadding="3" cellspacing="0">
          <tr><th>Item</th><th>Description</th><th>Quantity</th><th>Unit</th><th>Unit price</th><th>Amount</th></tr>
          <xsl:for-each select="Item">
            <tr>
              <td><xsl:value-of select="Item"/></td>
              <td><xsl:value-of select="Description"/></td>
              <td align="right"><xsl:value-of select="format-number(Units, '#,##0.###')"/></td>
              <td><xsl:value-of select="UnitOfMeasure"/></td>
              <td align="right"><xsl:call-template name="Price"><xsl:with-param name="value" select="UnitPrice"/></xsl:call-template></td>
              <td align="right"><xsl:call-template name="Price"><xsl:with-param name="value" select="Amount"/></xsl:call-template></td>
            </tr>
          </xsl:for-each>
          <tr><td colspan="5" align="right">Tax</td><td align="right"><xsl:value-of select="format-number(Tax, '#,##0.00')"/></td></tr>
          <tr><td colspan="5" align="right"><b>Total</b></td><td align="right"><b><xsl:value-of select="format-number(BidAmount, '#,##0.00')"/></b></td></tr>
        </table>
        <p>Regards,
          <xsl:for-each select="FromCompany/ContactName | FromCompany/CompanyName | FromCompany/Phone | FromCompany/Email"><xsl:if test=". != ''"><br/><xsl:value-of select="."/></xsl:if></xsl:for-each></p>
      </body>
    </html>
  </xsl:template>
  <!-- An included item shows "Included"; a lump-sum quote's unit price shows "Lump Sum", as in the workbook. -->
  <xsl:template name="Price">
    <xsl:param name="value"/>
    <xsl:choose>
      <xsl:when test="IsIncluded = 'True'">Included</xsl:when>
      <xsl:when test="IsLumpSum = 'True' and local-name($value) = 'UnitPrice'">Lump Sum</xsl:when>
      <xsl:otherwise><xsl:value-of select="format-number($value, '#,##0.00')"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
  <!-- The _WithAttachment stylesheet imports this one and says here that the workbook is attached. -->
  <xsl:template name="Attachment"/>
</xsl:stylesheet>
