namespace SUSReport {
	using System;
	using System.Web ; 
	using System.Web.UI ;
    using System.Web.UI.WebControls; 
    using System.Web.UI.HtmlControls ;

	/// <summary>
	/// Summary description for SUSAdmin.
	/// </summary>
	public class SUSAdmin : System.Web.UI.Page
	{
		/// <summary>
		/// Static page with no server-side logic beyond the designer wiring.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load handler is attached before
			// the page raises Load.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
