<%@ Page Language="C#" AutoEventWireup="true" %>
<% Session.Abandon(); %>
<!DOCTYPE html>
<html>
<head>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>Generator wniosków - wylogowano</title>
    <link rel="stylesheet" type="text/css" href="Common/styles.css" />
</head>
<body>
    <h2>Wylogowano</h2>
    <p class="info">Sesja została zakończona, a dane wniosku usunięte z pamięci programu.</p>
    <div class="footer"><a href="<%= GWAApp.LogoutLink %>">Rozpocznij ponownie</a></div>
</body>
</html>
