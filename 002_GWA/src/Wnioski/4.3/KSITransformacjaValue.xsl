<?xml version="1.0" encoding="utf-8"?>
<!-- Część KSI do pliku _ksi.xml: wartość atrybutu val staje się treścią elementu, pozostałe atrybuty są pomijane.
     Wynik zaczyna się deklaracją XML: konwerter odcina tekst do pierwszego znaku '>' i otacza resztę elementem Dokumenty. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="no" indent="no" encoding="utf-8" />

  <xsl:template match="*">
    <xsl:element name="{local-name()}">
      <xsl:value-of select="@val" />
      <xsl:apply-templates select="*" />
    </xsl:element>
  </xsl:template>
</xsl:stylesheet>
