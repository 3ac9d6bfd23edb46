<?xml version="1.0" encoding="utf-8"?>
<!-- Default output template of the No Operations System plug-in: one text file per commitment. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:template match="/Commitment">
    <xsl:choose>
      <xsl:when test="CommitmentType = 1">Subcontract</xsl:when>
      <xsl:otherwise>Purchase Order</xsl:otherwise>
    </xsl:choose>
    <xsl:text> </xsl:text><xsl:value-of select="CommitmentID"/>
    <xsl:text>&#10;Date: </xsl:text><xsl:value-of select="Date"/>
    <xsl:text>&#10;Vendor: </xsl:text><xsl:value-of select="Vendor"/>
    <xsl:text>&#10;Description: </xsl:text><xsl:value-of select="Description"/>
    <xsl:text>&#10;&#10;Item&#9;Job&#9;Cost Code&#9;Category&#9;Description&#9;Units&#9;Unit&#9;Unit Cost&#9;Amount&#10;</xsl:text>
    <xsl:for-each select="CommitmentItem">
      <xsl:value-of select="ItemNumber"/><xsl:text>&#9;</xsl:text>
      <xsl:value-of select="Job"/><xsl:text>&#9;</xsl:text>
      <xsl:value-of select="CostCode"/><xsl:text>&#9;</xsl:text>
      <xsl:value-of select="Category"/><xsl:text>&#9;</xsl:text>
      <xsl:value-of select="Description"/><xsl:text>&#9;</xsl:text>
      <xsl:value-of select="Units"/><xsl:text>&#9;</xsl:text>
      <xsl:value-of select="UnitDescription"/><xsl:text>&#9;</xsl:text>
      <xsl:value-of select="UnitCost"/><xsl:text>&#9;</xsl:text>
      <xsl:value-of select="Amount"/><xsl:text>&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>&#10;Total: </xsl:text><xsl:value-of select="sum(CommitmentItem/Amount)"/>
    <xsl:text>&#10;</xsl:text>
  </xsl:template>
</xsl:stylesheet>
