<?xml version="1.0" encoding="utf-8"?>
<!-- Wydruk wniosku (HTML dla programu htmldoc): wszystkie pola wniosku jako tabela, część po części. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="windows-1250" indent="no" />
  <xsl:param name="PicturePath" />
  <xsl:param name="DocVersion" />
  <xsl:param name="PubVersion" />

  <xsl:template match="/">
    <html>
      <head><meta http-equiv="Content-Type" content="text/html; charset=windows-1250" /><title>Wniosek o dofinansowanie projektu</title></head>
      <body>
        <h2>Wniosek o dofinansowanie projektu</h2>
        <p>Wersja wniosku: <xsl:value-of select="Dokumenty/Wniosek/NumerWersji/@val" />, wersja publikacji: <xsl:value-of select="$PubVersion" />, suma kontrolna: <xsl:value-of select="Dokumenty/SumaKontrolna" /></p>
        <xsl:for-each select="Dokumenty/Wniosek/*[*]">
          <h3><xsl:value-of select="name()" /></h3>
          <table border="1" cellspacing="0" cellpadding="3" width="100%">
            <xsl:for-each select=".//*[@val and not(ancestor-or-self::*[@break = '1' and (@guid = '' or @add = '1' and not(@guid))])]">
              <tr>
                <td width="40%"><xsl:for-each select="ancestor::*[count(ancestor::*) &gt; 2]"><xsl:value-of select="name()" /> / </xsl:for-each><xsl:value-of select="name()" /></td>
                <td><xsl:call-template name="wiersze"><xsl:with-param name="tekst" select="@val" /></xsl:call-template></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>

  <!-- Podziały wierszy w wartości (PobierzPDF zamienia je na <br>) jako podziały wierszy wydruku. -->
  <xsl:template name="wiersze">
    <xsl:param name="tekst" />
    <xsl:choose>
      <xsl:when test="contains($tekst, '&lt;br&gt;')">
        <xsl:value-of select="substring-before($tekst, '&lt;br&gt;')" /><br />
        <xsl:call-template name="wiersze"><xsl:with-param name="tekst" select="substring-after($tekst, '&lt;br&gt;')" /></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$tekst" /></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
