<%@ Page Language="C#" AutoEventWireup="true" Inherits="PobierzXML" %>
