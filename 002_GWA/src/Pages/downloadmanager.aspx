<%@ Page Language="C#" AutoEventWireup="true" Inherits="DownloadManager" %>
