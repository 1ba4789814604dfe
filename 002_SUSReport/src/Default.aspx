<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport._default" %>
<html>
<head><title>SUS Report - Statistics</title></head>
<body>
<form id="Form1" runat="server">
<h1>Statistics</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<table>
<tr><td><a href="SUSSummary.aspx?View=Clients">Clients</a></td><td><asp:Label id="lblClients" runat="server" /></td></tr>
<tr><td><a href="SUSSummary.aspx?View=Logs">Logs</a></td><td><asp:Label id="lblLogs" runat="server" /></td></tr>
<tr><td><a href="SUSSummary.aspx?View=Lang">Languages</a></td><td><asp:Label id="lblLang" runat="server" /></td></tr>
<tr><td><a href="SUSSummary.aspx?View=Installs">Installs</a></td><td><asp:Label id="lblInstalls" runat="server" /></td></tr>
</table>
</form>
</body>
</html>
