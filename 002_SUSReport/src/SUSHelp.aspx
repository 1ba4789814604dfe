<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.SUSHelp" %>
<html>
<head><title>SUS Report - Help</title></head>
<body>
<form id="Form1" runat="server">
<h1>Help</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<dl>
<dt>Clients <asp:Label id="lblClients" runat="server" /></dt><dd>Computers that have reported to the update server.</dd>
<dt>Logs <asp:Label id="lblLogs" runat="server" /></dt><dd>Web logs of the update server imported by the reporting service.</dd>
<dt>Languages <asp:Label id="lblLang" runat="server" /></dt><dd>Client languages seen in the reports.</dd>
<dt>Installs <asp:Label id="lblInstalls" runat="server" /></dt><dd>Installations that succeeded, with or without a required reboot.</dd>
</dl>
</form>
</body>
</html>
