<?xml version="1.0" encoding="utf-8"?>
<!-- RFQEmail_HTML.xsl for a message with the request attached as an Excel workbook. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="RFQEmail_HTML.xsl"/>
  <xsl:template name="Attachment"><p>The items are also in the attached workbook; please enter your prices there and send it back.</p></xsl:template>
</xsl:stylesheet>
