<?xml version="1.0" encoding="utf-8"?>
<!-- POEmail_PlainText.xsl for a message with the purchase order attached as an Excel workbook. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="POEmail_PlainText.xsl"/>
  <xsl:template name="Attachment"><xsl:text>The purchase order is also attached as a workbook.&#10;</xsl:text></xsl:template>
</xsl:stylesheet>
