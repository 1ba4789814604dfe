<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.SUSUpdTask" %>
<html>
<head><title>SUS Report - Log tasks</title></head>
<body>
<form id="Form1" runat="server">
<h1>Log tasks</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<input type="hidden" id="custom_action" name="custom_action" value="" />
<input type="hidden" id="custom_deleteID" name="custom_deleteID" value="" />
<asp:DataGrid id="dgSUSTasks" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10">
	<PagerStyle Mode="NumericPages" />
	<Columns>
		<asp:EditCommandColumn EditText="Edit" UpdateText="Update" CancelText="Cancel" />
		<asp:TemplateColumn HeaderText="Host / Log folder">
			<ItemTemplate><%# DataBinder.Eval(Container.DataItem, "susHost") %> / <%# DataBinder.Eval(Container.DataItem, "susLogPath") %></ItemTemplate>
			<EditItemTemplate><asp:TextBox id="Host" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "susHost") %>' /> <asp:TextBox id="LogPath" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "susLogPath") %>' /></EditItemTemplate>
		</asp:TemplateColumn>
		<asp:TemplateColumn>
			<ItemTemplate><a href="#" onclick="document.getElementById('custom_action').value='delete'; document.getElementById('custom_deleteID').value='<%# DataBinder.Eval(Container.DataItem, "susLogTaskID") %>'; document.forms[0].submit(); return false;">Delete</a></ItemTemplate>
		</asp:TemplateColumn>
	</Columns>
</asp:DataGrid>
<p><a href="SUSAddTask.aspx">Add a log task</a></p>
</form>
</body>
</html>
