<?xml version="1.0" encoding="utf-8"?>
<!-- Plain text body of a request for quote e-mail (RequestForQuoteEmail), from the quote XML of QuoteController.GetQuoteXML. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:template match="/Quote">
    <xsl:text>Dear </xsl:text><xsl:value-of select="ToCompany/ContactName"/><xsl:if test="not(ToCompany/ContactName != '')"><xsl:value-of select="ToCompany/CompanyName"/></xsl:if>
    <xsl:text>,&#10;&#10;Please quote the items below for </xsl:text><xsl:value-of select="QuoteGroup"/>
    <xsl:if test="QuoteDueDateTime != ''"> by <xsl:value-of select="QuoteDueDateTime"/></xsl:if>
    <xsl:text>.&#10;</xsl:text>
    <xsl:call-template name="Attachment"/>
    <xsl:text>&#10;Project: </xsl:text><xsl:for-each select="Project/*[. != '']"><xsl:value-of select="."/><xsl:if test="position() != last()">, </xsl:if></xsl:for-each>
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:for-each select="Item">
      <xsl:value-of select="Item"/>. <xsl:value-of select="Description"/>: <xsl:value-of select="format-number(Units, '#,##0.###')"/><xsl:text> </xsl:text><xsl:value-of select="UnitOfMeasure"/>
      <xsl:if test="VendorPartNumber != ''"> (part <xsl:value-of select="VendorPartNumber"/>)</xsl:if>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>&#10;Requested </xsl:text><xsl:value-of select="RequestDateTime"/><xsl:text> by&#10;</xsl:text>
    <xsl:for-each select="FromCompany/ContactName | FromCompany/CompanyName | FromCompany/Phone | FromCompany/Email"><xsl:if test=". != ''"><xsl:value-of select="."/><xsl:text>&#10;</xsl:text></xsl:if></xsl:for-each>
  </xsl:template>
  <!-- The _WithAttachment stylesheet imports this one and says here that the workbook is attached. -->
  <xsl:template name="Attachment"/>
</xsl:stylesheet>
