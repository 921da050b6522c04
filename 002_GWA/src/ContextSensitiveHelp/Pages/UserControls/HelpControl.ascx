<%@ Control Language="C#" AutoEventWireup="true" Inherits="ContextSensitiveHelp.Pages.UserControls.HelpControl" %>
<div id="csh_Container" runat="server" class="csh" style="display: none;">
    <a href="javascript:void(0);" class="csh_close" onclick="ukryjPomoc();">zamknij</a>
    <div id="csh_Title" runat="server" class="csh_title">Pomoc</div>
    <div id="csh_Description" runat="server" class="csh_description"></div>
    <table id="HelpTextTable" runat="server" class="csh_table">
        <tr><td id="csh_Content" runat="server"></td></tr>
    </table>
</div>
