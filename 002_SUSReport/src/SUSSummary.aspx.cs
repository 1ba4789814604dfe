/*
 * Shows one of several fixed summaries of the log view in a grid, chosen by the first query-string
 * value. On every request, postbacks included, Page_Load picks the SQL text through
 * SetSelectCommand. BindDG puts that text on the designer-built adapter command, fills the typed
 * dataset and binds the grid. Page changes then only move the page index and rebind.
 */
namespace SUSReport {
	/// <summary>
	/// Summary description for SUSSumary.
	/// </summary>
	using System;
	using System.Data ; 
	using System.Web ; 
	using System.Web.SessionState ; 
	using System.Web.UI ;
	using System.Web.UI.WebControls; 
	using System.Web.UI.HtmlControls ;

	/// <summary>
	/// Summary description for SUSSumary.
	/// </summary>
	public class SUSSumary : System.Web.UI.Page
	{
		protected System.Data.SqlClient.SqlDataAdapter daSusLogEntries;
		protected System.Data.SqlClient.SqlConnection conSQL;
		protected System.Web.UI.WebControls.DataGrid dgSUSEntries;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Data.SqlClient.SqlCommand sqlSelectCommand1;
		protected dsSusLogEntries dsSusLogEntries1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string SortName;
			// Only the first value counts, whatever its key: ?view=Logs selects "Logs". With no
			// query string the client summary is shown.
			if (Request.QueryString.Count>0)
				SortName=Request.QueryString.Get(0).ToString();
			else SortName= "Clients";
			string strSQL = SetSelectCommand(SortName);
			BindDG(strSQL);
		}

		// Summary description for SetSelectCommand
		private string SetSelectCommand(string sField)
		{
			string sqlCommand="";
			// Matching is case-sensitive, so "logs" falls to the default listing of all rows.
			// Clients, Logs and Lang group by one column and take MAX of each other column
			// separately, giving one row per distinct value whose other fields may come from
			// different log rows. Installs filters to successful installations without grouping.
			switch(sField)
			{
				case "Clients":
					sqlCommand = "SELECT DISTINCT (ClientSUSID), max(logdate) as logdate, max(CompName)as compname, max(clientip) as clientip " +
						"FROM dbo.v_susLogEntries group by clientsusid";
					break;
				case "Logs":
					sqlCommand = "SELECT DISTINCT (susLogFileID), max(ClientSUSID) as ClientSUSID,max(logdate) as logdate, max(CompName)as compname, max(clientip) as clientip " +
						"FROM dbo.v_susLogEntries group by susLogFileID";
					break;
				case "Lang":
					sqlCommand = "SELECT DISTINCT (ClientLanguage), max(ClientSUSID) as ClientSUSID, max(logdate) as logdate, max(CompName)as compname, max(clientip) as clientip " +
						"FROM dbo.v_susLogEntries group by ClientLanguage";
					break;
				case "Installs":
					sqlCommand = "SELECT ClientSUSID, logdate, compname, clientip FROM dbo.v_susLogEntries " +
						"where ClientActivity ='Installation' and (ClientStatus = 'Succeeded-Reboot Required' or ClientStatus = 'Succeeded')";
					break;
				default:
					sqlCommand = "SELECT ClientSUSID, logdate, CompName, clientip FROM dbo.v_susLogEntries";
					break;
			}
			return sqlCommand;
		}

		// Summary description for BindDG
        private void BindDG(string sSQL)
        {
            // Do the sql call and bind the results to the datagrid
            daSusLogEntries.SelectCommand.CommandText = sSQL;
            // Only the command text was changed, so the connection set in InitializeComponent is
            // reused.
            this.daSusLogEntries.Fill(dsSusLogEntries1);
            dgSUSEntries.DataSource = dsSusLogEntries1;
            this.dgSUSEntries.DataBind();
        }

		public void Page_Change(Object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			dgSUSEntries.CurrentPageIndex = e.NewPageIndex; 
			// No refill is needed here because Page_Load runs before this event and has already
			// filled the dataset and set the data source in this request.
			dgSUSEntries.DataBind();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
            this.daSusLogEntries = new System.Data.SqlClient.SqlDataAdapter();
            this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
            this.conSQL = new System.Data.SqlClient.SqlConnection();
            this.dsSusLogEntries1 = new SUSReport.dsSusLogEntries();
            ((System.ComponentModel.ISupportInitialize)(this.dsSusLogEntries1)).BeginInit();
            // 
            // daSusLogEntries
            // 
            this.daSusLogEntries.SelectCommand = this.sqlSelectCommand1;
            this.daSusLogEntries.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																									   new System.Data.Common.DataTableMapping("Table", "v_susLogEntries", new System.Data.Common.DataColumnMapping[] {
																																																          new System.Data.Common.DataColumnMapping("CompName", "CompName"),
																																																          new System.Data.Common.DataColumnMapping("LogDate", "LogDate"),
																																																          new System.Data.Common.DataColumnMapping("LogTime", "LogTime"),
																																																          new System.Data.Common.DataColumnMapping("ClientIP", "ClientIP"),
																																																          new System.Data.Common.DataColumnMapping("ClientType", "ClientType"),
																																																          new System.Data.Common.DataColumnMapping("ClientVersion", "ClientVersion"),
																																																          new System.Data.Common.DataColumnMapping("ClientLanguage", "ClientLanguage"),
																																																          new System.Data.Common.DataColumnMapping("ClientMessage", "ClientMessage"),
																																																          new System.Data.Common.DataColumnMapping("ClientItem", "ClientItem"),
																																																          new System.Data.Common.DataColumnMapping("ErrCode", "ErrCode"),
																																																          new System.Data.Common.DataColumnMapping("ClientActivity", "ClientActivity"),
																																																          new System.Data.Common.DataColumnMapping("ClientStatus", "ClientStatus"),
																																																          new System.Data.Common.DataColumnMapping("susLogName", "susLogName"),
																																																          new System.Data.Common.DataColumnMapping("ClientSUSID", "ClientSUSID"),
																																																          new System.Data.Common.DataColumnMapping("susLogFileID", "susLogFileID")})});
            // 
            // sqlSelectCommand1
            // 
            this.sqlSelectCommand1.CommandText = "SELECT CompName, LogDate, LogTime, ClientIP, ClientType, ClientVersion, ClientLang" +
                "uage, ClientMessage, ClientItem, ErrCode, ClientActivity, ClientStatus, susLogN" +
                "ame, ClientSUSID, susLogFileID FROM v_susLogEntries";
            this.sqlSelectCommand1.Connection = this.conSQL;
            // 
            // conSQL
            // 
            this.conSQL.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
            // 
            // dsSusLogEntries1
            // 
            this.dsSusLogEntries1.DataSetName = "dsSusLogEntries";
            this.dsSusLogEntries1.Locale = new System.Globalization.CultureInfo("en-US");
            this.Load += new System.EventHandler(this.Page_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dsSusLogEntries1)).EndInit();

		}
		#endregion
	}
}
