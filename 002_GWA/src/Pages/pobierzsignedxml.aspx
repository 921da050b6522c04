<%@ Page Language="C#" AutoEventWireup="true" Inherits="PobierzSignedXML" %>
