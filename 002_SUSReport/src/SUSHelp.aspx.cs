namespace SUSReport {
	using System;
	using System.Web ; 
	using System.Web.UI ;
    using System.Web.UI.WebControls; 
    using System.Web.UI.HtmlControls ;

	/// <summary>
	/// Summary description for SUSHelp.
	/// </summary>
	public class SUSHelp : System.Web.UI.Page
	{
		/// <summary>
		/// Labels are declared for the help text but nothing in this class sets them.
		/// </summary>
		protected System.Web.UI.WebControls.Label lblClients;
		protected System.Web.UI.WebControls.Label lblLogs;
		protected System.Web.UI.WebControls.Label lblInstalls;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lblLang;

		/// <summary>
		/// Content is static; no data is loaded.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{}

        #region Web Form Designer generated code
        /// <summary>
        /// Raises the Init event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
        override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Designer wiring must come before base.OnInit so Load is hooked in time.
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
