namespace SUSReport
{
	/// <summary>
	/// Summary description for SUSAddTask.
	/// </summary>
	using System;
	using System.Data ; 
	using System.Web ; 
	using System.Web.SessionState ; 
	using System.Web.UI ;
    using System.Web.UI.WebControls; 
    using System.Web.UI.HtmlControls ;

	/// <summary>
	/// Page that queues a host and log path into dbo.susLogTasks for a later import run; it does
	/// not read the log itself.
	/// </summary>
	public class SUSAddTask : System.Web.UI.Page
	{
		protected System.Data.SqlClient.SqlConnection conSQL;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.TextBox txtHost;
        protected System.Web.UI.WebControls.TextBox txtLogPath;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvHostName;
        protected System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvLogPath;
        protected System.Web.UI.WebControls.Label lblResults;
        protected System.Web.UI.WebControls.Button btnAdd;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            // Nothing is stored unless both required fields were filled in, whether or not the
            // browser ran the validators.
            if (!Page.IsValid)
                return;
            // Values come from the raw posted form rather than the TextBox controls, so a missing
            // field arrives as null and is passed on as an empty string below.
            string strHost = Request.Form["txtHost"];
            string strLogPath = Request.Form["txtLogPath"];
            System.Data.SqlClient.SqlCommand sqlCmd = new System.Data.SqlClient.SqlCommand();

            // Both values travel as parameters, so quotes or brackets in a host name or path reach
            // the table unchanged.
            sqlCmd.CommandText = "Insert into dbo.susLogTasks (susHost, susLogPath) values (@susHost, @susLogPath)";
            sqlCmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@susHost", strHost == null ? "" : strHost));
            sqlCmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@susLogPath", strLogPath == null ? "" : strLogPath));
            sqlCmd.Connection = conSQL;

            // The open connection is closed whether or not the insert succeeds.
            conSQL.Open();
            try
            {
                sqlCmd.ExecuteNonQuery();
            }
            finally
            {
                conSQL.Close();
            }
            // Fields are cleared only after a successful insert, so a failed insert leaves the
            // typed values in place.
            txtHost.Text = "";
            txtLogPath.Text = "";
            lblResults.Text = "The task was added to database.  The task will run at the next interval";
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
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            this.conSQL.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
