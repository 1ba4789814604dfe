<%@ Page Language="C#" AutoEventWireup="false" Inherits="SUSReport.SUSSearch" %>
<html>
<head><title>SUS Report - Search</title></head>
<body>
<form id="Form1" runat="server">
<h1>Search</h1>
<p><a href="Default.aspx">Statistics</a> | <a href="SUSSummary.aspx">Summary</a> | <a href="SUSSearch.aspx">Search</a> | <a href="SUSAdmin.aspx">Admin</a> | <a href="SUSHelp.aspx">Help</a> | <a href="sitemap.aspx">Site map</a></p>
<p>
<asp:DropDownList id="cmbSearchField" runat="server"><asp:ListItem>susLogID</asp:ListItem><asp:ListItem>susLogFileID</asp:ListItem><asp:ListItem>LogDate</asp:ListItem><asp:ListItem>LogTime</asp:ListItem><asp:ListItem>ClientSUSID</asp:ListItem><asp:ListItem>ClientIP</asp:ListItem><asp:ListItem>ClientType</asp:ListItem><asp:ListItem>ClientActivity</asp:ListItem><asp:ListItem>ClientStatus</asp:ListItem><asp:ListItem>ClientVersion</asp:ListItem><asp:ListItem>ClientLanguage</asp:ListItem><asp:ListItem>ClientMessage</asp:ListItem><asp:ListItem>ClientItem</asp:ListItem><asp:ListItem>ErrCode</asp:ListItem><asp:ListItem>ProxyTime</asp:ListItem><asp:ListItem>CompName</asp:ListItem><asp:ListItem>susLogName</asp:ListItem></asp:DropDownList>
<asp:DropDownList id="cmbOperator" runat="server"><asp:ListItem Value="eq">equals</asp:ListItem><asp:ListItem Value="dneq">does not equal</asp:ListItem><asp:ListItem Value="IsLike">contains</asp:ListItem></asp:DropDownList>
<asp:TextBox id="txtKeyword" runat="server" />
Page size <asp:DropDownList id="cmbPageSize" runat="server"><asp:ListItem>10</asp:ListItem><asp:ListItem>25</asp:ListItem><asp:ListItem>50</asp:ListItem></asp:DropDownList>
<asp:Button id="btnSearch" runat="server" Text="Search" />
</p>
<asp:DataGrid id="dgSUSEntries" runat="server" AllowPaging="true" PageSize="10">
	<PagerStyle Mode="NumericPages" />
</asp:DataGrid>
</form>
</body>
</html>
