/*
 * Shows every view row whose column, named by the first query-string key, equals that key's value,
 * in a paged grid. SetSQL builds a parameterized select on the adapter, and BindDG fills the typed
 * dataset and binds the grid. The first request and each page change run both, in that order,
 * because the command is rebuilt on every request that binds.
 */
namespace SUSReport
{
    using System;
    using System.Data ; 
    using System.Web ; 
    using System.Web.SessionState ; 
    using System.Web.UI ;
    using System.Web.UI.WebControls; 
    using System.Web.UI.HtmlControls ;
   

    public class SUSDetail : System.Web.UI.Page
    {
        protected System.Data.SqlClient.SqlConnection conSQL;
        protected System.Data.SqlClient.SqlDataAdapter daSusLogEntries;
        protected dsSusLogEntries dsSusLogEntries1;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Data.SqlClient.SqlCommand sqlSelectCommand1;
        protected System.Web.UI.WebControls.DataGrid dgSUSDetailResults;

        private void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.Page.IsPostBack) 
			{
				SetSQL();
				BindDG();
            }
		}

		private void SetSQL()
		{
			// At least one query-string pair is needed. For ?ClientSUSID=abc the key becomes the
			// column and abc the parameter, giving "where [ClientSUSID] = @KeyValue".
			string strKey = Request.QueryString.GetKey(0).ToString();
			string strKeyValue = Request.QueryString.Get(0).ToString();
			System.Data.SqlClient.SqlCommand sqlCmd = new System.Data.SqlClient.SqlCommand();
			// Doubling ] keeps the whole key inside the brackets as one column name.
			sqlCmd.CommandText = string.Format("select * from v_suslogentries where [{0}] = @KeyValue", strKey.Replace("]", "]]"));
			sqlCmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@KeyValue", strKeyValue));
			sqlCmd.Connection = conSQL;
			daSusLogEntries.SelectCommand = sqlCmd;
		}

        private void BindDG()
        {
            // Do the sql call and bind the results to the datagrid
            this.daSusLogEntries.Fill(dsSusLogEntries1);
            dgSUSDetailResults.DataSource = dsSusLogEntries1;
            this.dgSUSDetailResults.DataBind();
        }

		private void Page_PageChange(object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// Postbacks skip the load-time binding, so the new page index only shows once the
			// command is rebuilt and the grid refilled here.
			dgSUSDetailResults.CurrentPageIndex = e.NewPageIndex; 
			SetSQL();
			BindDG();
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
            this.conSQL = new System.Data.SqlClient.SqlConnection();
            this.daSusLogEntries = new System.Data.SqlClient.SqlDataAdapter();
            this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
            this.dsSusLogEntries1 = new SUSReport.dsSusLogEntries();
            ((System.ComponentModel.ISupportInitialize)(this.dsSusLogEntries1)).BeginInit();
            this.dgSUSDetailResults.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.Page_PageChange);
            this.conSQL.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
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
