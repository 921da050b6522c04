<%@ Application Language="C#" Inherits="GWA.Global" %>
