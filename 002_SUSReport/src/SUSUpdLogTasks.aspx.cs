/*
 * An ASP.NET page lists susLogTasks rows (host and log path) in a pageable DataGrid, with in-place
 * edit and delete. Edit, update, cancel and paging come through the grid's events. A delete
 * arrives instead as a postback carrying hidden form fields that Page_Load reads. Each handler
 * refills the DataSet, which is new and empty on every request, through BindDG. The adapter has
 * only select and update commands, so a delete runs its own SqlCommand on the shared connection.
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
	/// Summary description for SUSUpdTask.
	/// </summary>
	public class SUSUpdTask : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				BindDG();
			}
			else
			{
				// On a postback, custom_action "delete" names the row in custom_deleteID.
				// Convert.ToInt32 gives 0 for a missing field and throws for non-numeric text.
				string action = Request.Form["custom_action"];
				if(action == "delete")
				{
					int myid = System.Convert.ToInt32(Request.Form["custom_deleteID"]);
					dgSUSTasks_DeleteCommand(myid);

				}
			}
		}
		private void dgSUSTasks_EditCommand(object source, DataGridCommandEventArgs e)
		{
			dgSUSTasks.EditItemIndex = e.Item.ItemIndex;
			BindDG();
		}

		private void dgSUSTasks_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The DataSet must be filled before the row at DataSetIndex can be written.
			BindDG();
			TextBox temptb = (TextBox) e.Item.Cells[1].FindControl("Host");
			string strHost= temptb.Text;

			TextBox temptb1 = (TextBox) e.Item.Cells[1].FindControl("LogPath");
			string strLogPath = temptb1.Text;
			this.dsLogTasks1.Tables["susLogTasks"].Rows[e.Item.DataSetIndex]["susHost"] = strHost;
			this.dsLogTasks1.Tables["susLogTasks"].Rows[e.Item.DataSetIndex]["susLogPath"] = strLogPath;
			// The UPDATE matches only the original susLogTaskID, so it overwrites whatever host
			// and path the row holds now.
			DataSet newDS1 = dsLogTasks1.GetChanges(DataRowState.Modified);
			daSUSTasks.Update(newDS1,"susLogTasks");
			dsLogTasks1.AcceptChanges();
			dgSUSTasks.EditItemIndex =-1;
			BindDG();
		}

		private void dgSUSTasks_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			dgSUSTasks.EditItemIndex = -1;
			BindDG();
		}

		/// <summary>
		/// Deletes one task by ID, then rebinds so the grid no longer shows it.
		/// </summary>
		private void dgSUSTasks_DeleteCommand(int isusTaskID)
		{
			// build sql sommand to delete a row
			SqlCommand sqlDeliteCommand = new SqlCommand();
			sqlDeliteCommand.CommandText = "Delete from dbo.susLogTasks where susLogTaskID = @susLogTaskID";
			sqlDeliteCommand.Parameters.Add("@susLogTaskID", SqlDbType.Int).Value = isusTaskID;
			sqlDeliteCommand.Connection = conSQL;
			// The connection is opened just for this command. The finally block closes it even if
			// the DELETE throws.
			conSQL.Open();
			try
			{
				sqlDeliteCommand.ExecuteNonQuery();
			}
			finally
			{
				conSQL.Close();
			}
			// The edit row is left before binding, as the rows below the deleted one move up.
			dgSUSTasks.EditItemIndex = -1;
			BindDG();

		}

		protected System.Data.SqlClient.SqlConnection conSQL;
		protected System.Data.SqlClient.SqlDataAdapter daSUSTasks;
		protected System.Data.SqlClient.SqlCommand sqlSelectCommand1;
		protected System.Data.SqlClient.SqlCommand sqlUpdateCommand1;
		protected dsLogTasks dsLogTasks1;
		protected System.Web.UI.WebControls.DataGrid dgSUSTasks;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		/// <summary>
		/// Refills the DataSet from susLogTasks and rebinds the grid. The edit and page indexes
		/// must be set before this call.
		/// </summary>
		private void BindDG()
		{
			daSUSTasks.Fill(dsLogTasks1);

			dgSUSTasks.DataSource = dsLogTasks1;
			dgSUSTasks.DataBind();
		}

		// Occurs when someone navigates to a different results page
		public void Page_PageChange(object sender, DataGridPageChangedEventArgs e) 
		{ 
			dgSUSTasks.CurrentPageIndex = e.NewPageIndex; 
			BindDG(); 
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before the Load event, because it creates the connection,
		/// adapter and DataSet that the handlers use.
		/// </summary>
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
			this.daSUSTasks = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
			this.sqlUpdateCommand1 = new System.Data.SqlClient.SqlCommand();
			this.dsLogTasks1 = new dsLogTasks();
			((System.ComponentModel.ISupportInitialize)(this.dsLogTasks1)).BeginInit();
			// 
			// conSQL
			// 
			this.conSQL.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
			// 
			// daSUSTasks
			// 
			this.daSUSTasks.SelectCommand = this.sqlSelectCommand1;
			this.daSUSTasks.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																								 new System.Data.Common.DataTableMapping("Table", "susLogTasks", new System.Data.Common.DataColumnMapping[] {
																																																				new System.Data.Common.DataColumnMapping("susLogTaskID", "susLogTaskID"),
																																																				new System.Data.Common.DataColumnMapping("susHost", "susHost"),
																																																				new System.Data.Common.DataColumnMapping("susLogPath", "susLogPath")})});
			// 
			// sqlSelectCommand1
			// 
			this.sqlSelectCommand1.CommandText = "SELECT susLogTaskID, susHost, susLogPath FROM susLogTasks";
			this.sqlSelectCommand1.Connection = this.conSQL;
			// 
			// sqlUpdateCommand1
			// 
			this.daSUSTasks.UpdateCommand = this.sqlUpdateCommand1;
			this.sqlUpdateCommand1.CommandText = "UPDATE susLogTasks SET susHost = @susHost, susLogPath = @susLogPath WHERE (susLogTaskID = @Original_susLogTaskID)";
			this.sqlUpdateCommand1.Connection = this.conSQL;
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@susHost", System.Data.SqlDbType.NVarChar, 255, "susHost"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@susLogPath", System.Data.SqlDbType.NVarChar, 255, "susLogPath"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_susLogTaskID", System.Data.SqlDbType.Int, 4, System.Data.ParameterDirection.Input, false, ((System.Byte)(10)), ((System.Byte)(0)), "susLogTaskID", System.Data.DataRowVersion.Original, null));
			// 
			// dsLogTasks1
			// 
			this.dsLogTasks1.DataSetName = "dsLogTasks";
			this.dsLogTasks1.Locale = new System.Globalization.CultureInfo("en-US");
			this.dgSUSTasks.PageIndexChanged += new DataGridPageChangedEventHandler(this.Page_PageChange);
			this.dgSUSTasks.CancelCommand +=new DataGridCommandEventHandler(dgSUSTasks_CancelCommand);
			this.dgSUSTasks.EditCommand +=new DataGridCommandEventHandler(dgSUSTasks_EditCommand);
			this.dgSUSTasks.UpdateCommand +=new DataGridCommandEventHandler(dgSUSTasks_UpdateCommand);
			this.Load += new System.EventHandler(this.Page_Load);
			((System.ComponentModel.ISupportInitialize)(this.dsLogTasks1)).EndInit();

		}
		#endregion
	}
}
