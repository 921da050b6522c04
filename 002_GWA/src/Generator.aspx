<%@ Page Language="C#" AutoEventWireup="true" Inherits="Generator" ValidateRequest="false" %>
<%@ Register Src="~/ContextSensitiveHelp/Pages/UserControls/HelpControl.ascx" TagPrefix="gwa" TagName="HelpControl" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>Generator wniosków</title>
    <link rel="stylesheet" type="text/css" href="Common/styles.css" />
</head>
<body>
<script type="text/javascript" src="<%= GWAApp.SuperScriptUrl %>"></script>
<form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="true" />

    <div class="menu">
        <input type="button" value="Nowy wniosek" onclick="nowyWniosek();" />
        <input type="button" value="Wczytaj wniosek" onclick="pokazZakladke('uploadPanel');" />
        <input type="button" value="Zapisz wniosek" onclick="wyslijPrzycisk('btnZapiszXml');" />
        <input type="button" value="Sprawdź" onclick="wyslijPrzycisk('btnSprawdz');" />
        <input type="button" value="Podgląd" onclick="wyslijPrzycisk('btnPodglad');" />
        <input type="button" value="Wydruk PDF" onclick="wyslijPrzycisk('btnWygeneruj');" />
        <input type="button" value="Eksport budżetu (CSV)" onclick="wyslijPrzycisk('btnCsv');" />
        <input type="button" value="Import budżetu (CSV)" onclick="pokazZakladke('csvImportPanel');" />
        <a href="<%= GWASession.CurrentEngine.HelpUrl.Replace('\\', '/') %>" target="_blank">Pomoc</a>
        <% if (GWASession.ShowKSI) { %><input type="button" value="Część KSI" onclick="$('hfActiveDiv').value = 'divTableKSIFormat'; sendCommand('', '');" /><% } %>
    </div>
    <div id="gwaKomunikat" class="komunikat" style="display: none;"></div>

    <asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Always">
        <Triggers>
            <asp:PostBackTrigger ControlID="btnWyslij" />
            <asp:PostBackTrigger ControlID="btnCsvImport" />
        </Triggers>
        <ContentTemplate>
            <asp:HiddenField ID="hfBlad" runat="server" />
            <asp:HiddenField ID="hfBladObjekt" runat="server" />
            <asp:HiddenField ID="hfObjectRow" runat="server" />
            <asp:HiddenField ID="hfPodglad" runat="server" />
            <asp:HiddenField ID="hfDivPosition" runat="server" />
            <asp:HiddenField ID="hfActiveDiv" runat="server" />
            <asp:HiddenField ID="hfInDiv" runat="server" />
            <asp:HiddenField ID="hfErrorList" runat="server" />
            <asp:HiddenField ID="hfSumaKontrolna" runat="server" />
            <asp:HiddenField ID="hfNazwaPliku" runat="server" />
            <asp:HiddenField ID="hfIsNew" runat="server" />
            <asp:HiddenField ID="hfTimeout" runat="server" />
            <asp:HiddenField ID="hfSequenceID" runat="server" />

            <asp:TextBox ID="txtAdd" runat="server" />
            <asp:TextBox ID="txtAddMod" runat="server" />
            <asp:TextBox ID="txtAddCol" runat="server" />
            <asp:TextBox ID="txtNumRows" runat="server" />

            <asp:Button ID="btnWygeneruj" runat="server" Text="PDF" OnClick="btnWygeneruj_Click" />
            <asp:Button ID="btnSprawdz" runat="server" Text="Sprawdź" OnClick="btnSprawdz_Click" />
            <asp:Button ID="btnZapiszXml" runat="server" Text="Zapisz" OnClick="btnZapiszXml_Click" />
            <asp:Button ID="btnZapiszSignedXml" runat="server" Text="Zapisz podpisany" OnClick="btnZapiszSignedXml_Click" />
            <asp:Button ID="btnCsv" runat="server" Text="CSV" OnClick="btnCsv_Click" />
            <asp:Button ID="btnPodglad" runat="server" Text="Podgląd" OnClick="btnPodglad_Click" />
            <asp:Button ID="btnOtworz" runat="server" Text="Otwórz" OnClick="btnOtworz_Click" />

            <asp:Panel ID="PanelInfo" runat="server" CssClass="info" />

            <asp:Panel ID="PanelBeforeValidation" runat="server" Visible="false" CssClass="info">
                <asp:Label ID="lblErrorBeforeValidation" runat="server" />
            </asp:Panel>

            <asp:Panel ID="PanelPartnerzyBrakDanych" runat="server" Visible="false" CssClass="info">
                <asp:Label ID="lblPartnerzyPytanie" runat="server" Text="Wniosek nie zawiera danych partnerów. Czy rezygnujesz z realizacji projektu w partnerstwie?" />
                <asp:Button ID="btnPartnerzyRezygnuj" runat="server" Text="Tak" OnClick="btnPartnerzyRezygnuj_Click" />
                <asp:Button ID="btnPartnerzyNieRezygnuj" runat="server" Text="Nie" OnClick="btnPartnerzyNieRezygnuj_Click" />
                <asp:Button ID="btnPartnerzyRezygnujAnuluj" runat="server" Text="Anuluj" OnClick="btnPartnerzyRezygnujAnuluj_Click" />
            </asp:Panel>

            <asp:Panel ID="uploadPanel" runat="server" CssClass="panel">
                <h3>Wczytaj wniosek z pliku</h3>
                <asp:Label ID="descLabel" runat="server" Text="Plik wniosku (.xml, .zip, .xml.zip lub .zip_pokl, do 500 KB):" />
                <asp:FileUpload ID="fuPlikXml" runat="server" />
                <asp:Button ID="btnWyslij" runat="server" formenctype="multipart/form-data" Text="Wczytaj" OnClick="btnWyslij_Click" />
                <br /><asp:Label ID="errorLabel" runat="server" CssClass="error" />
            </asp:Panel>

            <asp:Panel ID="csvImportPanel" runat="server" CssClass="panel">
                <h3>Import szczegółowego budżetu</h3>
                <asp:Label ID="csvDescLabel" runat="server" Text="Plik budżetu (.csv lub .zip, do 500 KB):" />
                <asp:FileUpload ID="csvFileUpload" runat="server" />
                <asp:Button ID="btnCsvImport" runat="server" formenctype="multipart/form-data" Text="Importuj" OnClick="btnImportuj_Click" />
                <br /><asp:Label ID="csvErrorLabel" runat="server" CssClass="error" />
            </asp:Panel>

            <div id="formBody">
                <asp:Literal ID="OffFormXml" runat="server" EnableViewState="false" />
                <asp:Literal ID="RawXml" runat="server" EnableViewState="false" />
            </div>

            <div class="footer">
                <asp:Literal ID="pubVersion" runat="server" EnableViewState="false" />
                <asp:LinkButton ID="NDW_LinkButton" runat="server" Text="Wersja dla niedowidzących" OnClick="NDW_LinkButton_Click" />
                <asp:LinkButton ID="NDWBack_LinkButton" runat="server" Text="Wersja standardowa" OnClick="NDWBack_LinkButton_Click" />
                <a href="Pages/PolitykaPrywatnosci.aspx" target="_blank">Polityka prywatności</a>
                <a href="javascript:__doPostBack('logout', '');">Wyloguj</a>
            </div>
        </ContentTemplate>
    </asp:UpdatePanel>

    <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
        <ProgressTemplate><div class="progress">Proszę czekać...</div></ProgressTemplate>
    </asp:UpdateProgress>

    <gwa:HelpControl ID="objHelpControl" runat="server" />
</form>
</body>
</html>
