/*
 * Counts rows in the SUS report database on each page load and shows each count in a label.
 * GetValues sends four count queries through ConnectToDB, which runs each one on the shared
 * connection and returns the scalar as a string. InitializeComponent, called from OnInit, sets the
 * connection string from app settings and hooks Page_Load, so it must run before Load.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SUSReport
{
	/// <summary>
	/// This shows statistics about the SUS server and clients
	/// </summary>	
	public class _default : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblClients;
		protected System.Web.UI.WebControls.Label lblLogs;
		/// <summary>
		/// One connection is shared by every query; ConnectToDB opens and closes it for each call.
		/// </summary>
		protected System.Data.SqlClient.SqlConnection conSQL;
		protected System.Data.SqlClient.SqlDataAdapter daSusRpt;
		protected System.Data.SqlClient.SqlCommand sqlSelectCommand1;
		protected System.Web.UI.WebControls.Label lblInstalls;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lblLang;
	
		private void Page_Load(object sender, System.EventArgs e)
		{			
			GetValues();			
		}

		private void GetValues()
		{
			// ConnectToDB returns a string, so the count is parsed back to an int here.
			int iClients = Convert.ToInt32(ConnectToDB("select count(*) from dbo.susClientNodes"));
			lblClients.Text = iClients.ToString();
			
			int iLogs = Convert.ToInt32(ConnectToDB("select count(*) from dbo.susLogs"));
			lblLogs.Text = iLogs.ToString();

			// COUNT(DISTINCT) skips NULL ClientLanguage values, so entries with no language add
			// nothing.
			int iLangs = Convert.ToInt32(ConnectToDB("select count(distinct ClientLanguage) from dbo.susLogEntry"));
			lblLang.Text = iLangs.ToString();

			// Counts only log entries whose activity is 'i' and whose status is 'r' or 's'.
			int iInstalls = Convert.ToInt32(ConnectToDB("select count(ClientActivity) from dbo.susLogEntry where ClientActivity ='i' and (ClientStatus = 'r' or ClientStatus = 's')"));
			lblInstalls.Text = iInstalls.ToString();
		}

		/// <summary>
		/// This function connects to the database with the sql passed in
		/// </summary>
		/// <param name="sSQL">SQL String to be executed</param>
		private string ConnectToDB(string sSQL)
		{					
			SqlCommand oCommand = new SqlCommand();
			oCommand.CommandText = sSQL;
			// A new command is built for each call, but all of them use the shared conSQL.
			oCommand.Connection = conSQL;
			daSusRpt.SelectCommand = oCommand;
			// The connection is opened and closed around each query, so each of the four counts
			// uses its own open; it is closed even if ExecuteScalar throws.
			conSQL.Open();
			object o;
			try
			{
				o = oCommand.ExecuteScalar();
			}
			finally
			{
				conSQL.Close();
			}

			string sRetVal = o.ToString();
			return sRetVal;
		}		

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so Page_Load is already attached when
			// Load fires.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
			this.conSQL = new System.Data.SqlClient.SqlConnection();
			this.daSusRpt = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
			// 
			// conSQL
			// 
			this.conSQL.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
			// 
			// daSusRpt
			// 
			this.daSusRpt.SelectCommand = this.sqlSelectCommand1;
			this.daSusRpt.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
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
			// 
			// sqlSelectCommand1
			// 
			this.sqlSelectCommand1.CommandText = "SELECT susLogID, susLogFileID, LogDate, LogTime, ClientSUSID, ClientIP, ClientTyp" +
				"e, ClientActivity, ClientStatus, ClientVersion, ClientLanguage, ClientMessage, C" +
				"lientItem, ErrCode FROM v_suslogentries";
			this.sqlSelectCommand1.Connection = this.conSQL;
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
