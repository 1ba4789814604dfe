<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.SUSAdmin" %>
<html>
<head><title>SUS Report - Administration</title></head>
<body>
<form id="Form1" runat="server">
<h1>Administration</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<ul>
<li><a href="SUSAddTask.aspx">Add a log task</a></li>
<li><a href="SUSUpdLogTasks.aspx">Edit or delete log tasks</a></li>
<li><a href="SUSUpdCompName.aspx">Edit computer names</a></li>
</ul>
</form>
</body>
</html>
