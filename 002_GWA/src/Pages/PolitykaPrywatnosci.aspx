<%@ Page Language="C#" AutoEventWireup="true" Inherits="GWA.Pages.PolitykaPrywatnosci" EnableSessionState="false" %>
<!DOCTYPE html>
<html>
<head>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>Generator wniosków - polityka prywatności</title>
    <link rel="stylesheet" type="text/css" href="../Common/styles.css" />
</head>
<body>
<form id="form1" runat="server">
    <h2>Polityka prywatności</h2>
    <p>Generator wniosków działa na tym komputerze i nie wysyła danych wniosku do żadnego serwera.</p>
    <p>Dane wniosku są przechowywane w pamięci programu do końca sesji (wylogowania, wygaśnięcia sesji
    albo zamknięcia programu). Pliki przygotowane do pobrania (wydruk PDF, zapisany wniosek, eksport
    budżetu) program zachowuje także w swoim folderze tymczasowym, który opróżnia przy kolejnym
    uruchomieniu.</p>
    <p>Program zapisuje w przeglądarce plik cookie z identyfikatorem sesji, potrzebny do powiązania okna
    przeglądarki z wnioskiem. Plik ten jest usuwany po zamknięciu przeglądarki.</p>
    <div class="footer"><a href="<%= GWAApp.FooterLink %>">Powrót do generatora wniosków</a></div>
</form>
</body>
</html>
