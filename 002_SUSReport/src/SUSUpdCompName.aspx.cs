/*
 * An ASP.NET page lists the susClientNodes rows in a pageable DataGrid and lets a user edit a
 * row's computer name and last IP. OnInit builds a new, empty typed DataSet and a SQL adapter on
 * every request. Every handler refills that DataSet through BindDG before it uses or shows rows.
 * An update writes the edited values into the refilled row, then sends only the modified rows
 * through the adapter.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace SUSReport
{
	/// <summary>
	/// Summary description for SUSUpdCompName.
	/// </summary>
	public class SUSUpdCompName: System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.DataGrid dgSUSEntries;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if (!IsPostBack)
			{
				BindDG();
			}

		}
		/// <summary>
		/// ItemIndex is relative to the page shown, which is what EditItemIndex expects.
		/// </summary>
		private void dgSUSEntries_EditCommand(object source, DataGridCommandEventArgs e)
		{
			dgSUSEntries.EditItemIndex = e.Item.ItemIndex;
			BindDG();
		}

		private void dgSUSEntries_UpdateCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The DataSet is empty on each request, so it must be filled before the row at
			// DataSetIndex can be changed.
			BindDG();
			// FindControl returns null if no text box has that ID, and reading Text then throws.
			TextBox temptb = (TextBox) e.Item.Cells[1].FindControl("CompName");
			string strCompName = temptb.Text;

			TextBox temptb1 = (TextBox) e.Item.Cells[1].FindControl("IP");
			string strIP = temptb1.Text;
			// DataSetIndex counts from the start of the source, not the page; with PageSize 10,
			// the third row on page index 1 is row 12.
			this.dsClientNodes1.Tables["susClientNodes"].Rows[e.Item.DataSetIndex]["CompName"] = strCompName;
			this.dsClientNodes1.Tables["susClientNodes"].Rows[e.Item.DataSetIndex]["CompLastIP"] = strIP;
			// The UPDATE matches all original column values, so a row changed elsewhere since the
			// Fill affects nothing and the adapter throws DBConcurrencyException.
			DataSet newDS1 = dsClientNodes1.GetChanges(DataRowState.Modified);
			daClientNodes.Update(newDS1,"susClientNodes");
			// Update accepts only the copy returned by GetChanges, so the original set is accepted
			// here.
			dsClientNodes1.AcceptChanges();
			dgSUSEntries.EditItemIndex =-1;
			BindDG();
		}

		private void dgSUSEntries_CancelCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			dgSUSEntries.EditItemIndex = -1;
			BindDG();
		}

		protected System.Data.SqlClient.SqlConnection conSQL;
		protected System.Data.SqlClient.SqlDataAdapter daClientNodes;
		protected System.Data.SqlClient.SqlCommand sqlSelectCommand1;
		protected System.Data.SqlClient.SqlCommand sqlInsertCommand1;
		protected System.Data.SqlClient.SqlCommand sqlUpdateCommand1;
		protected System.Data.SqlClient.SqlCommand sqlDeleteCommand1;
		protected dsClientNodes dsClientNodes1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		/// <summary>
		/// Fills the DataSet from the database and binds the grid to it.
		/// </summary>
		private void BindDG()
		{
			daClientNodes.Fill(dsClientNodes1);

			dgSUSEntries.DataSource = dsClientNodes1;
			dgSUSEntries.DataBind();
		}

		// Occurs when someone navigates to a different results page
		public void Page_PageChange(object sender, DataGridPageChangedEventArgs e) 
		{ 
			dgSUSEntries.CurrentPageIndex = e.NewPageIndex; 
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
			this.daClientNodes = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlDeleteCommand1 = new System.Data.SqlClient.SqlCommand();
			this.sqlInsertCommand1 = new System.Data.SqlClient.SqlCommand();
			this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
			this.sqlUpdateCommand1 = new System.Data.SqlClient.SqlCommand();
			this.dsClientNodes1 = new dsClientNodes();
			((System.ComponentModel.ISupportInitialize)(this.dsClientNodes1)).BeginInit();
			this.dgSUSEntries.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.Page_PageChange);
			this.dgSUSEntries.CancelCommand +=new DataGridCommandEventHandler(dgSUSEntries_CancelCommand);
			this.dgSUSEntries.EditCommand +=new DataGridCommandEventHandler(dgSUSEntries_EditCommand);
			this.dgSUSEntries.UpdateCommand +=new DataGridCommandEventHandler(dgSUSEntries_UpdateCommand);
			// 
			// conSQL
			// 
			this.conSQL.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
			// 
			// daClientNodes
			// 
			this.daClientNodes.DeleteCommand = this.sqlDeleteCommand1;
			this.daClientNodes.InsertCommand = this.sqlInsertCommand1;
			this.daClientNodes.SelectCommand = this.sqlSelectCommand1;
			this.daClientNodes.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																									 new System.Data.Common.DataTableMapping("Table", "susClientNodes", new System.Data.Common.DataColumnMapping[] {
																																																		 new System.Data.Common.DataColumnMapping("CompID", "CompID"),
																																																		 new System.Data.Common.DataColumnMapping("CompName", "CompName"),
																																																		 new System.Data.Common.DataColumnMapping("CompSUSID", "CompSUSID"),
																																																		 new System.Data.Common.DataColumnMapping("CompLastIP", "CompLastIP")})});
			this.daClientNodes.UpdateCommand = this.sqlUpdateCommand1;
			// 
			// sqlDeleteCommand1
			// 
			this.sqlDeleteCommand1.CommandText = "DELETE FROM susClientNodes WHERE (CompID = @Original_CompID) AND (CompLastIP = @Or" +
				"iginal_CompLastIP) AND (CompName = @Original_CompName OR @Original_CompName IS " +
				"NULL AND CompName IS NULL) AND (CompSUSID = @Original_CompSUSID)";
			this.sqlDeleteCommand1.Connection = this.conSQL;
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_CompID", System.Data.SqlDbType.Int, 9, System.Data.ParameterDirection.Input, false, ((System.Byte)(18)), ((System.Byte)(0)), "CompID", System.Data.DataRowVersion.Original, null));
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_CompLastIP", System.Data.SqlDbType.NVarChar, 15, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "CompLastIP", System.Data.DataRowVersion.Original, null));
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_CompName", System.Data.SqlDbType.NVarChar, 50, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "CompName", System.Data.DataRowVersion.Original, null));
			this.sqlDeleteCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_CompSUSID", System.Data.SqlDbType.NVarChar, 33, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "CompSUSID", System.Data.DataRowVersion.Original, null));
			// 
			// sqlInsertCommand1
			// 
			this.sqlInsertCommand1.CommandText = "INSERT INTO susClientNodes(CompName, CompSUSID, CompLastIP) VALUES (@CompName, @C" +
				"ompSUSID, @CompLastIP); SELECT CompID, CompName, CompSUSID, CompLastIP FROM susC" +
				"lientNodes WHERE (CompID = @@IDENTITY)";
			this.sqlInsertCommand1.Connection = this.conSQL;
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@CompName", System.Data.SqlDbType.NVarChar, 50, "CompName"));
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@CompSUSID", System.Data.SqlDbType.NVarChar, 33, "CompSUSID"));
			this.sqlInsertCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@CompLastIP", System.Data.SqlDbType.NVarChar, 15, "CompLastIP"));
			// 
			// sqlSelectCommand1
			// 
			this.sqlSelectCommand1.CommandText = "SELECT CompID, CompName, CompSUSID, CompLastIP FROM susClientNodes";
			this.sqlSelectCommand1.Connection = this.conSQL;
			// 
			// sqlUpdateCommand1
			// 
			this.sqlUpdateCommand1.CommandText = "UPDATE susClientNodes SET CompName = @CompName, CompSUSID = @CompSUSID, CompLastI" +
				"P = @CompLastIP WHERE (CompID = @Original_CompID) AND (CompLastIP = @Original_Co" +
				"mpLastIP) AND (CompName = @Original_CompName OR @Original_CompName IS NULL AND " +
				"CompName IS NULL) AND (CompSUSID = @Original_CompSUSID); SELECT CompID, CompName" +
				", CompSUSID, CompLastIP FROM susClientNodes WHERE (CompID = @CompID)";
			this.sqlUpdateCommand1.Connection = this.conSQL;
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@CompName", System.Data.SqlDbType.NVarChar, 50, "CompName"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@CompSUSID", System.Data.SqlDbType.NVarChar, 33, "CompSUSID"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@CompLastIP", System.Data.SqlDbType.NVarChar, 15, "CompLastIP"));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_CompID", System.Data.SqlDbType.Int, 9, System.Data.ParameterDirection.Input, false, ((System.Byte)(18)), ((System.Byte)(0)), "CompID", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_CompLastIP", System.Data.SqlDbType.NVarChar, 15, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "CompLastIP", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_CompName", System.Data.SqlDbType.NVarChar, 50, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "CompName", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Original_CompSUSID", System.Data.SqlDbType.NVarChar, 33, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "CompSUSID", System.Data.DataRowVersion.Original, null));
			this.sqlUpdateCommand1.Parameters.Add(new System.Data.SqlClient.SqlParameter("@CompID", System.Data.SqlDbType.Int, 9, System.Data.ParameterDirection.Input, false, ((System.Byte)(18)), ((System.Byte)(0)), "CompID", System.Data.DataRowVersion.Current, null));
			// 
			// dsClientNodes1
			// 
			this.dsClientNodes1.DataSetName = "dsClientNodes";
			this.dsClientNodes1.Locale = new System.Globalization.CultureInfo("en-US");
			this.Load += new System.EventHandler(this.Page_Load);
			((System.ComponentModel.ISupportInitialize)(this.dsClientNodes1)).EndInit();

		}
		#endregion

	}
}
