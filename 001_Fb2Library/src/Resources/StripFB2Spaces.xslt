<?xml version="1.0" encoding="utf-8"?>
<!-- Turns an FB2 fragment (an annotation, a history) into text: one line for each child element
     of the fragment, its white space collapsed; with remove_empty_lines "true" empty lines are
     left out. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" encoding="utf-8"/>
  <xsl:param name="remove_empty_lines" select="'true'"/>

  <xsl:template match="/">
    <xsl:for-each select="*">
      <xsl:choose>
        <xsl:when test="*">
          <xsl:apply-templates select="*"/>
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="normalize-space(.)"/>
        </xsl:otherwise>
      </xsl:choose>
    </xsl:for-each>
  </xsl:template>

  <xsl:template match="*">
    <xsl:variable name="text" select="normalize-space(.)"/>
    <xsl:if test="$text != '' or $remove_empty_lines != 'true'">
      <xsl:value-of select="$text"/>
      <xsl:text>&#10;</xsl:text>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
