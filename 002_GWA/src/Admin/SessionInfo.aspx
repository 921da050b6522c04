<%@ Page Language="C#" AutoEventWireup="true" Inherits="GWA.Admin.SessionInfo" EnableSessionState="ReadOnly" %>
<!DOCTYPE html>
<html>
<head>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>Generator wniosków - sesja</title>
    <link rel="stylesheet" type="text/css" href="../Common/styles.css" />
</head>
<body>
<form id="form1" runat="server">
    <h2><asp:Literal ID="Literal1" runat="server" Text="Informacje o sesji" /></h2>
    <table class="lista">
        <tr><th>Identyfikator sesji</th><td><%= Session.SessionID %></td></tr>
        <tr><th>Nowa sesja</th><td><%= Session.IsNewSession %></td></tr>
        <tr><th>Czas sesji (min)</th><td><%= Session.Timeout %></td></tr>
        <% foreach (string key in Session.Keys) { %>
        <tr><th><%= Server.HtmlEncode(key) %></th><td><%= Server.HtmlEncode(Convert.ToString(Session[key])) %></td></tr>
        <% } %>
    </table>
</form>
</body>
</html>
