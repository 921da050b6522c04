<%@ Page Language="C#" AutoEventWireup="true" Inherits="PobierzCSV" %>
