<?xml version="1.0" encoding="utf-8"?>
<!-- POEmail_HTML.xsl for a message with the purchase order attached as an Excel workbook. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="POEmail_HTML.xsl"/>
  <xsl:template name="Attachment"><p>The purchase order is also attached as a workbook.</p></xsl:template>
</xsl:stylesheet>
