<?xml version="1.0" encoding="utf-8"?>
<!-- Szablon edycji wniosku 7.5: pasek zakładek i pola zakładki wskazanej parametrem mode, dla zakładek, których układ
     różni się od 4.3 (strona tytułowa i I, III, IV szczegółowy budżet, V harmonogram); zakładki II, VI, IV budżet i KSI
     rysuje szablon 4.3 (generatory.xml).
     Pola: name/id = @id elementu ($1, $2, ...), value = @val; strona odsyła je do Generator.UpdateXml.
     Polecenia idą przez sendCommand (txtAdd = add, txtAddMod = polecenie, txtNumRows = rows), jak w scripts/*.js.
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
  <xsl:variable name="K" select="$W/KlasyfikacjaProjektu" />
  <xsl:variable name="SZB" select="'Wniosek/SzczegolowyBudzetProjektu/Kategoria'" />
  <!-- cele szczegółowe projektu: opcje list celów w zadaniach i w ryzyku -->
  <xsl:variable name="celeSzczegolowe" select="$K/CeleProjektu/CelProjektu[@czyCelGlowny = 'N' and @val != '']" />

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
          <xsl:when test="$mode = 'divTableCharakterystykaProjektu'"><xsl:call-template name="charakterystyka" /></xsl:when>
          <xsl:when test="$mode = 'divTableSzczegolowyBudzetProjektu'"><xsl:call-template name="szczegolowyBudzet" /></xsl:when>
          <xsl:when test="$mode = 'divTableHarmonogramRealizacjiProjektu'"><xsl:call-template name="harmonogram" /></xsl:when>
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
    <xsl:param name="polecenie" select="''" />
    <xsl:param name="wartosc" select="''" />
    <tr>
      <th>
        <xsl:value-of select="$etykieta" />
        <xsl:if test="$pomoc != ''"><xsl:text> </xsl:text><xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="$pomoc" /></xsl:call-template></xsl:if>
      </th>
      <td>
        <xsl:apply-templates select="$n" mode="pole"><xsl:with-param name="typ" select="$typ" /><xsl:with-param name="polecenie" select="$polecenie" /><xsl:with-param name="wartosc" select="$wartosc" /></xsl:apply-templates>
        <xsl:if test="not($n)">&#160;</xsl:if>
      </td>
    </tr>
  </xsl:template>

  <!-- typ tnPolecenie: po zmianie strona wykonuje polecenie, gdy wartość zaczyna się od wartosc (pusta: zawsze);
       tnKoszty: polecenie dla TAK, wartosc dla NIE, potem przeliczenie budżetu; tnPrzelicz: zmiana przelicza budżet -->
  <xsl:template match="*" mode="pole">
    <xsl:param name="typ" select="'tekst'" />
    <xsl:param name="polecenie" select="''" />
    <xsl:param name="wartosc" select="''" />
    <xsl:choose>
      <xsl:when test="@readonly = '1' or $typ = 'odczyt'">
        <input type="text" readonly="readonly" class="odczyt" id="{@id}" value="{@val}" size="10" />
      </xsl:when>
      <xsl:when test="starts-with($typ, 'tn')">
        <select name="{@id}" id="{@id}">
          <xsl:choose>
            <xsl:when test="$typ = 'tnPrzelicz'"><xsl:attribute name="onchange">gwaPrzelicz = true;</xsl:attribute></xsl:when>
            <xsl:when test="$typ = 'tnKoszty'"><xsl:attribute name="onchange">return ustawienieKosztow(this, '<xsl:value-of select="$polecenie" />', '<xsl:value-of select="$wartosc" />');</xsl:attribute></xsl:when>
            <xsl:when test="$typ = 'tnOdswiez'"><xsl:attribute name="onchange">odswiez(this, '<xsl:if test="local-name() = 'CalyKraj'">UsunRegiony</xsl:if>', '');</xsl:attribute></xsl:when>
            <xsl:when test="$typ = 'tnPolecenie'"><xsl:attribute name="onchange">odswiezPoleceniem(this, '<xsl:value-of select="$polecenie" />', '<xsl:value-of select="$wartosc" />');</xsl:attribute></xsl:when>
          </xsl:choose>
          <option value="T"><xsl:if test="@val = 'T'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>TAK</option>
          <option value="N"><xsl:if test="@val != 'T'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>NIE</option>
        </select>
      </xsl:when>
      <xsl:when test="$typ = 'opis'">
        <textarea name="{@id}" id="{@id}" rows="4" cols="90"><xsl:text>&#10;</xsl:text><xsl:value-of select="@val" /></textarea>
      </xsl:when>
      <xsl:when test="$typ = 'data' or $typ = 'okres'">
        <input type="text" name="{@id}" id="{@id}" value="{@val}" size="10" onchange="sprawdzDate(this, {$typ = 'okres'});" />
        <input type="button" class="kalendarz" value="..." title="Wybierz datę" onclick="Calendar.setup({{inputField: '{@id}', ifFormat: '%d.%m.%Y', button: this}}); return false;" />
      </xsl:when>
      <xsl:when test="$typ = 'liczba'">
        <input type="text" name="{@id}" id="{@id}" value="{@val}" size="6" class="liczba" onchange="sprawdzLiczbe(this, true);" />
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

  <!-- Lista wyboru: wartością jest @id opcji (albo @val, gdy poNazwie); onchange: skrypt po zmianie. -->
  <xsl:template name="wybor">
    <xsl:param name="n" />
    <xsl:param name="opcje" />
    <xsl:param name="poNazwie" select="false()" />
    <xsl:param name="onchange" select="''" />
    <select name="{$n/@id}" id="{$n/@id}">
      <xsl:if test="$onchange != ''"><xsl:attribute name="onchange"><xsl:value-of select="$onchange" /></xsl:attribute></xsl:if>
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
    <xsl:param name="onchange" select="''" />
    <tr>
      <th><xsl:value-of select="$etykieta" /><xsl:if test="$pomoc != ''"><xsl:text> </xsl:text><xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="$pomoc" /></xsl:call-template></xsl:if></th>
      <td><xsl:call-template name="wybor"><xsl:with-param name="n" select="$n" /><xsl:with-param name="opcje" select="$opcje" /><xsl:with-param name="onchange" select="$onchange" /></xsl:call-template></td>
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

  <!-- Przycisk polecenia strony: polecenie(add, mod, rows[, pytanie]) ze scripts/inputXsltScripts.js. -->
  <xsl:template name="polecenie">
    <xsl:param name="tekst" />
    <xsl:param name="mod" />
    <xsl:param name="add" select="''" />
    <xsl:param name="rows" select="''" />
    <xsl:param name="pytanie" select="''" />
    <input type="button" value="{$tekst}" onclick="return polecenie('{$add}', '{$mod}', '{$rows}', '{$pytanie}');" />
  </xsl:template>

  <!-- Suma długości wartości (@val) węzłów n. -->
  <xsl:template name="liczbaZnakow">
    <xsl:param name="n" />
    <xsl:param name="suma" select="0" />
    <xsl:choose>
      <xsl:when test="$n">
        <xsl:call-template name="liczbaZnakow"><xsl:with-param name="n" select="$n[position() &gt; 1]" /><xsl:with-param name="suma" select="$suma + string-length($n[1]/@val)" /></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$suma" /></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- ===== strona tytułowa ===== -->

  <xsl:template name="stronaTytulowa">
    <div class="tytulowa">
      <img src="{$PictureURL}/logo.png" alt="" />
      <h2>Wniosek o dofinansowanie projektu</h2>
      <p>Wersja wniosku: <b class="wersja"><xsl:value-of select="$W/NumerWersji/@val" /></b> (generator <xsl:value-of select="$GenVersion" />)</p>
    </div>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$W/DaneProjektu/Instytucja" /><xsl:with-param name="etykieta" select="'Instytucja, w której wniosek zostanie złożony'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$W/DaneProjektu/NumerKonkursu" /><xsl:with-param name="etykieta" select="'Numer konkursu'" /><xsl:with-param name="typ" select="'krotkie'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$W/DaneProjektu/TytulProjektu" /><xsl:with-param name="etykieta" select="'Tytuł projektu'" /></xsl:call-template>
    </table>
  </xsl:template>

  <!-- ===== I. informacje o projekcie ===== -->

  <!-- Zmiana działania na 9.5 porządkuje wniosek (Wybrano95: bez komponentu ponadnarodowego, charakterystyka od nowa). -->
  <xsl:template name="informacjeOProjekcie">
    <xsl:variable name="d" select="$W/DaneProjektu" />
    <xsl:variable name="priorytet" select="$S/Priorytety/Priorytet[@id = $d/NumerINazwaPriorytetu/@val]" />
    <xsl:variable name="dzialanie" select="$priorytet/Dzialanie[@id = $d/NumerINazwaDzialania/@val]" />
    <h3>I. Informacje o projekcie</h3>
    <table class="pola">
      <xsl:call-template name="wierszWyboru"><xsl:with-param name="n" select="$d/NumerINazwaPriorytetu" /><xsl:with-param name="etykieta" select="'1.1 Priorytet'" /><xsl:with-param name="opcje" select="$S/Priorytety/Priorytet" /><xsl:with-param name="onchange" select="'odswiez(this);'" /></xsl:call-template>
      <xsl:call-template name="wierszWyboru"><xsl:with-param name="n" select="$d/NumerINazwaDzialania" /><xsl:with-param name="etykieta" select="'1.2 Działanie'" /><xsl:with-param name="opcje" select="$priorytet/Dzialanie" /><xsl:with-param name="onchange" select="'odswiezPoleceniem(this, &quot;Wybrano95&quot;, &quot;9.5&quot;);'" /></xsl:call-template>
      <xsl:call-template name="wierszWyboru"><xsl:with-param name="n" select="$d/Poddzialanie" /><xsl:with-param name="etykieta" select="'1.3 Poddziałanie'" /><xsl:with-param name="opcje" select="$dzialanie/Poddzialanie" /></xsl:call-template>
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
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/ProjektInnowacyjny" /><xsl:with-param name="etykieta" select="'1.7 Projekt innowacyjny'" /><xsl:with-param name="typ" select="'tnPolecenie'" /><xsl:with-param name="polecenie" select="'ZmianaProjektuInowacyjnego'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/ProjektPonadnarodowy" /><xsl:with-param name="etykieta" select="'1.8 Projekt ponadnarodowy'" /><xsl:with-param name="typ" select="'tn'" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$d/ProjektZKomponentemPonadnarodowym" /><xsl:with-param name="etykieta" select="'1.9 Projekt z komponentem ponadnarodowym'" /><xsl:with-param name="typ" select="'tnPolecenie'" /><xsl:with-param name="polecenie" select="'UsunKomponentemPonadnarodowym'" /><xsl:with-param name="wartosc" select="'N'" /></xsl:call-template>
    </table>
  </xsl:template>

  <!-- ===== III. charakterystyka projektu ===== -->

  <xsl:template name="charakterystyka">
    <xsl:variable name="znaki">
      <xsl:call-template name="liczbaZnakow">
        <xsl:with-param name="n" select="$K/CelProjektu | $K/GrupyDocelowe | $K/PotencjalProjektodawcy | $K/CeleProjektu/CelProjektu[@czyCelGlowny != 'Template'] | $K/CeleProjektu/CelProjektu[@czyCelGlowny != 'Template']/SzczegolyCelu/ZrodloWerfikacji | $K/Zadania/Zadanie[@rodzaj != 'Template']/OpisSzczegolowy | $K/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj != 'Template']/OpisWplywuRealizacji" />
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="znakiRyzyka">
      <xsl:call-template name="liczbaZnakow"><xsl:with-param name="n" select="$K/Ryzyko/CelSzczegolowy[@rodzaj != 'Template']/SytuacjeRyzyka/Sytuacja | $K/Ryzyko/CelSzczegolowy[@rodzaj != 'Template']/SytuacjeRyzyka/Sytuacja/*" /></xsl:call-template>
    </xsl:variable>
    <h3>III. Charakterystyka projektu</h3>
    <p>Liczba znaków części III: <b class="znaki"><xsl:value-of select="$znaki" /></b> (limit <xsl:value-of select="$IloscZnakowCzesc3" />); tabeli ryzyka: <b><xsl:value-of select="$znakiRyzyka" /></b> (limit 5000)</p>

    <h4>3.1 Cel główny i cele szczegółowe projektu <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'CelProjektu'" /></xsl:call-template></h4>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$K/CelProjektu" /><xsl:with-param name="etykieta" select="'3.1 Uzasadnienie i cel projektu'" /><xsl:with-param name="typ" select="'opis'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
    </table>
    <xsl:for-each select="$K/CeleProjektu/CelProjektu[@czyCelGlowny = 'T']">
      <table class="pola">
        <tr><th>3.1.1 Cel główny</th><td><xsl:apply-templates select="." mode="pole" /></td></tr>
      </table>
      <xsl:call-template name="wskazniki"><xsl:with-param name="cel" select="position()" /><xsl:with-param name="dodaj" select="'DodajWskaznik'" /><xsl:with-param name="usun" select="'UsunWskaznik'" /></xsl:call-template>
    </xsl:for-each>
    <h4>3.1.2 Cele szczegółowe</h4>
    <xsl:for-each select="$K/CeleProjektu/CelProjektu[@czyCelGlowny = 'N']">
      <table class="pola">
        <tr class="cel">
          <th>Cel szczegółowy <xsl:value-of select="position()" /></th>
          <td>
            <xsl:apply-templates select="." mode="pole" />
            <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Dodaj cel'" /><xsl:with-param name="mod" select="'DodajCel'" /><xsl:with-param name="rows" select="position()" /></xsl:call-template>
            <xsl:if test="last() &gt; 1"><xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Usuń cel'" /><xsl:with-param name="mod" select="'UsunCel'" /><xsl:with-param name="rows" select="position()" /><xsl:with-param name="pytanie" select="'Usunąć cel szczegółowy wraz z jego wskaźnikami?'" /></xsl:call-template></xsl:if>
          </td>
        </tr>
      </table>
      <xsl:call-template name="wskazniki"><xsl:with-param name="cel" select="position()" /><xsl:with-param name="dodaj" select="'DodajWskaznikSzczeg'" /><xsl:with-param name="usun" select="'UsunWskaznikSzczeg'" /></xsl:call-template>
    </xsl:for-each>

    <h4>3.2 Grupy docelowe <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'GrupyDocelowe'" /></xsl:call-template></h4>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$K/GrupyDocelowe" /><xsl:with-param name="etykieta" select="'3.2 Grupy docelowe'" /><xsl:with-param name="typ" select="'opis'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$K/EdycjaKolumnyO" /><xsl:with-param name="etykieta" select="'Kolumna „Ogółem” wpisywana (NIE: K + M)'" /><xsl:with-param name="typ" select="'tn'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
    </table>
    <h4>3.2.1 Liczba uczestników projektu <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'Uczestnicy'" /></xsl:call-template></h4>
    <table class="lista uczestnicy">
      <tr><th>Status</th><th>K</th><th>M</th><th>Ogółem</th></tr>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/Bezrobotni" /><xsl:with-param name="etykieta" select="'Osoby bezrobotne'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymOsobyDlugotrwaleBezrobotne" /><xsl:with-param name="etykieta" select="'w tym osoby długotrwale bezrobotne'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/OsobyNieaktywneZawodowo" /><xsl:with-param name="etykieta" select="'Osoby nieaktywne zawodowo'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymOsobyUczaceLubKsztalcaceSie" /><xsl:with-param name="etykieta" select="'w tym osoby uczące się lub kształcące'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/Zatrudnieni" /><xsl:with-param name="etykieta" select="'Osoby zatrudnione'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymRolnicy" /><xsl:with-param name="etykieta" select="'w tym rolnicy'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymSamozatrudnieni" /><xsl:with-param name="etykieta" select="'w tym samozatrudnieni'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymZatrudnieniWMikroprzedsiebiorstwach" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w mikroprzedsiębiorstwach'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymZatrudnieniWMalychPrzedsiebiorstwach" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w małych przedsiębiorstwach'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymZatrudnieniWSrednichPrzedsiebiorstwach" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w średnich przedsiębiorstwach'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymZatrudnieniWDuzychPrzedsiebiorstwach" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w dużych przedsiębiorstwach'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymZatrudnieniWAdministracjiPublicznej" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w administracji publicznej'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymZatrudnieniWOrganizacjachPozarzadowych" /><xsl:with-param name="etykieta" select="'w tym zatrudnieni w organizacjach pozarządowych'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymPracownicyWGorszymPolozeniu" /><xsl:with-param name="etykieta" select="'Osoby w szczególnej sytuacji: pracownicy w gorszym położeniu'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymCzlonkowieMniejszosciEtnicznychINarodowych" /><xsl:with-param name="etykieta" select="'członkowie mniejszości etnicznych i narodowych'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymMigranci" /><xsl:with-param name="etykieta" select="'migranci'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymOsobyNiepelnosprawne" /><xsl:with-param name="etykieta" select="'osoby niepełnosprawne'" /></xsl:call-template>
      <xsl:call-template name="uczestnicy"><xsl:with-param name="n" select="$K/WTymOsobyZTerenowWiejskich" /><xsl:with-param name="etykieta" select="'osoby z terenów wiejskich'" /></xsl:call-template>
      <tr class="suma"><td>Ogółem</td><xsl:for-each select="$K/Ogolem/*"><td><xsl:apply-templates select="." mode="pole" /></td></xsl:for-each></tr>
    </table>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$K/Mikroprzedsiebiorstwa" /><xsl:with-param name="etykieta" select="'Mikroprzedsiębiorstwa'" /><xsl:with-param name="typ" select="'liczba'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$K/MalePrzedsiebiorstwa" /><xsl:with-param name="etykieta" select="'Małe przedsiębiorstwa'" /><xsl:with-param name="typ" select="'liczba'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$K/SredniePrzedsiebiorstwa" /><xsl:with-param name="etykieta" select="'Średnie przedsiębiorstwa'" /><xsl:with-param name="typ" select="'liczba'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$K/DuzePrzedsiebiorstwa" /><xsl:with-param name="etykieta" select="'Duże przedsiębiorstwa'" /><xsl:with-param name="typ" select="'liczba'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
    </table>

    <h4>3.3 Zadania</h4>
    <p>
      <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Dodaj zadanie'" /><xsl:with-param name="mod" select="'DodajZadanieCharakterystyka'" /><xsl:with-param name="rows" select="count($K/Zadania/Zadanie[@rodzaj != 'Template'])" /></xsl:call-template>
      <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Zwiń cele zadań'" /><xsl:with-param name="mod" select="'ZmienWyswietlanieCelow'" /><xsl:with-param name="add" select="'All'" /><xsl:with-param name="rows" select="'N'" /></xsl:call-template>
      <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Rozwiń cele zadań'" /><xsl:with-param name="mod" select="'ZmienWyswietlanieCelow'" /><xsl:with-param name="add" select="'All'" /><xsl:with-param name="rows" select="'Y'" /></xsl:call-template>
    </p>
    <table class="lista zadania">
      <tr><th>Nr</th><th>Zadanie</th><th>Szczegółowy opis zadania</th><th>Cele szczegółowe, które realizuje zadanie</th><th>&#160;</th></tr>
      <xsl:for-each select="$K/Zadania/Zadanie[@rodzaj != 'Template']">
        <xsl:variable name="z" select="position()" />
        <xsl:if test="@rodzaj != 'PonadNarodowe' or $W/DaneProjektu/ProjektZKomponentemPonadnarodowym/@val = 'T'">
        <tr class="zadanie">
          <td><xsl:if test="@rodzaj = 'Normal'"><xsl:value-of select="count(preceding-sibling::Zadanie[@rodzaj = 'Normal']) + 1" /></xsl:if>&#160;</td>
          <td>
            <xsl:choose>
              <xsl:when test="@rodzaj = 'Normal'"><xsl:apply-templates select="." mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></xsl:when>
              <xsl:otherwise><xsl:value-of select="@val" /></xsl:otherwise>
            </xsl:choose>
          </td>
          <td><xsl:apply-templates select="OpisSzczegolowy" mode="pole"><xsl:with-param name="typ" select="'opis'" /></xsl:apply-templates></td>
          <td>
            <xsl:choose>
              <xsl:when test="CeleSzczegolowe/@viewMode = 'N'">
                <xsl:value-of select="count(CeleSzczegolowe/CelSzczegolowy[@val != ''])" /> cel(e)
                <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Pokaż'" /><xsl:with-param name="mod" select="'ZmienWyswietlanieCelow'" /><xsl:with-param name="add" select="$z" /><xsl:with-param name="rows" select="'Y'" /></xsl:call-template>
              </xsl:when>
              <xsl:otherwise>
                <xsl:for-each select="CeleSzczegolowe/CelSzczegolowy">
                  <div class="celZadania">
                    <xsl:call-template name="wybor"><xsl:with-param name="n" select="." /><xsl:with-param name="opcje" select="$celeSzczegolowe" /><xsl:with-param name="poNazwie" select="true()" /></xsl:call-template>
                    <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'+'" /><xsl:with-param name="mod" select="'DodajCeleZadania'" /><xsl:with-param name="add" select="$z" /><xsl:with-param name="rows" select="position()" /></xsl:call-template>
                    <xsl:if test="last() &gt; 1"><xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'-'" /><xsl:with-param name="mod" select="'UsunCeleZadania'" /><xsl:with-param name="add" select="$z" /><xsl:with-param name="rows" select="position()" /></xsl:call-template></xsl:if>
                  </div>
                </xsl:for-each>
                <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Ukryj'" /><xsl:with-param name="mod" select="'ZmienWyswietlanieCelow'" /><xsl:with-param name="add" select="$z" /><xsl:with-param name="rows" select="'N'" /></xsl:call-template>
              </xsl:otherwise>
            </xsl:choose>
          </td>
          <td>
            <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Dodaj zadanie'" /><xsl:with-param name="mod" select="'DodajZadanieCharakterystyka'" /><xsl:with-param name="rows" select="$z" /></xsl:call-template>
            <xsl:if test="@rodzaj = 'Normal'"><xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Usuń zadanie'" /><xsl:with-param name="mod" select="'UsunZadanieCharakterystyka'" /><xsl:with-param name="rows" select="$z" /><xsl:with-param name="pytanie" select="'Usunąć zadanie wraz z jego kosztami i harmonogramem?'" /></xsl:call-template></xsl:if>
          </td>
        </tr>
        </xsl:if>
      </xsl:for-each>
    </table>

    <h4>3.4 Ryzyko nieosiągnięcia założeń projektu</h4>
    <xsl:choose>
      <xsl:when test="not($K/Ryzyko/CelSzczegolowy[@rodzaj = 'Normal'])"><p>Tabela ryzyka dotyczy projektów innowacyjnych i projektów o wartości co najmniej 2 mln zł.</p></xsl:when>
      <xsl:otherwise>
        <table class="lista ryzyko">
          <tr><th>Cel szczegółowy</th><th>Sytuacja ryzyka</th><th>Sposób identyfikacji</th><th>Zapobieganie</th><th>Minimalizowanie</th><th>&#160;</th></tr>
          <xsl:for-each select="$K/Ryzyko/CelSzczegolowy[@rodzaj = 'Normal']">
            <xsl:variable name="r" select="position()" />
            <xsl:variable name="ostatniCel" select="last()" />
            <xsl:for-each select="SytuacjeRyzyka/Sytuacja">
              <tr class="sytuacja">
                <td>
                  <xsl:if test="position() = 1">
                    <xsl:call-template name="wybor"><xsl:with-param name="n" select="../.." /><xsl:with-param name="opcje" select="$celeSzczegolowe" /><xsl:with-param name="poNazwie" select="true()" /></xsl:call-template>
                    <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Dodaj cel'" /><xsl:with-param name="mod" select="'DodajCelRyzyka'" /><xsl:with-param name="rows" select="$r" /></xsl:call-template>
                    <xsl:if test="$ostatniCel &gt; 1"><xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Usuń cel'" /><xsl:with-param name="mod" select="'UsunCelRyzyka'" /><xsl:with-param name="rows" select="$r" /><xsl:with-param name="pytanie" select="'Usunąć cel wraz z jego sytuacjami ryzyka?'" /></xsl:call-template></xsl:if>
                  </xsl:if>
                  <xsl:text> </xsl:text>
                </td>
                <td><xsl:apply-templates select="." mode="pole"><xsl:with-param name="typ" select="'opis'" /></xsl:apply-templates></td>
                <td><xsl:apply-templates select="SposobIdentyfikacji" mode="pole"><xsl:with-param name="typ" select="'opis'" /></xsl:apply-templates></td>
                <td><xsl:apply-templates select="Zapobieganie" mode="pole"><xsl:with-param name="typ" select="'opis'" /></xsl:apply-templates></td>
                <td><xsl:apply-templates select="Minimalizowanie" mode="pole"><xsl:with-param name="typ" select="'opis'" /></xsl:apply-templates></td>
                <td>
                  <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Dodaj sytuację'" /><xsl:with-param name="mod" select="'DodajSytuacjeRyzyka'" /><xsl:with-param name="add" select="$r" /><xsl:with-param name="rows" select="position()" /></xsl:call-template>
                  <xsl:if test="last() &gt; 1"><xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Usuń sytuację'" /><xsl:with-param name="mod" select="'UsunSytuacjeRyzyka'" /><xsl:with-param name="add" select="$r" /><xsl:with-param name="rows" select="position()" /><xsl:with-param name="pytanie" select="'Usunąć sytuację ryzyka?'" /></xsl:call-template></xsl:if>
                </td>
              </tr>
            </xsl:for-each>
          </xsl:for-each>
        </table>
      </xsl:otherwise>
    </xsl:choose>

    <h4>3.5 Oddziaływanie projektu</h4>
    <table class="lista oddzialywanie">
      <tr><th>Oczekiwany efekt</th><th>Opis wpływu realizacji projektu</th><th>&#160;</th></tr>
      <xsl:for-each select="$K/OddzialywaniaProjektu/OddzialywanieProjektu[@rodzaj = 'Normal']">
        <tr class="efekt">
          <td><xsl:apply-templates select="OczekiwanyEfekt" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
          <td><xsl:apply-templates select="OpisWplywuRealizacji" mode="pole"><xsl:with-param name="typ" select="'opis'" /></xsl:apply-templates></td>
          <td>
            <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Dodaj efekt'" /><xsl:with-param name="mod" select="'DodajCelProjektu'" /><xsl:with-param name="rows" select="position()" /></xsl:call-template>
            <xsl:if test="last() &gt; 1"><xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Usuń efekt'" /><xsl:with-param name="mod" select="'UsunCelProjektu'" /><xsl:with-param name="rows" select="position()" /><xsl:with-param name="pytanie" select="'Usunąć efekt?'" /></xsl:call-template></xsl:if>
          </td>
        </tr>
      </xsl:for-each>
    </table>

    <h4>3.6 Potencjał projektodawcy</h4>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$K/PotencjalProjektodawcy" /><xsl:with-param name="etykieta" select="'3.6 Potencjał projektodawcy i zarządzanie projektem'" /><xsl:with-param name="typ" select="'opis'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
    </table>
  </xsl:template>

  <!-- Wiersz liczby uczestników o statusie n (K, M, O); O wpisywane, gdy KlasyfikacjaProjektu/EdycjaKolumnyO = T. -->
  <xsl:template name="uczestnicy">
    <xsl:param name="n" />
    <xsl:param name="etykieta" />
    <tr>
      <td><xsl:value-of select="$etykieta" /></td>
      <td><xsl:apply-templates select="$n/K" mode="pole"><xsl:with-param name="typ" select="'liczba'" /></xsl:apply-templates></td>
      <td><xsl:apply-templates select="$n/M" mode="pole"><xsl:with-param name="typ" select="'liczba'" /></xsl:apply-templates></td>
      <td><xsl:apply-templates select="$n/O" mode="pole"><xsl:with-param name="typ"><xsl:choose><xsl:when test="$K/EdycjaKolumnyO/@val = 'T'">liczba</xsl:when><xsl:otherwise>odczyt</xsl:otherwise></xsl:choose></xsl:with-param></xsl:apply-templates></td>
    </tr>
  </xsl:template>

  <!-- Wskaźniki celu (SzczegolyCelu) o numerze cel wśród celów swojego rodzaju; rows polecenia = numer wskaźnika w celu. -->
  <xsl:template name="wskazniki">
    <xsl:param name="cel" />
    <xsl:param name="dodaj" />
    <xsl:param name="usun" />
    <table class="lista wskazniki">
      <tr><th rowspan="2">Wskaźnik</th><th colspan="3">Wartość obecna</th><th colspan="3">Wartość docelowa</th><th rowspan="2">Źródło weryfikacji</th><th rowspan="2">Ogółem wpisywane</th><th rowspan="2">&#160;</th></tr>
      <tr><th>K</th><th>M</th><th>O</th><th>K</th><th>M</th><th>O</th></tr>
      <xsl:for-each select="SzczegolyCelu">
        <xsl:variable name="edycjaO" select="EdycjaKolumnyO/@val = 'T'" />
        <tr class="wskaznik">
          <td><xsl:apply-templates select="Wskaznik" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
          <xsl:for-each select="WartoscObecnaWskaznika/* | WartoscDocelowaWskaznika/*">
            <td><xsl:apply-templates select="." mode="pole"><xsl:with-param name="typ"><xsl:choose><xsl:when test="local-name() = 'O' and not($edycjaO)">odczyt</xsl:when><xsl:otherwise>krotkie</xsl:otherwise></xsl:choose></xsl:with-param></xsl:apply-templates></td>
          </xsl:for-each>
          <td><xsl:apply-templates select="ZrodloWerfikacji" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
          <td><xsl:apply-templates select="EdycjaKolumnyO" mode="pole"><xsl:with-param name="typ" select="'tn'" /></xsl:apply-templates></td>
          <td>
            <xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Dodaj wskaźnik'" /><xsl:with-param name="mod" select="$dodaj" /><xsl:with-param name="add" select="$cel" /><xsl:with-param name="rows" select="position()" /></xsl:call-template>
            <xsl:if test="last() &gt; 1"><xsl:call-template name="polecenie"><xsl:with-param name="tekst" select="'Usuń wskaźnik'" /><xsl:with-param name="mod" select="$usun" /><xsl:with-param name="add" select="$cel" /><xsl:with-param name="rows" select="position()" /><xsl:with-param name="pytanie" select="'Usunąć wskaźnik?'" /></xsl:call-template></xsl:if>
          </td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>

  <!-- ===== IV. szczegółowy budżet ===== -->

  <!-- Zadania części III z kosztami (csvType 2); koszty pośrednie rozliczane ryczałtem (procent) albo wyliczane z kosztów
       csvType 6 (guid 300...); kwoty wpisane przeliczają budżet przy najbliższym wysłaniu (sprawdzLiczbe). -->
  <xsl:template name="szczegolowyBudzet">
    <xsl:variable name="b" select="$W/SzczegolowyBudzetProjektu" />
    <xsl:variable name="lata" select="$b/Kategoria[3]/Rok" />
    <xsl:variable name="ryczalt" select="$b/LiczycProcentyKP/@val = 'T'" />
    <h3>IV. Szczegółowy budżet projektu <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'SzczegolowyBudzetProjektu'" /></xsl:call-template></h3>
    <p>Zadania budżetu odpowiadają zadaniom części III (3.3). <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Przelicz budżet'" /><xsl:with-param name="akcja" select="'return przeliczBudzet();'" /></xsl:call-template></p>
    <table class="budzet">
      <tr>
        <th rowspan="2">Nr</th><th rowspan="2">Zadanie / kategoria kosztu</th><th rowspan="2">J.m.</th><th rowspan="2">Cross-financing</th><th rowspan="2">Pomoc publiczna</th>
        <th rowspan="2">Stawka jednostkowa</th><th rowspan="2">Zadanie zlecone</th>
        <xsl:for-each select="$lata"><th colspan="3"><xsl:value-of select="@val" /></th></xsl:for-each>
        <th rowspan="2">Razem</th><th rowspan="2">&#160;</th>
      </tr>
      <tr><xsl:for-each select="$lata"><th>Ilość</th><th>Cena jedn.</th><th>Łącznie</th></xsl:for-each></tr>
      <xsl:for-each select="$b/Kategoria[position() &gt; 3]">
        <xsl:variable name="zadanie" select="../Kategoria[Kategoria/@desc = 'Zadanie' and @guid = current()/@guid]" />
        <xsl:choose>
          <xsl:when test="$zadanie/Kategoria/@kind = 'ponadnarodowa' and $W/DaneProjektu/ProjektZKomponentemPonadnarodowym/@val != 'T'" />
          <xsl:when test="Kategoria/@desc = 'Zadanie'">
            <tr class="zadanie">
              <td>Zadanie <xsl:value-of select="@num" /></td>
              <td colspan="6"><xsl:value-of select="Kategoria/@val" />&#160;</td>
              <xsl:for-each select="Rok"><td colspan="3"><xsl:apply-templates select="Suma" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td></xsl:for-each>
              <td><xsl:apply-templates select="Razem" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
              <td><xsl:call-template name="zwijanie"><xsl:with-param name="xpath" select="concat($SZB, &quot;[@guid='&quot;, @guid, &quot;' and Kategoria/@desc='Zadanie']&quot;)" /></xsl:call-template></td>
            </tr>
          </xsl:when>
          <xsl:when test="@csvType = '2' and not($zadanie/@v = '0') or @csvType = '6' and not($ryczalt)">
            <xsl:variable name="pozycja" select="count(preceding-sibling::Kategoria[@csvType = current()/@csvType and @guid != '']) + 1" />
            <tr class="koszt">
              <td><xsl:value-of select="@num" />&#160;</td>
              <td><xsl:apply-templates select="Kategoria" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
              <td><xsl:apply-templates select="JednostkaMiary" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
              <xsl:for-each select="CrossFinancing | PomocPubliczna | StawkaJednostkowa | ZadaniaZlecone"><td><xsl:apply-templates select="." mode="pole"><xsl:with-param name="typ" select="'tnPrzelicz'" /></xsl:apply-templates></td></xsl:for-each>
              <xsl:if test="@csvType = '6'"><td colspan="4">koszty pośrednie</td></xsl:if>
              <xsl:for-each select="Rok">
                <td><xsl:apply-templates select="Ilosc" mode="pole"><xsl:with-param name="typ" select="'liczba'" /></xsl:apply-templates></td>
                <td><xsl:apply-templates select="CenaJednostkowa" mode="pole"><xsl:with-param name="typ" select="'kwota'" /></xsl:apply-templates></td>
                <td><xsl:apply-templates select="Lacznie" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
              </xsl:for-each>
              <td><xsl:apply-templates select="Razem" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
              <td>
                <input type="button" value="Dodaj koszt" onclick="return kosztZadania('AddCategoryRow', '{@guid}', {$pozycja});" />
                <xsl:if test="../Kategoria[@csvType = current()/@csvType and @guid = current()/@guid][2]"><input type="button" value="Usuń koszt" onclick="return kosztZadania('RemoveCategoryRow', '{@guid}', {$pozycja});" /></xsl:if>
              </td>
            </tr>
          </xsl:when>
          <xsl:when test="@csvType = '2' or @csvType = '6'" />
          <xsl:otherwise>
            <tr class="suma">
              <td>&#160;</td>
              <td colspan="6">
                <xsl:choose>
                  <xsl:when test="Kategoria/@applyTo">jako % (<xsl:value-of select="Kategoria/@applyTo" />)</xsl:when>
                  <xsl:when test="contains(Kategoria/@val, '&lt;i&gt;')"><xsl:value-of select="concat(substring-before(Kategoria/@val, '&lt;i&gt;'), substring-before(substring-after(Kategoria/@val, '&lt;i&gt;'), '&lt;/i&gt;'), substring-after(Kategoria/@val, '&lt;/i&gt;'))" /></xsl:when>
                  <xsl:otherwise><xsl:value-of select="Kategoria/@val" /></xsl:otherwise>
                </xsl:choose>
                <xsl:if test="KosztyPosrednie and $ryczalt">: <xsl:apply-templates select="KosztyPosrednie" mode="pole"><xsl:with-param name="typ" select="'kwota'" /></xsl:apply-templates> %</xsl:if>
                <xsl:if test="KosztyPosrednie and not($ryczalt) and $b/NieDotyczyKosztyPosrednie/@val != 'T' and not(../Kategoria[@csvType = '6'])">
                  <input type="button" value="Dodaj koszt pośredni" onclick="return kosztZadania('AddCategoryRow', '30000000000000000000000000000000', 0);" />
                </xsl:if>
              </td>
              <xsl:variable name="typ"><xsl:choose><xsl:when test="Kategoria/@val = 'Wkład prywatny' or Kategoria/@val = 'w tym objęte pomocą publiczną' and $b/ObjetePomocaPubliczna/@val = 'N'">kwota</xsl:when><xsl:otherwise>odczyt</xsl:otherwise></xsl:choose></xsl:variable>
              <xsl:for-each select="Rok"><td colspan="3"><xsl:apply-templates select="Suma" mode="pole"><xsl:with-param name="typ" select="$typ" /></xsl:apply-templates></td></xsl:for-each>
              <td><xsl:apply-templates select="Razem" mode="pole"><xsl:with-param name="typ" select="'odczyt'" /></xsl:apply-templates></td>
              <td>&#160;</td>
            </tr>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:for-each>
    </table>
    <table class="pola">
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/LiczycProcentyKP" /><xsl:with-param name="etykieta" select="'Koszty pośrednie rozliczane ryczałtem'" /><xsl:with-param name="typ" select="'tnKoszty'" /><xsl:with-param name="polecenie" select="'KosztyPosrednieValueChanged'" /><xsl:with-param name="wartosc" select="'KosztyPosrednieValueChanged'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/NieDotyczyKosztyPosrednie" /><xsl:with-param name="etykieta" select="'Koszty pośrednie nie dotyczą projektu'" /><xsl:with-param name="typ" select="'tnKoszty'" /><xsl:with-param name="polecenie" select="'KosztyPosrednieValueChanged_UsunObjetePomocaPubliczna'" /><xsl:with-param name="wartosc" select="'KosztyPosrednieValueChanged_OdblokujObjetePomocaPubliczna'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/ZaliczycDoPomocyPublicznej" /><xsl:with-param name="etykieta" select="'Koszty pośrednie zaliczyć do pomocy publicznej'" /><xsl:with-param name="typ" select="'tnKoszty'" /><xsl:with-param name="polecenie" select="'WyliczObjetePomocaPubliczna'" /><xsl:with-param name="wartosc" select="'UsunObjetePomocaPubliczna'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/ObjetePomocaPubliczna" /><xsl:with-param name="etykieta" select="'Koszty pośrednie w całości objęte pomocą publiczną'" /><xsl:with-param name="typ" select="'tnPrzelicz'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      <xsl:call-template name="pole"><xsl:with-param name="n" select="$b/MetodologiaWyliczenia" /><xsl:with-param name="etykieta" select="'Metodologia wyliczenia dofinansowania i wkładu prywatnego w ramach wydatków objętych pomocą publiczną'" /><xsl:with-param name="typ" select="'opis'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
    </table>
    <h4>Uzasadnienie kosztów</h4>
    <table class="pola">
      <xsl:for-each select="$b/Uzasadnieniekosztow/Uzasadnienie[position() &gt; 1]">
        <xsl:call-template name="pole"><xsl:with-param name="n" select="Tresc" /><xsl:with-param name="etykieta" select="concat(Lp/@val, '. ', Tresc/@desc)" /><xsl:with-param name="typ" select="'opis'" /><xsl:with-param name="pomoc" select="''" /></xsl:call-template>
      </xsl:for-each>
    </table>
  </xsl:template>

  <!-- ===== V. harmonogram ===== -->

  <!-- EtapHarmonogramu[2] to nagłówek (Etap[2] lata, [3] kwartały, [4] miesiące; Rok[1] każdego wiersza to wzór roku),
       [3] wzór etapów zadania (guidZadanie 000...); zadania od [4]: Etap[1] wiersz zadania, dalej jego etapy.
       Personel: osoba to EtapHarmonogramu z guid (wzór: guid pusty), jej wiersze to Etap z guidPersonel. -->
  <xsl:template name="harmonogram">
    <xsl:variable name="h" select="$W/HarmonogramRealizacjiProjektu/Harmonogram" />
    <xsl:variable name="n" select="$h/EtapHarmonogramu[2]" />
    <h3>V. Harmonogram realizacji projektu <xsl:call-template name="znakPomocy"><xsl:with-param name="pomoc" select="'Harmonogram'" /></xsl:call-template></h3>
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
      <xsl:for-each select="$h/EtapHarmonogramu[position() &gt; 3 and @guidZadanie != '' and (@guidZadanie != '10000000000000000000000000000000' or $W/DaneProjektu/ProjektZKomponentemPonadnarodowym/@val = 'T')]">
        <xsl:variable name="zadanie" select="concat('Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[', count(preceding-sibling::EtapHarmonogramu) + 1, ']')" />
        <xsl:for-each select="Etap[position() = 1 or not(../@v = '0')]">
          <tr>
            <xsl:choose>
              <xsl:when test="position() = 1">
                <xsl:attribute name="class">zadanie</xsl:attribute>
                <td>Zadanie <xsl:value-of select="@num" />: <xsl:value-of select="Opis/@val" />&#160;</td>
                <xsl:for-each select="Rok[position() &gt; 1]/Okres"><td>&#160;</td></xsl:for-each>
                <td>
                  <xsl:call-template name="zwijanie"><xsl:with-param name="xpath" select="$zadanie" /><xsl:with-param name="v" select="../@v" /></xsl:call-template>
                  <xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Dodaj etap'" /><xsl:with-param name="akcja" select="concat('return dodajEtap(&quot;', ../@guidZadanie, '&quot;);')" /></xsl:call-template>
                </td>
              </xsl:when>
              <xsl:otherwise>
                <xsl:attribute name="class">etap</xsl:attribute>
                <td><xsl:apply-templates select="Opis" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
                <xsl:call-template name="miesiace" />
                <td>
                  <xsl:if test="position() &gt; 2"><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Usuń etap'" /><xsl:with-param name="akcja" select="concat('return usunWiersz(&quot;', $zadanie, '/Etap&quot;, ', position(), ');')" /></xsl:call-template></xsl:if>
                  <xsl:text> </xsl:text>
                </td>
              </xsl:otherwise>
            </xsl:choose>
          </tr>
        </xsl:for-each>
      </xsl:for-each>
      <tr class="zadanie">
        <td>Personel projektu</td>
        <xsl:for-each select="$n/Etap[4]/Rok[position() &gt; 1]/Okres"><td>&#160;</td></xsl:for-each>
        <td><input type="button" value="Dodaj osobę" onclick="return osoba('RowHarmonogram', '');" /></td>
      </tr>
      <xsl:for-each select="$h/EtapHarmonogramu[@guid != '' and Etap]">
        <xsl:variable name="eh" select="count(preceding-sibling::EtapHarmonogramu) + 1" />
        <xsl:for-each select="Etap">
          <tr>
            <xsl:attribute name="class"><xsl:choose><xsl:when test="position() = 1">osoba</xsl:when><xsl:otherwise>etap</xsl:otherwise></xsl:choose></xsl:attribute>
            <td><xsl:apply-templates select="Opis" mode="pole"><xsl:with-param name="typ" select="'krotkie'" /></xsl:apply-templates></td>
            <xsl:call-template name="miesiace" />
            <td>
              <xsl:choose>
                <xsl:when test="position() = 1">
                  <input type="button" value="Dodaj wiersz" onclick="return osoba('GuidHarmonogramOsoba', '{@guidPersonel}');" />
                  <input type="button" value="Usuń osobę" onclick="return osoba('UsunGuidPersonel', '{@guidPersonel}');" />
                </xsl:when>
                <xsl:when test="position() &gt; 2"><xsl:call-template name="przycisk"><xsl:with-param name="tekst" select="'Usuń wiersz'" /><xsl:with-param name="akcja" select="concat('return usunWiersz(&quot;Wniosek/HarmonogramRealizacjiProjektu/Harmonogram/EtapHarmonogramu[', $eh, ']/Etap&quot;, ', position(), ');')" /></xsl:call-template></xsl:when>
                <xsl:otherwise><xsl:text> </xsl:text></xsl:otherwise>
              </xsl:choose>
            </td>
          </tr>
        </xsl:for-each>
      </xsl:for-each>
    </table>
  </xsl:template>

  <!-- Okresy (miesiące pierwszego roku, kwartały dalszych) wiersza harmonogramu: zaznaczone = "checked". -->
  <xsl:template name="miesiace">
    <xsl:for-each select="Rok[position() &gt; 1]/Okres">
      <td>
        <select name="{@id}" id="{@id}">
          <option value="unchecked">&#160;</option>
          <option value="checked"><xsl:if test="@val = 'checked'"><xsl:attribute name="selected">selected</xsl:attribute></xsl:if>X</option>
        </select>
      </td>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
