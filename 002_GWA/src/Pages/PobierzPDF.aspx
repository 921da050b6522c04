<%@ Page Language="C#" AutoEventWireup="true" Inherits="PobierzPDF" %>
