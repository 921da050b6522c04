<?xml version="1.0" encoding="utf-8"?>
<!-- Szablon edycji wniosku: pasek zakładek i pola zakładki wskazanej parametrem mode.
     Pola: name/id = @id elementu ($1, $2, ...), value = @val; strona odsyła je do Generator.UpdateXml.
     Wynik jest parsowany jako XML, więc elementy inne niż input zawsze mają treść. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no" encoding="utf-8" />

  <xsl:param name="mode" select="'divTableTitle'" />
  <xsl:param name="PicturePath" />
  <xsl:param name="PictureURL" />
  <xsl:param name="CommonResourcePath" />
  <xsl:param name="GenVersion" />
  <xsl:param name="HeaderMsg" />
  <xsl:param name="IloscZnakowCzesc3" select="'20000'" />

  <xsl:variable name="W" select="/Dokumenty/Wniosek" />
  <xsl:variable name="S" select="/Dokumenty/Slowniki" />
  <xsl:variable name="SZB" select="'Wniosek/SzczegolowyBudzetProjektu/Kategoria'" />

  <xsl:template match="/">
    <root>
      <link rel="stylesheet" type="text/css" href="{$CommonResourcePath}/styles.css" />
      <div class="zakladki">
        <xsl:call-template name="zakladka"><xsl:with-param name="id" select="'divTableTitle'" /><xsl:with-param name="nazwa" select="'Strona tytułowa'" /></xsl:call-template>
        <xsl:call-template name="zakladka"><xsl:with-param name="id" select="'divTableInformacjeOProjekcie'" /><xsl:with-param name="nazwa" select="'I. Informacje o projekcie'" /></xsl:call-template>
        <xsl:call-template name="zakladka"><xsl:with-param name="id" select="'divTableBeneficjent'" /><xsl:with-param name="nazwa" select="'II. Projektodawca'" /></xsl:call-template>
        <xsl:call-template name="zakladka"><xsl:with-param name="id" select="'divTableCharakterystykaProjektu'" /><xsl:with-param name="nazwa" select="'III. Charakterystyka projektu'" /></xsl:call-template>
        <xsl:call-template name="zakladka"><xsl:with-param name="id" select="'divTableSzczegolowyBudzetProjektu'" /><xsl:with-param name="nazwa" select="'IV. Szczegółowy budżet'" /></xsl:call-template>
        <xsl:call-template name="zakladka"><xsl:with-param name="id" select="'divTableBudzetProjektu'" /><xsl:with-param name="nazwa" select="'IV. Budżet projektu'" /></xsl:call-template>
        <xsl:call-template name="zakladka"><xsl:with-param name="id" select="'divTableHarmonogramRealizacjiProjektu'" /><xsl:with-param name="nazwa" select="'V. Harmonogram'" /></xsl:call-template>
        <xsl:call-template name="zakladka"><xsl:with-param name="id" select="'divTableOswiadczenia'" /><xsl:with-param name="nazwa" select="'VI. Oświadczenia'" /></xsl:call-template>
      </div>
      <xsl:apply-templates select="/Dokumenty/ListaBledow[Blad]" />
      <xsl:if test="$mode != 'uploadPanel' and $mode != 'csvImportPanel'">
      <div class="zakladka" id="{$mode}">
        <xsl:choose>
          <xsl:when test="$mode = 'divTableTitle'"><xsl:call-template name="stronaTytulowa" /></xsl:when>
          <xsl:when test="$mode = 'divTableInformacjeOProjekcie'"><xsl:call-template name="informacjeOProjekcie" /></xsl:when>
          <xsl:when test="$mode = 'divTableBeneficjent'"><xsl:call-template name="beneficjent" /></xsl:when>
          <xsl:when test="$mode = 'divTableCharakterystykaProjektu'"><xsl:call-template name="charakterystyka" /></xsl:when>
          <xsl:when test="$mode = 'divTableSzczegolowyBudzetProjektu'"><xsl:call-template name="szczegolowyBudzet" /></xsl:when>
          <xsl:when test="$mode = 'divTableBudzetProjektu'"><xsl:call-template name="budzet" /></xsl:when>
          <xsl:when test="$mode = 'divTableHarmonogramRealizacjiProjektu'"><xsl:call-template name="harmonogram" /></xsl:when>
          <xsl:when test="$mode = 'divTableOswiadczenia'"><xsl:call-template name="oswiadczenia" /></xsl:when>
          <xsl:when test="$mode = 'divTableKSIFormat'"><xsl:call-template name="ksi" /></xsl:when>
          <xsl:otherwise><xsl:text> </xsl:text></xsl:otherwise>
        </xsl:choose>
      </div>
      </xsl:if>
    </root>
  </xsl:template>

  <xsl:template name="zakladka">
    <xsl:param name="id" />
    <xsl:param name="nazwa" />
    <a href="javascript:void(0);" id="tab_{$id}" onclick="return pokazZakladke('{$id}');">
      <xsl:attribute name="class">zakladka<xsl:if test="$id = $mode"> aktywna</xsl:if></xsl:attribute>
      <xsl:value-of select="$nazwa" />
    </a>
  </xsl:template>

  <xsl:template match="ListaBledow">
    <div class="bledy">
      <b>Wniosek zawiera błędy:</b>
      <ul>
        <xsl:for-each select="Blad">
          <li><a href="javascript:void(0);" onclick="return pokazZakladke('{@inDiv}');"><xsl:value-of select="@opisPola" /></a>: <xsl:value-of select="@opisBledu" /></li>
        </xsl:for-each>
      </ul>
    </div>
  </xsl:template>

  <!-- ===== część KSI (tryb KSI: KSIGenerator.aspx, przycisk „Część KSI”) ===== -->

  <!-- Dane wniosku przeliczone do części KSI (Wniosek/KSIInfo/Wniosek) przy każdym poleceniu wysłanym z tej zakładki;
       numer wniosku, data przyjęcia i kod kraju (NIP spoza Polski) są wpisywane tutaj. -->
  <xsl:template name="ksi">
    <xsl:variable name="k" select="$W/KSIInfo/Wniosek" />
    <h3>Część KSI wniosku</h3>
    <xsl:choose>
      <xsl:when test="not($k)"><p>Część KSI zostanie przygotowana po wybraniu przycisku „Część KSI”.</p></xsl:when>
      <xsl:otherwise>
        <p>Dane wniosku przygotowane do przekazania do KSI. Numer wniosku i datę przyjęcia wpisuje instytucja. <a href="Pages/KSIPomoc.aspx" target="_blank">Pomoc KSI (PDF)</a></p>
        <h4>Nagłówek</h4>
        <table class="pola">
          <xsl:call-template name="wierszWyboru"><xsl:with-param name="n" select="$k/Naglowek/NumerWniosku/Region" /><xsl:with-param name="etykieta" select="'Numer wniosku: województwo'" /><xsl:with-param name="opcje" select="$S/Wojewodztwa/Wojewodztwo" /></xsl:call-template>
          <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Naglowek/NumerWniosku/Kod" /><xsl:with-param name="etykieta" select="'Numer wniosku: kod'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
          <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Naglowek/NumerWniosku/Rok" /><xsl:with-param name="etykieta" select="'Numer wniosku: rok (rr)'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
          <xsl:call-template name="ksiPole"><xsl:with-param name="n" select="$k/Naglowek/NumerWniosku/Priorytet" /><xsl:with-param name="etykieta" select="'Numer wniosku: priorytet'" /></xsl:call-template>
          <xsl:call-template name="ksiPole"><xsl:with-param name="n" select="$k/Naglowek/LokalnyIdWniosku" /><xsl:with-param name="etykieta" select="'Lokalny identyfikator wniosku'" /></xsl:call-template>
          <xsl:call-template name="ksiPole">
            <xsl:with-param name="n" select="$k/Naglowek/IdInstytucji" /><xsl:with-param name="etykieta" select="'Instytucja'" />
            <xsl:with-param name="opis">
              <xsl:choose>
                <xsl:when test="$k/Naglowek/IdInstytucji/@val != ''"><xsl:value-of select="$S/KSIInstytucje/Instytucja[@id = $k/Naglowek/IdInstytucji/@val]/@val" /></xsl:when>
                <xsl:otherwise>brak instytucji „<xsl:value-of select="$W/DaneProjektu/Instytucja/@val" />” w słowniku KSI</xsl:otherwise>
              </xsl:choose>
            </xsl:with-param>
          </xsl:call-template>
          <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Naglowek/DataPrzyjecia" /><xsl:with-param name="etykieta" select="'Data przyjęcia wniosku'" /><xsl:with-param name="typ" select="'data'" /></xsl:call-template>
        </table>
        <h4>Dane projektu</h4>
        <table class="pola">
          <xsl:for-each select="$k/DaneProjektu/*[name() != 'TypProjektu']">
            <xsl:call-template name="ksiPole"><xsl:with-param name="n" select="." /><xsl:with-param name="etykieta" select="name()" /></xsl:call-template>
          </xsl:for-each>
          <xsl:call-template name="ksiPole"><xsl:with-param name="n" select="$k/MiejscaRealProjektu/CalyKraj" /><xsl:with-param name="etykieta" select="'CalyKraj'" /></xsl:call-template>
          <xsl:for-each select="$k/KlasyfikacjaProjektu/*">
            <xsl:call-template name="ksiPole"><xsl:with-param name="n" select="." /><xsl:with-param name="etykieta" select="name()" /></xsl:call-template>
          </xsl:for-each>
        </table>
        <xsl:if test="$k/MiejscaRealProjektu/Miejsce">
          <h4>Miejsca realizacji projektu</h4>
          <table class="lista">
            <tr><th>Województwo</th><th>Powiat</th><th>Gmina</th></tr>
            <xsl:for-each select="$k/MiejscaRealProjektu/Miejsce">
              <tr>
                <td><input type="text" readonly="readonly" class="odczyt" id="{Wojewodztwo/@id}" value="{Wojewodztwo/@val}" size="4" /><xsl:text> </xsl:text><xsl:value-of select="$S/Wojewodztwa/Wojewodztwo[@id = current()/Wojewodztwo/@val]/@val" /></td>
                <td><input type="text" readonly="readonly" class="odczyt" id="{Powiat/@id}" value="{Powiat/@val}" size="20" /></td>
                <td><input type="text" readonly="readonly" class="odczyt" id="{Gmina/@id}" value="{Gmina/@val}" size="20" /></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:if>
        <h4>Beneficjent</h4>
        <table class="pola">
          <xsl:call-template name="ksiPole"><xsl:with-param name="n" select="$k/Beneficjent/NIP" /><xsl:with-param name="etykieta" select="'NIP'" /></xsl:call-template>
          <xsl:choose>
            <xsl:when test="$W/Beneficjent/PolskiNip/@val = 'T'"><xsl:call-template name="ksiPole"><xsl:with-param name="n" select="$k/Beneficjent/KodKraju" /><xsl:with-param name="etykieta" select="'KodKraju'" /></xsl:call-template></xsl:when>
            <xsl:otherwise><xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Beneficjent/KodKraju" /><xsl:with-param name="etykieta" select="'KodKraju (kraj nadania NIP)'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template></xsl:otherwise>
          </xsl:choose>
          <xsl:for-each select="$k/Beneficjent/Nazwa | $k/Beneficjent/FormaPrawna | $k/Beneficjent/Adres/*">
            <xsl:call-template name="ksiPole"><xsl:with-param name="n" select="." /><xsl:with-param name="etykieta" select="name()" /></xsl:call-template>
          </xsl:for-each>
        </table>
        <p>
          <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Sprawdź część KSI'" /><xsl:with-param name="akcja" select="'InvokeMethod(&quot;KSI_Validate&quot;); sendCommand(&quot;&quot;, &quot;&quot;); return false;'" /></xsl:call-template>
          <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Zapisz część KSI (XML)'" /><xsl:with-param name="akcja" select="'InvokeMethod(&quot;KSI_ZapiszXML&quot;); sendCommand(&quot;&quot;, &quot;&quot;); return false;'" /></xsl:call-template>
          <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Zapisz wniosek z częścią KSI'" /><xsl:with-param name="akcja" select="'InvokeMethod(&quot;KSI_ZapiszWszystko&quot;); sendCommand(&quot;&quot;, &quot;&quot;); return false;'" /></xsl:call-template>
        </p>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Wiersz pola części KSI tylko do odczytu (wartość wyliczona z wniosku); opis obok pola. -->
  <xsl:template name="ksiPole">
    <xsl:param name="n" />
    <xsl:param name="etykieta" />
    <xsl:param name="opis" select="''" />
    <tr>
      <th><xsl:value-of select="$etykieta" /></th>
      <td><input type="text" readonly="readonly" class="odczyt" id="{$n/@id}" value="{$n/@val}" size="60" /><xsl:if test="string($opis) != ''"><xsl:text> </xsl:text><xsl:value-of select="$opis" /></xsl:if></td>
    </tr>
  </xsl:template>

  <!-- ===== pola ===== -->

  <!-- Znak pomocy kontekstowej pola lub części wniosku o identyfikatorze pomoc. -->
  <xsl:template name="znakPomocy">
    <xsl:param name="pomoc" />
    <a class="pomoc" href="javascript:void(0);" onclick="return pokazPomoc('{$pomoc}');">?</a>
  </xsl:template>

  <!-- Wiersz tabeli pól: etykieta, znak pomocy i pole elementu n. -->
  <xsl:template name="pole">
    <xsl:param name="n" />
    <xsl:param name="etykieta" />
    <xsl:param name="typ" select="'tekst'" />
    <xsl:param name="pomoc" select="local-name($n)" />
    <tr>
      <th>
        <xsl:value-of select="$etykieta" />
        <xsl:if test="$pomoc != ''"><xsl:text> </xsl:text><xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="$pomoc" /></xsl:call-template></xsl:if>
      </th>
      <td>
        <xsl:apply-templates select="$n" mode="pole"><xsl:with-param name="typ" select="$typ" /></xsl:apply-templates>
        <xsl:if test="not($n)">&#160;</xsl:if>
      </td>
    </tr>
  </xsl:template>

  <xsl:template match="*" mode="pole">
    <xsl:param name="typ" select="'tekst'" />
    <xsl:choose>
      <xsl:when test="@readonly = '1' or $typ = 'odczyt'">
        <input type="text" readonly="readonly" class="odczyt" id="{@id}" value="{@val}" size="10" />
      </xsl:when>
      <xsl:when test="$typ = 'tn'">
        <select name="{@id}" id="{@id}">
          <option value="T"><xsl:if test="@val = 'T'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>TAK</option>
          <option value="N"><xsl:if test="@val != 'T'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>NIE</option>
        </select>
      </xsl:when>
      <xsl:when test="$typ = 'tnOdswiez'">
        <xsl:variable name="metoda">
          <xsl:choose>
            <xsl:when test="local-name() = 'CalyKraj'">UsunRegiony</xsl:when>
            <xsl:when test="local-name() = 'CzyPartnerzy'">UsunPartnerow</xsl:when>
            <xsl:when test="local-name() = 'ProjektZKomponentemPonadnarodowym'">DodajZadanieWspolpracyPonadnarodowej</xsl:when>
          </xsl:choose>
        </xsl:variable>
        <xsl:variable name="wartosc"><xsl:if test="local-name() = 'ProjektZKomponentemPonadnarodowym'">T</xsl:if></xsl:variable>
        <select name="{@id}" id="{@id}" onchange="odswiez(this, '{$metoda}', '{$wartosc}');">
          <option value="T"><xsl:if test="@val = 'T'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>TAK</option>
          <option value="N"><xsl:if test="@val != 'T'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>NIE</option>
        </select>
      </xsl:when>
      <xsl:when test="$typ = 'opis'">
        <textarea name="{@id}" id="{@id}" rows="6" cols="90"><xsl:text>&#10;</xsl:text><xsl:value-of select="@val" /></textarea>
      </xsl:when>
      <xsl:when test="$typ = 'data' or $typ = 'okres'">
        <input type="text" name="{@id}" id="{@id}" value="{@val}" size="10" onchange="sprawdzDate(this, {$typ = 'okres'});" />
        <input type="button" class="kalendarz" value="..." title="Wybierz datę" onclick="Calendar.setup({{inputField: '{@id}', ifFormat: '%d.%m.%Y', button: this}}); return false;" />
      </xsl:when>
      <xsl:when test="$typ = 'liczba'">
        <input type="text" name="{@id}" id="{@id}" value="{@val}" size="8" class="liczba" onchange="sprawdzLiczbe(this, true);" />
      </xsl:when>
      <xsl:when test="$typ = 'kwota'">
        <input type="text" name="{@id}" id="{@id}" value="{@val}" size="10" class="liczba" onchange="sprawdzLiczbe(this, false);" />
      </xsl:when>
      <xsl:when test="$typ = 'krotkie'">
        <input type="text" name="{@id}" id="{@id}" value="{@val}" size="12" />
      </xsl:when>
      <xsl:otherwise>
        <input type="text" name="{@id}" id="{@id}" value="{@val}" size="80" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Lista wyboru ze słownika: wartością jest @id (albo @val, gdy poNazwie). -->
  <xsl:template name="wybor">
    <xsl:param name="n" />
    <xsl:param name="opcje" />
    <xsl:param name="poNazwie" select="false()" />
    <xsl:param name="odswiez" select="false()" />
    <select name="{$n/@id}" id="{$n/@id}">
      <xsl:if test="$odswiez"><xsl:attribute name="onchange">odswiez(this);</xsl:attribute></xsl:if>
      <option value="">-- wybierz --</option>
      <xsl:for-each select="$opcje">
        <xsl:variable name="v">
          <xsl:choose>
            <xsl:when test="$poNazwie"><xsl:value-of select="@val" /></xsl:when>
            <xsl:otherwise><xsl:value-of select="@id" /></xsl:otherwise>
          </xsl:choose>
        </xsl:variable>
        <option value="{$v}"><xsl:if test="$v = $n/@val"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if><xsl:value-of select="@val" /></option>
      </xsl:for-each>
    </select>
  </xsl:template>

  <xsl:template name="wierszWyboru">
    <xsl:param name="n" />
    <xsl:param name="etykieta" />
    <xsl:param name="opcje" />
    <xsl:param name="pomoc" select="local-name($n)" />
    <xsl:param name="odswiez" select="false()" />
    <tr>
      <th><xsl:value-of select="$etykieta" /><xsl:if test="$pomoc != ''"><xsl:text> </xsl:text><xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="$pomoc" /></xsl:call-template></xsl:if></th>
      <td><xsl:call-template name="wybor"><xsl:with-param name="n" select="$n" /><xsl:with-param name="opcje" select="$opcje" /><xsl:with-param name="odswiez" select="$odswiez" /></xsl:call-template></td>
    </tr>
  </xsl:template>

  <!-- Zwija (v="0") albo rozwija element xpath: polecenie "command" ustawia atrybut v. -->
  <xsl:template name="zwijanie">
    <xsl:param name="xpath" />
    <xsl:param name="v" select="@v" />
    <xsl:choose>
      <xsl:when test="$v = '0'"><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Rozwiń'" /><xsl:with-param name="akcja" select="concat('return zwinZadanie(&quot;', $xpath, '&quot;, &quot;1&quot;);')" /></xsl:call-template></xsl:when>
      <xsl:otherwise><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Zwiń'" /><xsl:with-param name="akcja" select="concat('return zwinZadanie(&quot;', $xpath, '&quot;, &quot;0&quot;);')" /></xsl:call-template></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="przycisk">
    <xsl:param name="tekst" />
    <xsl:param name="akcja" />
    <input type="button" value="{$tekst}" onclick="{$akcja}" />
  </xsl:template>

  <!-- ===== strona tytułowa ===== -->

  <xsl:template name="stronaTytulowa">
    <div class="tytulowa">
      <img src="{$PictureURL}/logo.png" alt="" />
      <h2>Wniosek o dofinansowanie projektu</h2>
      <p>Wersja wniosku: <b class="wersja"><xsl:value-of select="$W/NumerWersji/@val" /></b> (generator <xsl:value-of select="$GenVersion" />)</p>
    </div>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$W/DaneProjektu/Instytucja" /><xsl:with-param name="etykieta" select="'Instytucja, w której wniosek zostanie złożony'" /><xsl:with-param name="pomoc" select="'Instytucja'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$W/DaneProjektu/NumerKonkursu" /><xsl:with-param name="etykieta" select="'Numer konkursu'" /><xsl:with-param name="pomoc" select="'NumerKonkursu'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$W/DaneProjektu/TytulProjektu" /><xsl:with-param name="etykieta" select="'Tytuł projektu'" /><xsl:with-param name="pomoc" select="'TytulProjektu'" /></xsl:call-template>
    </table>
  </xsl:template>

  <!-- ===== I. informacje o projekcie ===== -->

  <xsl:template name="informacjeOProjekcie">
    <xsl:variable name="d" select="$W/DaneProjektu" />
    <xsl:variable name="priorytet" select="$S/Priorytety/Priorytet[@id = $d/NumerINazwaPriorytetu/@val]" />
    <xsl:variable name="dzialanie" select="$priorytet/Dzialanie[@id = $d/NumerINazwaDzialania/@val]" />
    <h3>I. Informacje o projekcie</h3>
    <table class="pola">
      <xsl:call-template name="wierszWyboru"><xsl:with-param name="n" select="$d/NumerINazwaPriorytetu" /><xsl:with-param name="etykieta" select="'1.1 Priorytet'" /><xsl:with-param name="opcje" select="$S/Priorytety/Priorytet" /><xsl:with-param name="pomoc" select="'NumerINazwaPriorytetu'" /><xsl:with-param name="odswiez" select="true()" /></xsl:call-template>
      <xsl:call-template name="wierszWyboru"><xsl:with-param name="n" select="$d/NumerINazwaDzialania" /><xsl:with-param name="etykieta" select="'1.2 Działanie'" /><xsl:with-param name="opcje" select="$priorytet/Dzialanie" /><xsl:with-param name="pomoc" select="'NumerINazwaDzialania'" /><xsl:with-param name="odswiez" select="true()" /></xsl:call-template>
      <xsl:call-template name="wierszWyboru"><xsl:with-param name="n" select="$d/Poddzialanie" /><xsl:with-param name="etykieta" select="'1.3 Poddziałanie'" /><xsl:with-param name="opcje" select="$dzialanie/Poddzialanie" /><xsl:with-param name="pomoc" select="'Poddzialanie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/CalyKraj" /><xsl:with-param name="etykieta" select="'1.4 Projekt realizowany na terenie całego kraju'" /><xsl:with-param name="typ" select="'tnOdswiez'" /><xsl:with-param name="pomoc" select="'Miejsce'" /></xsl:call-template>
    </table>
    <xsl:if test="$d/CalyKraj/@val != 'T'">
      <h4>1.5 Obszar realizacji projektu</h4>
      <table class="lista">
        <tr><th>Województwo</th><th>Powiat</th><th>Gmina</th><th>&#160;</th></tr>
        <xsl:for-each select="$d/Miejsce[not(@break = '1')]">
          <tr>
            <td><xsl:call-template name="wybor"><xsl:with-param name="n" select="Wojewodztwo" /><xsl:with-param name="opcje" select="$S/Wojewodztwa/Wojewodztwo" /><xsl:with-param name="poNazwie" select="true()" /></xsl:call-template></td>
            <td><xsl:apply-templates select="Powiat" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
            <td><xsl:apply-templates select="Gmina" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
            <td><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Usuń'" /><xsl:with-param name="akcja" select="concat('return usunWiersz(&quot;Wniosek/DaneProjektu/Miejsce&quot;, ', count(preceding-sibling::Miejsce) + 1, ');')" /></xsl:call-template></td>
          </tr>
        </xsl:for-each>
      </table>
      <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Dodaj obszar'" /><xsl:with-param name="akcja" select="'return dodajWiersz(&quot;Wniosek/DaneProjektu/Miejsce&quot;);'" /></xsl:call-template>
    </xsl:if>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/OkresRealizacjiProjektu/DataOd" /><xsl:with-param name="etykieta" select="'1.6 Okres realizacji projektu: od'" /><xsl:with-param name="typ" select="'okres'" /><xsl:with-param name="pomoc" select="'OkresRealizacjiProjektu'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/OkresRealizacjiProjektu/DataDo" /><xsl:with-param name="etykieta" select="'do'" /><xsl:with-param name="typ" select="'okres'" /><xsl:with-param name="pomoc" select="'OkresRealizacjiProjektu'" /></xsl:call-template>
      <tr><th>&#160;</th><td><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Utwórz tabele budżetu i harmonogramu'" /><xsl:with-param name="akcja" select="'return utworzTabele();'" /></xsl:call-template></td></tr>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/ProjektPonadnarodowy" /><xsl:with-param name="etykieta" select="'1.7 Projekt ponadnarodowy'" /><xsl:with-param name="typ" select="'tn'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/ProjektZKomponentemPonadnarodowym" /><xsl:with-param name="etykieta" select="'1.8 Projekt z komponentem ponadnarodowym'" /><xsl:with-param name="typ" select="'tnOdswiez'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/ProjektInnowacyjny" /><xsl:with-param name="etykieta" select="'1.9 Projekt innowacyjny'" /><xsl:with-param name="typ" select="'tn'" /></xsl:call-template>
    </table>
  </xsl:template>

  <!-- ===== II. projektodawca ===== -->

  <xsl:template name="beneficjent">
    <xsl:variable name="b" select="$W/Beneficjent" />
    <h3>II. Projektodawca</h3>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/NazwaProjektodawcy" /><xsl:with-param name="etykieta" select="'2.1 Nazwa projektodawcy'" /><xsl:with-param name="pomoc" select="'NazwaProjektodawcy'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/StatusPrawny" /><xsl:with-param name="etykieta" select="'2.2 Status prawny'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Nip" /><xsl:with-param name="etykieta" select="'2.3 NIP'" /><xsl:with-param name="typ" select="'krotkie'" /><xsl:with-param name="pomoc" select="'Nip'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/PolskiNip" /><xsl:with-param name="etykieta" select="'NIP nadany w Polsce'" /><xsl:with-param name="typ" select="'tn'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Regon" /><xsl:with-param name="etykieta" select="'2.4 REGON'" /><xsl:with-param name="typ" select="'krotkie'" /><xsl:with-param name="pomoc" select="'Regon'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Regon/NieDotyczy" /><xsl:with-param name="etykieta" select="'REGON nie dotyczy'" /><xsl:with-param name="typ" select="'tn'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Adres/Ulica" /><xsl:with-param name="etykieta" select="'2.5 Adres siedziby: ulica'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Adres/NrDomu" /><xsl:with-param name="etykieta" select="'nr domu'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Adres/NrLokalu" /><xsl:with-param name="etykieta" select="'nr lokalu'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/KodPocztowy | $b/Adres/KodPocztowy" /><xsl:with-param name="etykieta" select="'kod pocztowy'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Adres/Miejscowosc" /><xsl:with-param name="etykieta" select="'miejscowość'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Adres/Telefon" /><xsl:with-param name="etykieta" select="'telefon'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/Adres/Fax" /><xsl:with-param name="etykieta" select="'faks'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/AdresPocztyElektronicznej" /><xsl:with-param name="etykieta" select="'adres poczty elektronicznej'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/AdresStronyWww" /><xsl:with-param name="etykieta" select="'adres strony internetowej'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/OsobaUprawniona" /><xsl:with-param name="etykieta" select="'2.6 Osoba uprawniona do podejmowania decyzji wiążących'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/OsobaDoKontaktow/ImieNazwisko" /><xsl:with-param name="etykieta" select="'2.7 Osoba do kontaktów: imię i nazwisko'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/OsobaDoKontaktow/Telefon" /><xsl:with-param name="etykieta" select="'telefon'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/OsobaDoKontaktow/AdresPocztyElektronicznej" /><xsl:with-param name="etykieta" select="'adres poczty elektronicznej'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/OsobaDoKontaktow/AdresPocztyElektronicznej/NieDotyczy" /><xsl:with-param name="etykieta" select="'adres poczty elektronicznej nie dotyczy'" /><xsl:with-param name="typ" select="'tn'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/CzyPartnerzy" /><xsl:with-param name="etykieta" select="'2.8 Projekt realizowany w partnerstwie'" /><xsl:with-param name="typ" select="'tnOdswiez'" /><xsl:with-param name="pomoc" select="'CzyPartnerzy'" /></xsl:call-template>
    </table>
    <xsl:if test="$b/CzyPartnerzy/@val = 'T'">
      <h4>Partnerzy</h4>
      <table class="lista">
        <tr><th>Nazwa partnera</th><th>Adres</th><th>&#160;</th></tr>
        <xsl:for-each select="$b/Partnerzy[not(@break = '1')]">
          <tr>
            <td><xsl:apply-templates select="Nazwa" mode="pole" /></td>
            <td><xsl:apply-templates select="Adres" mode="pole" /></td>
            <td><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Usuń'" /><xsl:with-param name="akcja" select="concat('return usunWiersz(&quot;Wniosek/Beneficjent/Partnerzy&quot;, ', count(preceding-sibling::Partnerzy) + 1, ');')" /></xsl:call-template></td>
          </tr>
        </xsl:for-each>
      </table>
      <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Dodaj partnera'" /><xsl:with-param name="akcja" select="'return dodajWiersz(&quot;Wniosek/Beneficjent/Partnerzy&quot;);'" /></xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- ===== III. charakterystyka projektu ===== -->

  <xsl:template name="charakterystyka">
    <xsl:variable name="k" select="$W/KlasyfikacjaProjektu" />
    <h3>III. Charakterystyka projektu</h3>
    <p>Liczba znaków części III: <b><xsl:value-of select="string-length(concat($k/CelProjektu/@val, $k/GrupyDocelowe/@val, $k/Dzialania/@val, $k/Rezultaty/@val, $k/PotencjalProjektodawcy/@val))" /></b> (limit <xsl:value-of select="$IloscZnakowCzesc3" />)</p>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/CelProjektu" /><xsl:with-param name="etykieta" select="'3.1 Cel projektu'" /><xsl:with-param name="typ" select="'opis'" /><xsl:with-param name="pomoc" select="'CelProjektu'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/GrupyDocelowe" /><xsl:with-param name="etykieta" select="'3.2 Grupy docelowe'" /><xsl:with-param name="typ" select="'opis'" /><xsl:with-param name="pomoc" select="'GrupyDocelowe'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Dzialania" /><xsl:with-param name="etykieta" select="'3.3 Działania'" /><xsl:with-param name="typ" select="'opis'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Rezultaty" /><xsl:with-param name="etykieta" select="'3.4 Rezultaty i produkty'" /><xsl:with-param name="typ" select="'opis'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/PotencjalProjektodawcy" /><xsl:with-param name="etykieta" select="'3.5 Potencjał projektodawcy'" /><xsl:with-param name="typ" select="'opis'" /></xsl:call-template>
    </table>
    <h4>3.6 Liczba uczestników projektu <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'Uczestnicy'" /></xsl:call-template></h4>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Bezrobotni" /><xsl:with-param name="etykieta" select="'Osoby bezrobotne'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymOsobyDlugotrwaleBezrobotne" /><xsl:with-param name="etykieta" select="'w tym osoby długotrwale bezrobotne'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/OsobyNieaktywneZawodowo" /><xsl:with-param name="etykieta" select="'Osoby nieaktywne zawodowo'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymOsobyUczaceLubKsztalcaceSie" /><xsl:with-param name="etykieta" select="'w tym osoby uczące się lub kształcące'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Zatrudnieni" /><xsl:with-param name="etykieta" select="'Osoby zatrudnione'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymRolnicy" /><xsl:with-param name="etykieta" select="'w tym rolnicy'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymSamozatrudnieni" /><xsl:with-param name="etykieta" select="'w tym samozatrudnieni'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymZatrudnieniWMikroprzedsiebiorstwach" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w mikroprzedsiębiorstwach'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymZatrudnieniWMalychPrzedsiebiorstwach" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w małych przedsiębiorstwach'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymZatrudnieniWSrednichPrzedsiebiorstwach" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w średnich przedsiębiorstwach'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymZatrudnieniWDuzychPrzedsiebiorstwach" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w dużych przedsiębiorstwach'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymZatrudnieniWAdministracjiPublicznej" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w administracji publicznej'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymZatrudnieniWOrganizacjachPozarzadowych" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w organizacjach pozarządowych'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymPracownicyWGorszymPolozeniu" /><xsl:with-param name="etykieta" select="'Osoby w szczególnej sytuacji: pracownicy w gorszym położeniu'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymCzlonkowieMniejszosciEtnicznychINarodowych" /><xsl:with-param name="etykieta" select="'członkowie mniejszości etnicznych i narodowych'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymMigranci" /><xsl:with-param name="etykieta" select="'migranci'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymOsobyNiepelnosprawne" /><xsl:with-param name="etykieta" select="'osoby niepełnosprawne'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/WTymOsobyZTerenowWiejskich" /><xsl:with-param name="etykieta" select="'osoby z terenów wiejskich'" /><xsl:with-param name="typ" select="'liczba'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$k/Ogolem" /><xsl:with-param name="etykieta" select="'Ogółem'" /><xsl:with-param name="typ" select="'odczyt'" /></xsl:call-template>
    </table>
  </xsl:template>

  <!-- ===== IV. szczegółowy budżet ===== -->

  <xsl:template name="szczegolowyBudzet">
    <xsl:variable name="b" select="$W/SzczegolowyBudzetProjektu" />
    <xsl:variable name="lata" select="$b/Kategoria[3]/Rok" />
    <h3>IV. Szczegółowy budżet projektu <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'SzczegolowyBudzetProjektu'" /></xsl:call-template></h3>
    <p>
      <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Dodaj zadanie'" /><xsl:with-param name="akcja" select="'return dodajZadanie();'" /></xsl:call-template>
      <xsl:text> </xsl:text>
      <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Przelicz budżet'" /><xsl:with-param name="akcja" select="'return przeliczBudzet();'" /></xsl:call-template>
    </p>
    <table class="budzet">
      <tr>
        <th rowspan="2">Nr</th><th rowspan="2">Zadanie / kategoria kosztu</th><th rowspan="2">J.m.</th><th rowspan="2">Cross-financing</th><th rowspan="2">Pomoc publiczna</th>
        <xsl:for-each select="$lata"><th colspan="3"><xsl:value-of select="@val" /></th></xsl:for-each>
        <th rowspan="2">Razem</th><th rowspan="2">&#160;</th>
      </tr>
      <tr><xsl:for-each select="$lata"><th>Ilość</th><th>Cena jedn.</th><th>Łącznie</th></xsl:for-each></tr>
      <xsl:for-each select="$b/Kategoria[position() &gt; 3]">
        <xsl:variable name="poz" select="count(preceding-sibling::Kategoria) + 1" />
        <xsl:choose>
          <xsl:when test="Kategoria/@desc = 'Zadanie'">
            <tr class="zadanie">
              <td>Zadanie <xsl:value-of select="@num" /></td>
              <td colspan="4"><xsl:apply-templates select="Kategoria" mode="pole" /></td>
              <xsl:for-each select="Rok"><td colspan="3"><xsl:apply-templates select="Suma" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td></xsl:for-each>
              <td><xsl:apply-templates select="Razem" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
              <td>
                <xsl:call-template name="zwijanie"><xsl:with-param name="xpath" select="concat($SZB, &quot;[@guid='&quot;, @guid, &quot;' and Kategoria/@desc='Zadanie']&quot;)" /></xsl:call-template>
                <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Dodaj koszt'" /><xsl:with-param name="akcja" select="concat('return dodajKoszt(&quot;', @guid, '&quot;);')" /></xsl:call-template>
                <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Usuń zadanie'" /><xsl:with-param name="akcja" select="concat('return usunZadanie(&quot;', @guid, '&quot;);')" /></xsl:call-template>
              </td>
            </tr>
          </xsl:when>
          <xsl:when test="@csvType = '2'">
            <xsl:if test="not(../Kategoria[@guid = current()/@guid and Kategoria/@desc = 'Zadanie']/@v = '0')">
            <tr class="koszt">
              <td><xsl:value-of select="@num" />&#160;</td>
              <td><xsl:apply-templates select="Kategoria" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
              <td><xsl:apply-templates select="JednostkaMiary" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
              <td><xsl:apply-templates select="CrossFinancing" mode="pole"><xsl:with-param name="typ" select="'tn'" /></xsl:apply-templates></td>
              <td><xsl:apply-templates select="PomocPubliczna" mode="pole"><xsl:with-param name="typ" select="'tn'" /></xsl:apply-templates></td>
              <xsl:for-each select="Rok">
                <td><xsl:apply-templates select="Ilosc" mode="pole"><xsl:with-param name="typ" select="'liczba'" /></xsl:apply-templates></td>
                <td><xsl:apply-templates select="CenaJednostkowa" mode="pole"><xsl:with-param name="typ" select="'kwota'" /></xsl:apply-templates></td>
                <td><xsl:apply-templates select="Lacznie" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
              </xsl:for-each>
              <td><xsl:apply-templates select="Razem" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
              <td><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Usuń koszt'" /><xsl:with-param name="akcja" select="concat('return usunKoszt(&quot;', $SZB, '&quot;, ', $poz, ');')" /></xsl:call-template></td>
            </tr>
            </xsl:if>
          </xsl:when>
          <xsl:otherwise>
            <tr class="suma">
              <td>&#160;</td>
              <td colspan="4">
                <xsl:choose>
                  <xsl:when test="Kategoria/@applyTo">jako % (<xsl:value-of select="Kategoria/@applyTo" />)</xsl:when>
                  <xsl:otherwise><xsl:value-of select="Kategoria/@val" /></xsl:otherwise>
                </xsl:choose>
              </td>
              <xsl:for-each select="Rok"><td colspan="3"><xsl:apply-templates select="Suma" mode="pole"><xsl:with-param name="typ" select="'kwota'" /></xsl:apply-templates></td></xsl:for-each>
              <td><xsl:apply-templates select="Razem" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
              <td>&#160;</td>
            </tr>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:for-each>
    </table>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/ZaliczycDoPomocyPublicznej" /><xsl:with-param name="etykieta" select="'Koszty pośrednie zaliczyć do pomocy publicznej'" /><xsl:with-param name="typ" select="'tn'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/LiczycProcentyKP" /><xsl:with-param name="etykieta" select="'Liczyć procent kosztów pośrednich rozliczanych ryczałtem'" /><xsl:with-param name="typ" select="'tn'" /></xsl:call-template>
    </table>
  </xsl:template>

  <!-- ===== IV. budżet projektu ===== -->

  <xsl:template name="budzet">
    <xsl:variable name="k" select="$W/BudzetProjektu/KategoriaWydatku" />
    <h3>IV. Budżet projektu <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'BudzetProjektu'" /></xsl:call-template></h3>
    <p><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Przelicz budżet'" /><xsl:with-param name="akcja" select="'return przeliczBudzet();'" /></xsl:call-template></p>
    <table class="budzet">
      <tr>
        <th>Kategoria</th>
        <xsl:for-each select="$k/Kategoria[2]/Rok"><th><xsl:value-of select="@val" /></th></xsl:for-each>
        <th>Ogółem</th>
      </tr>
      <xsl:for-each select="$k/Kategoria[position() &gt; 2]">
        <tr>
          <xsl:attribute name="class"><xsl:choose><xsl:when test="Kategoria/@desc = 'Zadanie'">zadanie</xsl:when><xsl:otherwise>suma</xsl:otherwise></xsl:choose></xsl:attribute>
          <td>
            <xsl:if test="Kategoria/@desc = 'Zadanie'">Zadanie <xsl:value-of select="@num" />: </xsl:if>
            <xsl:value-of select="Kategoria/@val" />&#160;
          </td>
          <xsl:for-each select="Rok"><td><xsl:apply-templates select="." mode="pole"><xsl:with-param name="typ" select="'kwota'" /></xsl:apply-templates></td></xsl:for-each>
          <td><xsl:apply-templates select="Ogolem" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
        </tr>
      </xsl:for-each>
    </table>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$W/BudzetProjektu/KosztNaUczestnika" /><xsl:with-param name="etykieta" select="'Koszt przypadający na jednego uczestnika'" /><xsl:with-param name="typ" select="'odczyt'" /></xsl:call-template>
    </table>
  </xsl:template>

  <!-- ===== V. harmonogram ===== -->

  <xsl:template name="harmonogram">
    <xsl:variable name="h" select="$W/HarmonogramRealizacjiProjektu/Harmonogram" />
    <xsl:variable name="n" select="$h/EtapHarmonogramu[2]" />
    <h3>V. Harmonogram realizacji projektu <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'Harmonogram'" /></xsl:call-template></h3>
    <xsl:if test="not($h/EtapHarmonogramu[position() &gt; 2])"><p>Zadania harmonogramu powstają po dodaniu zadań w szczegółowym budżecie projektu.</p></xsl:if>
    <table class="budzet harmonogram">
      <tr>
        <th rowspan="2">Zadanie / etap</th>
        <xsl:for-each select="$n/Etap[4]/Rok[position() &gt; 1]">
          <xsl:variable name="i" select="position() + 1" />
          <th colspan="{count(Okres)}"><xsl:value-of select="$n/Etap[2]/Rok[$i]/@val" />&#160;</th>
        </xsl:for-each>
        <th rowspan="2">&#160;</th>
      </tr>
      <tr>
        <xsl:for-each select="$n/Etap[4]/Rok[position() &gt; 1]">
          <xsl:variable name="i" select="position() + 1" />
          <xsl:for-each select="Okres">
            <xsl:variable name="j" select="position()" />
            <th>
              <xsl:choose>
                <xsl:when test="@val = '-' or @val = ''"><xsl:value-of select="$n/Etap[3]/Rok[$i]/Okres[$j]/@val" /></xsl:when>
                <xsl:otherwise><xsl:value-of select="@val" /></xsl:otherwise>
              </xsl:choose>
              <xsl:text> </xsl:text>
            </th>
          </xsl:for-each>
        </xsl:for-each>
      </tr>
      <xsl:for-each select="$h/EtapHarmonogramu[position() &gt; 2]">
        <xsl:variable name="eh" select="count(preceding-sibling::EtapHarmonogramu) + 1" />
        <xsl:variable name="guidZadania" select="@guidZadanie" />
        <xsl:for-each select="Etap[position() = 1 or not(../@v = '0')]">
          <tr>
            <xsl:choose>
              <xsl:when test="position() = 1">
                <xsl:attribute name="class">zadanie</xsl:attribute>
                <td>Zadanie <xsl:value-of select="@num" />: <xsl:value-of select="Opis/@val" />&#160;</td>
                <xsl:for-each select="Rok[position() &gt; 1]/Okres"><td>&#160;</td></xsl:for-each>
                <td>
                  <xsl:call-template name="zwijanie"><xsl:with-param name="xpath" select="concat('Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[', $eh, ']')" /><xsl:with-param name="v" select="../@v" /></xsl:call-template>
                  <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Dodaj etap'" /><xsl:with-param name="akcja" select="concat('return dodajEtap(&quot;', $guidZadania, '&quot;);')" /></xsl:call-template>
                </td>
              </xsl:when>
              <xsl:otherwise>
                <td><xsl:apply-templates select="Opis" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
                <xsl:for-each select="Rok[position() &gt; 1]/Okres">
                  <td>
                    <select name="{@id}" id="{@id}">
                      <option value="unchecked">&#160;</option>
                      <option value="checked"><xsl:if test="@val = 'checked'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>X</option>
                    </select>
                  </td>
                </xsl:for-each>
                <td><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Usuń etap'" /><xsl:with-param name="akcja" select="concat('return usunWiersz(&quot;Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[', $eh, ']/Etap&quot;, ', position(), ');')" /></xsl:call-template></td>
              </xsl:otherwise>
            </xsl:choose>
          </tr>
        </xsl:for-each>
      </xsl:for-each>
    </table>
  </xsl:template>

  <!-- ===== VI. oświadczenia ===== -->

  <xsl:template name="oswiadczenia">
    <xsl:variable name="o" select="$W/Oswiadczenie" />
    <h3>VI. Oświadczenia <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'Oswiadczenie'" /></xsl:call-template></h3>
    <p>Oświadczam, że informacje zawarte w niniejszym wniosku są zgodne z prawdą, a projekt będzie realizowany zgodnie z przepisami prawa i warunkami umowy o dofinansowanie.</p>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$o/Miejscowosc" /><xsl:with-param name="etykieta" select="'Miejscowość'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$o/Data" /><xsl:with-param name="etykieta" select="'Data'" /><xsl:with-param name="typ" select="'data'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$o/OsobaSkladajaca" /><xsl:with-param name="etykieta" select="'Osoba składająca wniosek'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$o/DataWplynieciaWniosku" /><xsl:with-param name="etykieta" select="'Data wpłynięcia wniosku (wypełnia instytucja)'" /><xsl:with-param name="typ" select="'data'" /></xsl:call-template>
    </table>
  </xsl:template>
</xsl:stylesheet>
