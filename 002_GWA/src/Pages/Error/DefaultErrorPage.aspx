<%@ Page Language="C#" AutoEventWireup="true" Inherits="DefaultErrorPage" EnableSessionState="false" %>
<!DOCTYPE html>
<html>
<head id="head" runat="server">
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>Generator wniosków - błąd</title>
    <link rel="stylesheet" type="text/css" href="~/Common/styles.css" runat="server" />
</head>
<body>
<form id="form" runat="server">
    <h2>Nie można wyświetlić strony</h2>
    <p><asp:Label ID="labPageError" runat="server" CssClass="error" Text="Żądana strona nie istnieje albo wystąpił błąd aplikacji." /></p>
    <div class="footer"><a href="<%= GWAApp.FooterLink %>">Powrót do generatora wniosków</a></div>
</form>
</body>
</html>
