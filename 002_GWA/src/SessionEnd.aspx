<%@ Page Language="C#" AutoEventWireup="true" %>
<% Session.Abandon(); %>
<!DOCTYPE html>
<html>
<head>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>Generator wniosków - koniec sesji</title>
    <link rel="stylesheet" type="text/css" href="Common/styles.css" />
</head>
<body>
    <h2>Sesja wygasła</h2>
    <p class="info">Sesja została zakończona, a niezapisane dane wniosku zostały utracone.
    Wczytaj wniosek z zapisanego pliku albo rozpocznij nowy.</p>
    <div class="footer"><a href="<%= GWAApp.FooterLink %>">Powrót do generatora wniosków</a></div>
</body>
</html>
