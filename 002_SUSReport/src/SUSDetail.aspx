<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.SUSDetail" %>
<html>
<head><title>SUS Report - Details</title></head>
<body>
<form id="Form1" runat="server">
<h1>Details</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<asp:DataGrid id="dgSUSDetailResults" runat="server" AllowPaging="true" PageSize="10">
	<PagerStyle Mode="NumericPages" />
</asp:DataGrid>
</form>
</body>
</html>
