<?xml version="1.0" encoding="utf-8"?>
<!-- Podgląd wniosku: wszystkie pola wniosku (elementy z wartością) jako tabela, część po części. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="no" />
  <xsl:param name="PictureURL" />
  <xsl:param name="GenVersion" />

  <xsl:template match="/">
    <html>
      <head><title>Podgląd wniosku</title></head>
      <body>
        <h2>Wniosek o dofinansowanie projektu (wersja <xsl:value-of select="Dokumenty/Wniosek/NumerWersji/@val" />)</h2>
        <xsl:for-each select="Dokumenty/Wniosek/*[*]">
          <h3><xsl:value-of select="name()" /></h3>
          <table border="1" cellspacing="0" cellpadding="3">
            <xsl:for-each select=".//*[@val and not(ancestor-or-self::*[@break = '1' and (@guid = '' or @add = '1' and not(@guid))])]">
              <tr>
                <td><xsl:for-each select="ancestor::*[count(ancestor::*) &gt; 2]"><xsl:value-of select="name()" /> / </xsl:for-each><xsl:value-of select="name()" /></td>
                <td><xsl:value-of select="@val" /></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
