<%@ Page Language="C#" AutoEventWireup="true" Inherits="KSIGenerator" %>
<!DOCTYPE html>
<html>
<head>
    <meta http-equiv="Content-Type" content="text/html; charset=utf-8" />
    <title>Generator wniosków - tryb KSI</title>
</head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
