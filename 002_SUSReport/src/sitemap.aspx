<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.Sitemap" %>
<html>
<head><title>SUS Report - Site map</title></head>
<body>
<form id="Form1" runat="server">
<h1>Site map</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<ul>
<li><a href="Default.aspx">Statistics</a></li>
<li><a href="SUSSummary.aspx">Summary</a>: <a href="SUSSummary.aspx?View=Clients">clients</a>, <a href="SUSSummary.aspx?View=Logs">logs</a>, <a href="SUSSummary.aspx?View=Lang">languages</a>, <a href="SUSSummary.aspx?View=Installs">installs</a></li>
<li><a href="SUSSearch.aspx">Search</a></li>
<li><a href="SUSAdmin.aspx">Administration</a>: <a href="SUSAddTask.aspx">add a log task</a>, <a href="SUSUpdLogTasks.aspx">log tasks</a>, <a href="SUSUpdCompName.aspx">computer names</a></li>
<li><a href="SUSHelp.aspx">Help</a></li>
</ul>
</form>
</body>
</html>
