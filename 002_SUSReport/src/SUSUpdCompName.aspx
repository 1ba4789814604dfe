<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.SUSUpdCompName" %>
<html>
<head><title>SUS Report - Computer names</title></head>
<body>
<form id="Form1" runat="server">
<h1>Computer names</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<asp:DataGrid id="dgSUSEntries" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10">
	<PagerStyle Mode="NumericPages" />
	<Columns>
		<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
		<asp:TemplateColumn HeaderText="Name / Address">
			<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "CompName") %> / <%# DataBinder.Eval(Container.DataItem, "CompLastIP") %></ItemTemplate>
			<EditItemTemplate><asp:TextBox id="CompName" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "CompName") %>' /> <asp:TextBox id="IP" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "CompLastIP") %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:BoundColumn DataField="CompSUSID" HeaderText="SUSID" ReadOnly="true" />
	</Columns>
</asp:DataGrid>
</form>
</body>
</html>
