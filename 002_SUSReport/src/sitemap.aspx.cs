namespace SUSReport
{
    using System;
    using System.Web ; 
    using System.Web.UI ;
    using System.Web.UI.WebControls; 
    using System.Web.UI.HtmlControls ;

	/// <summary>
	/// Summary description for Sitemap.
	/// </summary>
	public class Sitemap : System.Web.UI.Page
	{
		/// <summary>
		/// Static page; only the Load handler is wired.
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
			// InitializeComponent must precede base.OnInit so the Load handler is registered
			// first.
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
