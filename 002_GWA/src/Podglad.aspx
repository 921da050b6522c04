<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="GWA" %>
<script runat="server">
    // Podgląd wniosku: bieżący wniosek z sesji przez szablon podglądu (SzablonPodgladu) jego wersji.
    protected void Page_Load(object sender, EventArgs e)
    {
        GWASession.Assert();
        XmlDocClass doc = XmlDocClass.LoadFromSession(false);
        doc.Clean(false);
        Response.ContentType = "text/html";
        GWASession.CurrentEngine.xslPreview.Transform(doc, GWASession.CurrentEngine.Methods.GetDefaultArgumentList(), Response.Output);
    }
</script>
