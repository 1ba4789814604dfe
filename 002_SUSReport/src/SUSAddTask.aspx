<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.SUSAddTask" %>
<html>
<head><title>SUS Report - Add a log task</title></head>
<body>
<form id="Form1" runat="server">
<h1>Add a log task</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<p>Host <asp:TextBox id="txtHost" runat="server" />
<asp:RequiredFieldValidator id="rfvHostName" runat="server" ControlToValidate="txtHost" ErrorMessage="A host name is required.">*</asp:RequiredFieldValidator></p>
<p>Log folder <asp:TextBox id="txtLogPath" runat="server" />
<asp:RequiredFieldValidator id="rfvLogPath" runat="server" ControlToValidate="txtLogPath" ErrorMessage="A log folder is required.">*</asp:RequiredFieldValidator></p>
<asp:ValidationSummary id="ValidationSummary1" runat="server" />
<asp:Button id="btnAdd" runat="server" Text="Add" />
<p><asp:Label id="lblResults" runat="server" /></p>
</form>
</body>
</html>
