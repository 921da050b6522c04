<%@ Page Language="C#" AutoEventWireup="true" Inherits="GWA.Default" %>
