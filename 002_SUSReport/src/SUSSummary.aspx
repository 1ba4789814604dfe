<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.SUSSumary" %>
<html>
<head><title>SUS Report - Summary</title></head>
<body>
<form id="Form1" runat="server">
<h1>Summary</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<p><a href="SUSSummary.aspx?View=Clients">Clients</a> | <a href="SUSSummary.aspx?View=Logs">Logs</a> | <a href="SUSSummary.aspx?View=Lang">Languages</a> | <a href="SUSSummary.aspx?View=Installs">Installs</a> | <a href="SUSSummary.aspx?View=All">All entries</a></p>
<asp:DataGrid id="dgSUSEntries" runat="server" AllowPaging="true" PageSize="10" OnPageIndexChanged="Page_Change">
	<PagerStyle Mode="NumericPages" />
	<Columns><asp:HyperLinkColumn Text="Details" DataNavigateUrlField="ClientSUSID" DataNavigateUrlFormatString="SUSDetail.aspx?ClientSUSID={0}" /></Columns>
</asp:DataGrid>
</form>
</body>
</html>
