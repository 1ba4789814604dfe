/*
 * Runs a user-built search over the log view and shows the matches in a paged grid. SetOptions
 * reads field, operator, keyword and page size from the posted form. It turns the operator code
 * into SQL through ConvertStringToOper and puts a parameterized select on the adapter, and BindDG
 * then fills the typed dataset and binds it. Page_Load binds nothing, so the grid is filled only
 * by the search button or a page change, each calling SetOptions before BindDG.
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

	public class SUSSearch : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid dgSUSEntries;
		protected System.Data.SqlClient.SqlCommand sqlSelectCommand1;
		protected System.Data.SqlClient.SqlConnection conSQL;
		protected dsSusLogEntries dsSusLogEntries1;
		protected System.Data.SqlClient.SqlDataAdapter daSusLogEntries;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DropDownList cmbPageSize;
		protected System.Web.UI.WebControls.DropDownList cmbSearchField;
		protected System.Web.UI.WebControls.DropDownList cmbOperator;
		protected System.Web.UI.WebControls.TextBox txtKeyword;
		protected System.Web.UI.WebControls.Button btnSearch;

		private void Page_Load(object sender, System.EventArgs e)
		{}

		// Summary description for ConvertStringToOper
		// Converts string equivalent to our desired comparison operator symbol/syntax
		private string ConvertStringToOper(string sOperator, string sFieldValue)
		{
			string strReturnVal="";
			// For "IsLike" with "@FieldValue" the result is "Like '%' + @FieldValue + '%'", a
			// substring match that keeps the keyword a parameter. Any other code returns an empty
			// string, leaving no comparison after the column.
			switch(sOperator)
			{
				case "eq":
					strReturnVal = "= "  + sFieldValue;
					break;
				case "dneq":
					strReturnVal = "<> " + sFieldValue;
					break;
				case "IsLike":
					strReturnVal = "Like '%' + " + sFieldValue + " + '%'";
					break;
			}
			return strReturnVal;
		}

        private void BindDG()
        {
            // Do the sql call and bind the results to the datagrid
            this.daSusLogEntries.Fill(dsSusLogEntries1);
            dgSUSEntries.DataSource = dsSusLogEntries1;
            this.dgSUSEntries.DataBind();
        }

        // Summary description for SetOptions
		private void SetOptions()
		{
			// All three fields must be posted, since ToString is called on each.
			string strField		= Request.Form["cmbSearchField"].ToString();
			string strFieldValue = Request.Form["txtKeyword"].ToString();
			string strOper		= Request.Form["cmbOperator"].ToString();
			int iPageSize		= System.Convert.ToInt32(Request.Form["cmbPageSize"]);
			System.Data.SqlClient.SqlCommand sqlCmd = new System.Data.SqlClient.SqlCommand();

			// A new size can leave the old index past the last page. For example, 100 rows on page
			// 9 at size 10 have only 2 pages at size 50, so the index goes back to 0.
			if(iPageSize!=dgSUSEntries.PageSize)
			{
				dgSUSEntries.CurrentPageIndex=0;
			}
			dgSUSEntries.PageSize=iPageSize;

			strOper = ConvertStringToOper(strOper, "@FieldValue");

			// With field ClientIP and code "eq" this gives "select * from v_suslogentries where
			// [ClientIP] = @FieldValue". The doubled ] keeps the field name inside its brackets.
			sqlCmd.CommandText = string.Format("select * from v_suslogentries where [{0}] {1}", strField.Replace("]", "]]"), strOper);			
			sqlCmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@FieldValue", strFieldValue));
			sqlCmd.Connection = conSQL;
			daSusLogEntries.SelectCommand=sqlCmd;
		}

		public void Page_PageChange(Object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// The index is set first so that SetOptions can still reset it when the posted page
			// size differs.
			dgSUSEntries.CurrentPageIndex = e.NewPageIndex;	
			SetOptions();
			BindDG();
		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			// A new search starts on its first page; the old index may point past its last one.
			dgSUSEntries.CurrentPageIndex = 0;
			SetOptions();
			BindDG();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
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
            this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
            this.conSQL = new System.Data.SqlClient.SqlConnection();
            this.dsSusLogEntries1 = new SUSReport.dsSusLogEntries();
            this.daSusLogEntries = new System.Data.SqlClient.SqlDataAdapter();
            ((System.ComponentModel.ISupportInitialize)(this.dsSusLogEntries1)).BeginInit();
            this.dgSUSEntries.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.Page_PageChange);
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // sqlSelectCommand1
            // 
            this.sqlSelectCommand1.CommandText = "SELECT susLogID, susLogFileID, LogDate, LogTime, ClientSUSID, ClientIP, ClientTyp" +
                "e, ClientActivity, ClientStatus, ClientVersion, ClientLanguage, ClientMessage, C" +
                "lientItem, ErrCode FROM v_suslogentries";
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
            // 
            // daSusLogEntries
            // 
            this.daSusLogEntries.SelectCommand = this.sqlSelectCommand1;
            this.daSusLogEntries.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																									   new System.Data.Common.DataTableMapping("Table", "v_suslogentries", new System.Data.Common.DataColumnMapping[] {
																																																 new System.Data.Common.DataColumnMapping("susLogID", "susLogID"),
																																																 new System.Data.Common.DataColumnMapping("susLogFileID", "susLogFileID"),
																																																 new System.Data.Common.DataColumnMapping("LogDate", "LogDate"),
																																																 new System.Data.Common.DataColumnMapping("LogTime", "LogTime"),
																																																 new System.Data.Common.DataColumnMapping("ClientSUSID", "ClientSUSID"),
																																																 new System.Data.Common.DataColumnMapping("ClientIP", "ClientIP"),
																																																 new System.Data.Common.DataColumnMapping("ClientType", "ClientType"),
																																																 new System.Data.Common.DataColumnMapping("ClientActivity", "ClientActivity"),
																																																 new System.Data.Common.DataColumnMapping("ClientStatus", "ClientStatus"),
																																																 new System.Data.Common.DataColumnMapping("ClientVersion", "ClientVersion"),
																																																 new System.Data.Common.DataColumnMapping("ClientLanguage", "ClientLanguage"),
																																																 new System.Data.Common.DataColumnMapping("ClientMessage", "ClientMessage"),
																																																 new System.Data.Common.DataColumnMapping("ClientItem", "ClientItem"),
																																																 new System.Data.Common.DataColumnMapping("ErrCode", "ErrCode")})});
            this.Load += new System.EventHandler(this.Page_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dsSusLogEntries1)).EndInit();

		}
		#endregion
	}
}
