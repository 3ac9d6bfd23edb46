<?xml version="1.0" encoding="utf-8"?>
<!-- RFQEmail_PlainText.xsl for a message with the request attached as an Excel workbook. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="RFQEmail_PlainText.xsl"/>
  <xsl:template name="Attachment"><xsl:text>The items are also in the attached workbook; please enter your prices there and send it back.&#10;</xsl:text></xsl:template>
</xsl:stylesheet>
