/*
 * Lets installutil register the executable as the Windows service SUSRptSvc, shown as "SUS
 * Reporting Service", with manual start under the LocalSystem account; its ServiceName matches the
 * one the service class sets.
 */
namespace SUSRptSvc
{
	using System.ComponentModel;
	using System.Configuration.Install;
	using System.ServiceProcess;

	[RunInstaller(true)]
	public class SUSRptSvcInstaller : Installer
	{
		internal ServiceInstaller ServiceInstaller1;
		internal ServiceProcessInstaller ServiceProcessInstaller1;
		private Container components = null;

		public SUSRptSvcInstaller()
		{
			InitializeComponent();			
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.ServiceInstaller1 = new System.ServiceProcess.ServiceInstaller();
			this.ServiceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
			ServiceInstaller1.DisplayName = "SUS Reporting Service";
			ServiceInstaller1.ServiceName = "SUSRptSvc";
			ServiceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Manual;
		
			ServiceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
			ServiceProcessInstaller1.Password = null;
			ServiceProcessInstaller1.Username = null;

			this.Installers.AddRange(new System.Configuration.Install.Installer[] {this.ServiceInstaller1, this.ServiceProcessInstaller1});
		}
	}
}
