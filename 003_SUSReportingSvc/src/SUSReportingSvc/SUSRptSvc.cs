/*
 * Runs as a Windows service that copies W3C extended-format logs from the folders listed in
 * dbo.suslogtasks into a temp folder, parses the lines that request wutrack.bin, and stores one
 * row per line through a stored procedure. Each file cycle rereads the settings, copies only new
 * or changed logs (tracked by name, size and write time in dbo.suslogs), then parses every file in
 * the temp folder and deletes or moves it. A second timer, when enabled, takes computers listed in
 * v_susNoCompName, checks each one's registry PingID against its stored SUS ID, and writes the
 * remote computer name back. Parsing shares state through fields: the column positions set by each
 * #Fields header, and the client IP, date and time of the current line, which GetSusEntries reads
 * when it inserts.
 */
namespace SUSReportingSvc
{
	using System;
	using System.IO;
	using System.Data;
	using System.Data.SqlTypes;
	using System.Data.SqlClient;
	using System.Diagnostics;
	using System.Timers;
	using Microsoft.Win32;


	public class SUSRptSvc : System.ServiceProcess.ServiceBase
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Zero-based positions of these fields in a data line, set by SetFieldItems from the
		/// latest #Fields header; they stay 0 until a header is read.
		/// </summary>
		private int iDateField, iTimeField, iURIStemField, iURIQueryField, iIPField;
		/// <summary>
		/// Folder that logs are copied into and parsed from, read from LogTempDir.
		/// </summary>
		private string sTempDir;
		/// <summary>
		/// When true a parsed file is deleted, otherwise it is moved to sProcDir.
		/// </summary>
		private bool bDelAfterProc;
		private string sProcDir;
		/// <summary>
		/// Set for the line being parsed and read by GetSusEntries when it inserts, so they always
		/// hold the last parsed line's values.
		/// </summary>
		private string sClientIP;
		private DateTime dtLogDate, dtLogTime;
		/// <summary>
		/// Opened and closed around each command by the file-processing methods; the computer-name
		/// lookup runs on conSql2 and conSql3, so the two timers do not share this connection.
		/// </summary>
		private SqlConnection conSql;
		private System.Timers.Timer tmSUSRptSvc;
		private System.Timers.Timer tmCompLookup;
		private System.Data.SqlClient.SqlCommand sqlSelectCommand1;
		/// <summary>
		/// Typed data set refilled by each GetMissingCompNames run; it is cleared first so rows
		/// from earlier runs do not pile up.
		/// </summary>
		private dsNoCompName dsNoCompName1;
		private System.Data.SqlClient.SqlConnection conSql2;
		private System.Data.SqlClient.SqlConnection conSql3;
		/// <summary>
		/// The select commands given to these adapters at setup are replaced by the methods that
		/// fill them.
		/// </summary>
		private System.Data.SqlClient.SqlDataAdapter daSUSLogs;
		private System.Data.SqlClient.SqlCommand sqlSelectCommand2;
		private System.Data.SqlClient.SqlDataAdapter daSUSLogTasks;
		private System.Data.SqlClient.SqlCommand sqlSelectCommand3;
		private System.Data.SqlClient.SqlConnection conSql4;
		private System.Data.SqlClient.SqlDataAdapter daSQL;

		public SUSRptSvc()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		// The main entry point for the process
		static void Main()
		{
			System.ServiceProcess.ServiceBase[] ServicesToRun;
	
			// ServiceBase.Run hands the instance to the service control manager and blocks while
			// the service runs; OnStart is called from there.
			ServicesToRun = new System.ServiceProcess.ServiceBase[] { new SUSRptSvc() };

			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Configuration.AppSettingsReader configurationAppSettings = new System.Configuration.AppSettingsReader();
			this.conSql = new System.Data.SqlClient.SqlConnection();
			this.daSQL = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand1 = new System.Data.SqlClient.SqlCommand();
			this.tmSUSRptSvc = new System.Timers.Timer();
			this.tmCompLookup = new System.Timers.Timer();
			this.dsNoCompName1 = new dsNoCompName();
			this.conSql2 = new System.Data.SqlClient.SqlConnection();
			this.conSql3 = new System.Data.SqlClient.SqlConnection();
			this.daSUSLogs = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand2 = new System.Data.SqlClient.SqlCommand();
			this.daSUSLogTasks = new System.Data.SqlClient.SqlDataAdapter();
			this.sqlSelectCommand3 = new System.Data.SqlClient.SqlCommand();
			this.conSql4 = new System.Data.SqlClient.SqlConnection();
			((System.ComponentModel.ISupportInitialize)(this.tmSUSRptSvc)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tmCompLookup)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dsNoCompName1)).BeginInit();
			// 
			// conSql
			//
			this.conSql.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
			// 
			// daSQL
			// 
			this.daSQL.SelectCommand = this.sqlSelectCommand1;
			this.daSQL.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																							 new System.Data.Common.DataTableMapping("Table", "v_susNoCompName", new System.Data.Common.DataColumnMapping[] {
																																																 new System.Data.Common.DataColumnMapping("CompLastIP", "CompLastIP"),
																																																 new System.Data.Common.DataColumnMapping("CompSUSID", "CompSUSID")})});
			// 
			// sqlSelectCommand1
			// 
			this.sqlSelectCommand1.CommandText = "SELECT CompLastIP, CompSUSID FROM v_susNoCompName";
			this.sqlSelectCommand1.Connection = this.conSql;
			// 
			// tmSUSRptSvc
			//
			this.tmSUSRptSvc.Elapsed += new System.Timers.ElapsedEventHandler(this.tmSUSRptSvc_Elapsed);
			//
			// tmCompLookup
			//
			// Started by GetSettings, as the settings allow, once the service starts.
			this.tmCompLookup.Enabled = false;
			this.tmCompLookup.Elapsed += new System.Timers.ElapsedEventHandler(this.tmCompLookup_Elapsed);
			//
			// dsNoCompName1
			//
			this.dsNoCompName1.DataSetName = "dsNoCompName";
			this.dsNoCompName1.Locale = new System.Globalization.CultureInfo("en-US");
			//
			// conSql2
			//
			this.conSql2.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
			// 
			// conSql3
			//
			this.conSql3.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
			// 
			// daSUSLogs
			// 
			this.daSUSLogs.SelectCommand = this.sqlSelectCommand2;
			this.daSUSLogs.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																								new System.Data.Common.DataTableMapping("Table", "susLogs", new System.Data.Common.DataColumnMapping[] {
																																																			new System.Data.Common.DataColumnMapping("susLogDateTime", "susLogDateTime"),
																																																			new System.Data.Common.DataColumnMapping("susLogSize", "susLogSize")})});
			// 
			// sqlSelectCommand2
			// 
			this.sqlSelectCommand2.CommandText = "SELECT susLogDateTime, susLogSize FROM susLogs";
			this.sqlSelectCommand2.Connection = this.conSql;
			// 
			// daSUSLogTasks
			// 
			this.daSUSLogTasks.SelectCommand = this.sqlSelectCommand3;
			this.daSUSLogTasks.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
																									new System.Data.Common.DataTableMapping("Table", "susLogTasks", new System.Data.Common.DataColumnMapping[] {
																																																				  new System.Data.Common.DataColumnMapping("susHost", "susHost"),
																																																				  new System.Data.Common.DataColumnMapping("susLogPath", "susLogPath")})});
			// 
			// sqlSelectCommand3
			// 
			this.sqlSelectCommand3.CommandText = "SELECT susHost, susLogPath FROM susLogTasks";
			this.sqlSelectCommand3.Connection = this.conSql;
			// 
			// conSql4
			//
			this.conSql4.ConnectionString = ((string)(configurationAppSettings.GetValue("ConnectionString", typeof(string))));
			// 
			// SUSRptSvc
			//
			this.ServiceName = "SUSRptSvc";
			((System.ComponentModel.ISupportInitialize)(this.tmSUSRptSvc)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tmCompLookup)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dsNoCompName1)).EndInit();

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

		protected override void OnStart(string[] args)
		{
			GetSettings();	//Initial run to fill out settings before timer has a chance to elapse
			// The first cycle runs after one full interval, not at once.
			tmSUSRptSvc.Enabled = true;
		}

		protected override void OnStop()
		{
		}

		private void GetSettings()
		{
			sTempDir = System.Configuration.ConfigurationSettings.AppSettings.Get("LogTempDir");
			bDelAfterProc = Convert.ToBoolean(System.Configuration.ConfigurationSettings.AppSettings.Get("DeleteAfterProc"));
			sProcDir = System.Configuration.ConfigurationSettings.AppSettings.Get("ProcDir");
			// Both intervals are set in seconds, so a setting of 300 gives 300000 ms. A missing
			// value converts to 0, and Timer rejects an interval of 0 with an ArgumentException; a
			// missing flag converts to false.
			tmSUSRptSvc.Interval = (Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings.Get("Timer.Interval")) * 1000);
			tmCompLookup.Enabled = Convert.ToBoolean(System.Configuration.ConfigurationSettings.AppSettings.Get("ComputerNameLookupEnabled"));
			// Setting the Interval restarts the timer's count, so an unchanged one is left alone.
			double dCompInterval = (Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings.Get("CompTimer.Interval")) * 1000);
			if (tmCompLookup.Interval != dCompInterval)
				tmCompLookup.Interval = dCompInterval;
			// all vars using System.Configuration.ConfigurationSettings.AppSettings.Get(name) for AppSettings must reside in app.config
		}

		private void tmSUSRptSvc_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			tmSUSRptSvc.Stop();
			tmSUSRptSvc.Enabled = false;

			// Restarted even when the cycle fails, e.g. while the database is unreachable, so a
			// later cycle tries again.
			try
			{
				// Settings come first because the copy and parse steps use sTempDir, sProcDir and
				// bDelAfterProc.
				GetSettings();
				// Copying runs before parsing, so logs copied in this cycle are parsed in the same
				// cycle.
				GetFileTask();
				GetFilesinDir();
			}
			finally
			{
				tmSUSRptSvc.Enabled = true;
				tmSUSRptSvc.Start();
			}
		}

		private void tmCompLookup_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopped while lookups run so a slow remote registry call cannot overlap the next
			// run; GetMissingCompNames handles its own exceptions, so Start is reached.
			tmCompLookup.Stop();

			GetMissingCompNames();

			tmCompLookup.Start();
		}

		/// <summary>
		/// Maps 1 to 5 onto an entry type; any other value keeps Information. Each call site passes
		/// its own event ID, such as 1000 for a failed insert.
		/// </summary>
		private void WriteEvt(string sMessage, int iMsgType, int iEventID)
		{
			// writes message to the Event log.  Uses EventLog Source of
			// SUSRptSvc, via the SUSRptSvc install in Event Viewer
			// and EventLog.  iMsgType is declared as follows:
			EventLogEntryType eleType = EventLogEntryType.Information;
			switch (iMsgType)
			{
				case 1:	// (Error) Description of error -- Event Log Type 1
					eleType = EventLogEntryType.Error;
					break;
				case 2:	// (Failure audit) -- Event Log Type 16
					eleType = EventLogEntryType.FailureAudit;
					break;
				case 3:	// (Info) -- Event Log Type 4 **The default type**
					eleType = EventLogEntryType.Information;
					break;
				case 4:	// (Success audit) -- Event Log Type 8
					eleType = EventLogEntryType.SuccessAudit;
					break;
				case 5:	// (Warning) -- Event Log Type 2
					eleType = EventLogEntryType.Warning;
					break;
			}
			
			EventLog.WriteEntry("SUSRptSvc", sMessage, eleType, iEventID);
		}

		/// <summary>
		/// First index characters: ("abcde", 2) gives "ab". Substring throws if index exceeds the
		/// length.
		/// </summary>
		private string strLeft(string sString, int index)
		{
			string sRetVal = sString.Substring(0,index);
			return sRetVal;
		}

		/// <summary>
		/// Last index characters: ("abcde", 3) gives "cde".
		/// </summary>
		private string strRight(string sString, int index)
		{
			string sRetVal = sString.Substring(sString.Length-index);
			return sRetVal;
		}

		/// <summary>
		/// Decodes only these six escapes; others, such as %26 or %25, stay encoded. Replace
		/// matches case-sensitively, so %3d is left as it is.
		/// </summary>
		private string ConvertASCII2Text(string sValue)
		{
			sValue = sValue.Replace("%20", " ");
			sValue = sValue.Replace("%21", "!");
			sValue = sValue.Replace("%22", "\"");
			sValue = sValue.Replace("%3D", "=");
			sValue = sValue.Replace("%3F", "?");
			sValue = sValue.Replace("%7C", "|");

			return sValue;
		}

		private void GetFilesinDir()
		{
            // Every file in the temp folder is processed, including files left there by an earlier
            // cycle. The folder is made first, as on a new install no log has been copied there yet.
            CheckFolder(sTempDir);
            string[] directoryFiles = Directory.GetFiles(sTempDir);
			foreach (string file in directoryFiles)
			{
				// An exception from one file ends the loop, and the remaining files wait in the
				// folder for a later cycle.
				splitLog(file, bDelAfterProc);
			}
		}

		/// <summary>
		/// Splits on single spaces, so the header index matches only while fields are separated by
		/// exactly one space. The value is also kept in sClientIP for GetSusEntries.
		/// </summary>
		private string GetIPFromLog(string sLogEntry)
		{
			string[] sLogData = sLogEntry.Split(' ');
			sClientIP = sLogData[iIPField];	//Test parsing with Split. 
			return sClientIP;
		}

		/// <summary>
		/// Convert.ToDateTime parses with the current culture; a time-only value such as 12:34:56
		/// gets today's date attached.
		/// </summary>
		private DateTime GetTimeFromLog(string sLogEntry)
		{
			string[] sLogData = sLogEntry.Split(' ');
			dtLogTime = Convert.ToDateTime(sLogData[iTimeField]);
			return dtLogTime;
		}

		/// <summary>
		/// A date-only value parses to midnight of that day.
		/// </summary>
		private DateTime GetDateFromLog(string sLogEntry)
		{
			string[] sLogData = sLogEntry.Split(' ');
			dtLogDate = Convert.ToDateTime(sLogData[iDateField]);
			return dtLogDate;
		}

		/// <summary>
		/// Each task row names a host and a folder. The host only prefixes the copied file name,
		/// which keeps same-named logs from different hosts apart. Fill opens conSql and closes it
		/// again, since it starts closed.
		/// </summary>
		private void GetFileTask()
		{
			DataSet FileTask = new DataSet();
			SqlCommand cmdFileTask = new SqlCommand();
			cmdFileTask.CommandText = string.Format("select susHost, susLogPath from dbo.suslogtasks");
			cmdFileTask.Connection = conSql;
			daSUSLogTasks.SelectCommand = cmdFileTask;
			this.daSUSLogTasks.Fill(FileTask);

			foreach(System.Data.DataRow row in FileTask.Tables[0].Rows)
			{
				string sHost = row["susHost"].ToString().Trim();
				string sPath = row["susLogPath"].ToString().Trim();
				GetFileFS(sPath, sHost);
			}
		}

		/// <summary>
		/// Copies each log in one folder that is new or changed. For host "srv1" and file
		/// "ex01.log" the copy is sTempDir\srv1_ex01.log, registered as "srv1_ex01.log". The write
		/// time is a Windows file time, so it is compared as an exact number. Any failure is logged
		/// as 3000 and ends this folder, leaving its later files for the next cycle.
		/// </summary>
		private void GetFileFS(string sDirPath, string sHost)
		{
			try
			{
				string[] directoryFiles = Directory.GetFiles(sDirPath);
				foreach (string file in directoryFiles)
				{
					char[] charSeparators = new char[] {'\\', '/'};
					string[] memberList = file.Split(charSeparators);
					string sFileName = memberList[memberList.Length - 1].ToString();
					string sCompleteFileName = sHost + "_" + sFileName;
					FileInfo fi = new FileInfo(file);
					long lnFileSize = fi.Length;
					long lnFileDateTime = fi.LastWriteTime.ToFileTime();
					int iExistInDB = CheckFileinDB(sCompleteFileName, lnFileSize, lnFileDateTime);
					// 0 means the name is unknown or its size or time differ; in the second case
					// CheckFileinDB has already deleted that log's stored entries.
					if(iExistInDB == 0)
					{
						string sTempFile = sTempDir + "\\" + sCompleteFileName;
						CheckFolder(sTempDir);
						// Overwrite is true, so a copy from an earlier cycle that has not yet been
						// parsed is replaced.
						File.Copy(file, sTempFile, true);
						// Its size and time are stored only once it is copied, so a failed copy is
						// tried again at the next cycle and a changed log is read again only when
						// it changes again.
						if(dbUpdLogFile(sCompleteFileName, lnFileSize, lnFileDateTime) == 0)
							dbInsNewLogFile(sCompleteFileName, lnFileSize, lnFileDateTime);
					}
				}
			}
			catch(Exception e)
			{
				WriteEvt(sDirPath + e.ToString(), 1, 3000);
			}
		}

		/// <summary>
		/// Text after the last backslash or slash: "C:\logs\a.log" gives "a.log"; a path that ends
		/// in a separator gives "".
		/// </summary>
		private string GetFileNameFromPath(string sFilePath)
		{
			char[] charSeparators = new char[] {'\\', '/'};
			string[] memberList = sFilePath.Split(charSeparators);
			string sFileName = memberList[memberList.Length - 1].ToString();
			return sFileName;
		}

		/// <summary>
		/// Keeps the trailing backslash: "C:\logs\a.log" gives "C:\logs\". Only backslash counts as
		/// a separator here.
		/// </summary>
		private string GetFolderFromPath(string sFilePath)
		{
			char[] charSeparators = new char[] {'\\'};
			string[] memberList = sFilePath.Split(charSeparators);
			int iFNLen = memberList[memberList.Length - 1].Length;
			string sFileName = strLeft(sFilePath, sFilePath.Length - iFNLen);
			return sFileName;
		}

		/// <summary>
		/// Puts the culture-formatted current time before the extension and turns spaces, slashes
		/// and colons into underscores, so the name is valid on disk. It assumes a three-letter
		/// extension: "srv1_ex01.log" becomes "srv1_ex01." plus the time plus ".log".
		/// </summary>
		private void MoveProcFile(string sSrcFile)
		{
			CheckFolder(sProcDir);
			string sFileName = GetFileNameFromPath(sSrcFile);
			string sExt = strRight(sFileName, 3);
			sFileName = strLeft(sFileName, sFileName.Length - 3);
			sFileName = sFileName + DateTime.Now + "." + sExt;
			sFileName = sFileName.Replace(" ", "_");
			sFileName = sFileName.Replace("/", "_");
			sFileName = sFileName.Replace(":", "_");
			File.Move(sSrcFile, sProcDir + "\\" + sFileName);
		}

		/// <summary>
		/// CreateDirectory also creates any missing parent folders.
		/// </summary>
		private void CheckFolder(string sFolder)
		{
			if(Directory.Exists(sFolder) == false)
				Directory.CreateDirectory(sFolder);
		}

		/// <summary>
		/// The header's first token is "#Fields:" itself, so j runs one behind i and the first real
		/// field gets index 0, as in a data line. "#Fields: date time c-ip cs-uri-query sc-status"
		/// sets date 0, time 1, c-ip 2 and query 3. Names are matched case-insensitively, and a
		/// later header changes only the names it lists.
		/// </summary>
		private void SetFieldItems(string sLogLine)
		{
			char[] charSeparators = new char[] {' '};
			string[] memberList = sLogLine.Split(charSeparators);
			int j = -1;
			for(int i = 0; i <= memberList.Length-1; j++, i++)
			{
				string sFieldData = memberList[i];
				switch (sFieldData.ToLower())
				{
					case ("date"):
						iDateField = j;
						break;
					case ("time"):
						iTimeField = j;
						break;
					case ("cs-uri-stem"):
						iURIStemField = j;
						break;
					case ("cs-uri-query"):
						iURIQueryField = j;
						break;
					case ("c-ip"):
						iIPField = j;
						break;
				}
			}
		}

		/// <summary>
		/// Reads the whole file and splits it on '\n'. A line that contains "#Fields" resets the
		/// column positions, a line that contains "wutrack.bin" anywhere is stored, and every other
		/// line is skipped. The log ID is looked up by file name, which must match the host_file
		/// name that GetFileFS registered; when no row matches, 0 is passed as the ID.
		/// </summary>
		private void splitLog(string sFileName, bool bDelFile)
		{
			TextReader rCurLog = new StreamReader(sFileName);
			string Data = rCurLog.ReadToEnd();
			// Closed at once, before any line is parsed, so no failure below leaves the file open
			// and the delete or move can follow.
			rCurLog.Close();

			// i is the one-based line number used in error messages.
			int i = 0, iSetFieldFlag = 0, iLogCount = 0;

			string sFileToProc = GetFileNameFromPath(sFileName);
			int idbLogFile = GetLogFileID(sFileToProc);
			char[] charSeparators = new char[] {'\n'};
			String[] Items2 = Data.Split(charSeparators);

			foreach(String s in Items2)
			{
				i++;
				if(s.IndexOf("#Fields") != -1)
				{
					SetFieldItems(s);
					iSetFieldFlag++;
				}
				else
				{
					if(s.IndexOf("wutrack.bin") != -1)
					{
						try
						{
							// ***** Write the data to a database table *****
							GetIPFromLog(s);
							// Fields are split from the undecoded line and only the query is decoded, so
							// spaces decoded from %20 can neither shift the fields nor cut the query.
							dtLogDate = GetDateFromLog(s);
							dtLogTime = GetTimeFromLog(s);
							// Split() with no arguments also splits on the '\r' that the '\n'
							// split leaves at the end of each line, so the query carries no
							// carriage return. Indices match Split(' ') while fields are
							// single-spaced.
							string[] sLogData = s.Split();
							// A query logged as "-" yields no parameter long enough to keep, so a
							// row of empty values is still inserted.
							GetSusEntries(ConvertASCII2Text(sLogData[iURIQueryField]), sFileName, idbLogFile);
							iLogCount++;
						}
						catch(Exception e)
						{
							// A line that fails to parse, such as one cut short, is logged and
							// dropped, as a failed insert is, and the rest of the file is read.
							WriteEvt(sFileName + " line " + i + ": " + e.Message, 1, 1400);
						}
					}
				}
			}

			if(bDelFile == true)
			{
				// The file is removed from the temp folder, by delete or move, so the next
				// GetFilesinDir does not parse it again, even when some of its lines failed.
				File.Delete(sFileName);
			}
			else
			{
				if(bDelFile == false)
					MoveProcFile(sFileName);
			}
		}

		/// <summary>
		/// Splits the decoded query on '&amp;', keeps the value of each known one-letter key, and
		/// inserts one row with those values plus the date, time and IP fields set by splitLog.
		/// "V=4.0&amp;A=n&amp;P=0" gives version "4.0", activity "N" and status "0". C, A and S
		/// values are uppercased; the rest are kept as given.
		/// </summary>
		private void GetSusEntries(string sSUSURI, string sFileName, int idbLogFile)
		{
			string sClientVersion = "", sClientType = "", sClientActivity = "", 
				sClientID = "", sClientStatus = "", sClientLanguage = "", 
				sclientItem = "", sClientMessage = "", sClientErrCode = "",
				sProxyTime = "";

			foreach(string sParameter in sSUSURI.Split('&'))
			{
				// Each parameter is keyed by its first letter and its value starts at index 2, so
				// "V=4.0" gives "4.0". A repeated key keeps the last value. An empty parameter, as
				// from "&&" or a trailing "&", or a key alone gives no value and is skipped.
				if(sParameter.Length < 2)
					continue;
				// The key is compared uppercased, so "v=4.0" is read as V.
				string sPrefix = strLeft(sParameter.ToUpper(), 1);

				switch(sPrefix)
				{
					case "V":		// Client Version
						sClientVersion = strRight(sParameter, (sParameter.Length - 2));
						break;
					case "U":		// Client ID/SUSID
						sClientID = strRight(sParameter, (sParameter.Length - 2));
						break;
					case "C":		// Client Type
						sClientType = strRight(sParameter, (sParameter.Length - 2)).ToUpper();
						break;
					case "A":		// Client Activity
						sClientActivity = strRight(sParameter, (sParameter.Length - 2)).ToUpper();
						break;
					case "I":		// Client Item
						sclientItem = strRight(sParameter, (sParameter.Length - 2));
						break;
					case "P":		// Client Status
						sClientStatus = strRight(sParameter, (sParameter.Length - 2));
						break;
					case "L":		// Client Language
						sClientLanguage = strRight(sParameter, (sParameter.Length - 2));
						break;
					case "S":		// Client Error Code
						sClientErrCode = strRight(sParameter, (sParameter.Length - 2)).ToUpper();
						break;
					case "E":		// Proxy Time	PSxx, where xx is response time
						sProxyTime = strRight(sParameter, (sParameter.Length - 2));
						break;
					case "M":		// Message
						sClientMessage = strRight(sParameter, (sParameter.Length - 2));
						break;
					case "X":		// Experimental Flag
						// X and M fill the same value, so whichever of the two comes later in the
						// query is stored.
						sClientMessage = strRight(sParameter, (sParameter.Length - 2));
						break;
				}
			}
			do
			{
				// One row is written per log line, however many keys matched. An insert failure is
				// logged by dbInsLogEntry and not rethrown.
				dbInsLogEntry( idbLogFile, dtLogDate, dtLogTime,
					sClientID,
					sClientIP, 
					sClientType,
					sClientActivity, 
					sClientStatus, 
					sClientVersion, 
					sClientLanguage, 
					sClientMessage,
					sclientItem, 
					sClientErrCode, 
					sProxyTime); 
			}while(false);
		}

		/// <summary>
		/// Returns 1 only when the stored row for the name has the same size and write time,
		/// otherwise 0. Only the first row is examined. For example, stored size 1000 and file size
		/// 1200 clears that log's entries and returns 0; the caller then copies the log and updates
		/// the stored size.
		/// </summary>
		private int CheckFileinDB(string sFileName, long lnFileSize, long lnFileDateTime)
		{
			DataSet CheckForFile = new DataSet();
			SqlCommand cmdCheckForFile = new SqlCommand();
			cmdCheckForFile.CommandText = "select susLogID, susLogDateTime, susLogSize from dbo.suslogs where suslogname = @sLogName";
			cmdCheckForFile.Parameters.Add("@sLogName", sFileName);
			cmdCheckForFile.Connection = conSql;
			daSUSLogs.SelectCommand = cmdCheckForFile;
			this.daSUSLogs.Fill(CheckForFile);

			int iIndex = CheckForFile.Tables[0].Rows.Count;
			// An unknown name is reported as new, which makes the caller copy and register it.
			if(iIndex == 0)
			{
				return 0;
			}
			else
			{
				foreach(System.Data.DataRow row in CheckForFile.Tables[0].Rows)
				{
					long lbLnFileDateTime = Convert.ToInt64(row["susLogDateTime"].ToString().Trim());
					long lbLnFileSize = Convert.ToInt64(row["susLogSize"].ToString().Trim());
					int iLogFileID = Convert.ToInt32(row["susLogID"].ToString().Trim());

					if((lbLnFileSize == lnFileSize) & (lbLnFileDateTime == lnFileDateTime))
					{
						//hit on all 3 in DB (name, filesize, lastupdate), skip processing, return 1
						return 1;
					}
					else
					{
						//hit on name in DB, but not filesize nor lastupdate, clear DB log entries, return 0
						ClearSusLogEntries(iLogFileID);
						return 0;
					}
				}
				return 0;
			}
		}

		/// <summary>
		/// Removes every entry row of one log, so a changed log that is parsed again in full does
		/// not duplicate them. The ID is an int formatted into the SQL text.
		/// </summary>
		private void ClearSusLogEntries(int isusLogID)
		{
			SqlCommand cmdClearLogEntries = new SqlCommand();
			cmdClearLogEntries.Connection = conSql;
			cmdClearLogEntries.CommandText = string.Format("delete from dbo.suslogentry where susLogFileID = {0}", isusLogID);
			conSql.Open();
			try
			{
				cmdClearLogEntries.ExecuteNonQuery();
			}
			catch(Exception e1)
			{
				WriteEvt(e1.Message.ToString(), 1, 2300);
			}
			finally
			{
				conSql.Close();
			}
		}

		private void dbInsLogEntry(int idbLogFile,
			DateTime sLogDate, DateTime sLogTime, string sSusID, string sClientIP,
			string sClientType, string sClientActivity, string sClientStatus, string sClientVersion,
			string sClientLanguage, string sClientMessage, string sClientItem, string sErrCode, string sProxyTime)
			{
			// Parameter types are inferred from the values, so the dates go as DateTime and
			// @iClientStatus as a string. conSql is opened and closed for each line.
			SqlCommand cmdLogEntry = new SqlCommand("sp_insSUSLogEntry", conSql);
			cmdLogEntry.CommandType = CommandType.StoredProcedure;

			// bind the parameters
			cmdLogEntry.Parameters.Add("@iSusLogFile", idbLogFile);
			cmdLogEntry.Parameters.Add("@sLogDate", sLogDate);
			cmdLogEntry.Parameters.Add("@sLogTime", sLogTime);
			cmdLogEntry.Parameters.Add("@sSUSID", sSusID);
			cmdLogEntry.Parameters.Add("@sClientIP", sClientIP);
			cmdLogEntry.Parameters.Add("@sClientType", sClientType);
			cmdLogEntry.Parameters.Add("@sClientActivity", sClientActivity);
			cmdLogEntry.Parameters.Add("@iClientStatus", sClientStatus);
			cmdLogEntry.Parameters.Add("@sClientVersion", sClientVersion);
			cmdLogEntry.Parameters.Add("@sClientLanguage", sClientLanguage);  
			cmdLogEntry.Parameters.Add("@sClientMessage", sClientMessage);  
			cmdLogEntry.Parameters.Add("@sClientItem", sClientItem);
			cmdLogEntry.Parameters.Add("@sErrCode", sErrCode);
			cmdLogEntry.Parameters.Add("@sProxyTime", sProxyTime);

			try
			{
				conSql.Open();
				cmdLogEntry.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				WriteEvt(e.Message.ToString(), 1, 1000);
			}
			finally
			{
				conSql.Close();
			}
			return;
		}

		/// <summary>
		/// With no matching row, ExecuteScalar gives null and the conversion lands in the catch,
		/// which logs 2000 and returns 0. With several rows, the first row's ID is used.
		/// </summary>
		private int GetLogFileID(string sLogFileName)
		{
			SqlCommand cmdLogFileID = new SqlCommand();
			cmdLogFileID.Connection = conSql;
			cmdLogFileID.CommandText = "select susLogID from dbo.suslogs where susLogName = @sLogName";
			cmdLogFileID.Parameters.Add("@sLogName", sLogFileName);
			conSql.Open();
			try
			{
				object oLogFileID = cmdLogFileID.ExecuteScalar();
				int iLogFileID = Convert.ToInt32(oLogFileID.ToString());
				return iLogFileID;
			}
			catch(Exception e)
			{
				WriteEvt(e.Message.ToString(), 1, 2000);
				return 0;
			}
			finally
			{
				conSql.Close();
			}
		}

		/// <summary>
		/// Returns the first value of the procedure's result as an int, or 0 when it fails or
		/// returns nothing; GetFileFS does not use the result.
		/// </summary>
		private int dbInsNewLogFile(string sFileName, long lnFileSize, long lnFileDateTime)
		{
			SqlCommand cmdLogFileID = new SqlCommand("sp_insSUSNewLog", conSql);
			cmdLogFileID.CommandType = CommandType.StoredProcedure;
			cmdLogFileID.Parameters.Add("@sSusLogFile", sFileName);
			cmdLogFileID.Parameters.Add("@sSusLogSize", lnFileSize);
			cmdLogFileID.Parameters.Add("@sSusLogDate", lnFileDateTime);
			conSql.Open();

			try
			{
				object oLogFileID = cmdLogFileID.ExecuteScalar();
				int iLogFileID = Convert.ToInt32(oLogFileID.ToString());
				return iLogFileID;
			}
			catch(Exception e)
			{
				WriteEvt(e.Message.ToString(), 1, 2100);
				return 0;
			}
			finally
			{
				conSql.Close();
			}
		}

		/// <summary>
		/// On failure returns -1, which the caller treats as nonzero, so no insert is tried.
		/// </summary>
		private int dbUpdLogFile(string sFileName, long lnFileSize, long lnFileDateTime)
		{
			SqlCommand cmdUpdLogFile = new SqlCommand();
			cmdUpdLogFile.Connection = conSql;
			cmdUpdLogFile.CommandText = "update dbo.suslogs set susLogSize = @sSusLogSize, susLogDateTime = @sSusLogDate where susLogName = @sLogName";
			cmdUpdLogFile.Parameters.Add("@sSusLogSize", lnFileSize);
			cmdUpdLogFile.Parameters.Add("@sSusLogDate", lnFileDateTime);
			cmdUpdLogFile.Parameters.Add("@sLogName", sFileName);
			conSql.Open();
			try
			{
				// The number of logs updated; 0 for a log not yet registered.
				return cmdUpdLogFile.ExecuteNonQuery();
			}
			catch(Exception e)
			{
				WriteEvt(e.Message.ToString(), 1, 2400);
				return -1;
			}
			finally
			{
				conSql.Close();
			}
		}

		private void GetMissingCompNames()
		{
			try
			{
				dsNoCompName1.Clear();
				string sCompIP = "";
				string sSUSID = "";
				// A missing setting converts to 0, which makes the query "select top 0" and yields
				// no rows; 50 gives "select top 50 * from v_susNoCompName".
				int iMaxComps = Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings.Get("MaxCompLookups"));

				SqlCommand cmdGetMissingComp = new SqlCommand();
				cmdGetMissingComp.CommandText = string.Format("select top {0} * from v_susNoCompName", iMaxComps);
				cmdGetMissingComp.Connection = conSql2;
				daSQL.SelectCommand = cmdGetMissingComp;
				this.daSQL.Fill(dsNoCompName1);

				foreach(System.Data.DataRow row in dsNoCompName1.Tables[0].Rows)
				{
					sCompIP = row["CompLastIP"].ToString().Trim();
					sSUSID = row["CompSUSID"].ToString().Trim();

					// A name is stored only after the computer at the last known IP proves to
					// carry the same SUS ID. Rows that fail the check, or whose name lookup gives
					// "", stay in the view for a later run.
					int iCheckSUSID = VerifySUSID(sCompIP, sSUSID);
					if(iCheckSUSID == 1)
					{
						string sCompName = GetCompName(sCompIP);
						if(sCompName != "")
						{
							UpdateCompInDB(sCompName, sSUSID);
						}
					}
				}
			}
			catch(Exception e)
			{
				switch(e.Message.ToString())
				{
					case("Collection was modified; enumeration operation may not execute."):
					case("Object reference not set to an instance of an object."):
					case("Failed to enable constraints. One or more rows contain values violating non-null, unique, or foreign-key constraints."):
					case("There is already an open DataReader associated with this Connection which must be closed first."):
					case("Invalid attempt to read data when reader is closed."):
					case("Unknown error."):
						break;
					default:
						WriteEvt(e.Message.ToString(), 1, 1100);
						break;
				}
			}
			finally
			{
				if(conSql2.State == ConnectionState.Open)
					conSql2.Close();
			}
		}

		
		/// <summary>
		/// Reads PingID from the computer's registry and renders it as uppercase hex, two digits
		/// per byte: bytes 5, 10 and 255 give "050AFF". It matches only an identical string after
		/// the stored ID is uppercased. Returns 1 on a match and 0 on a mismatch or any failure; an
		/// unreachable network path is not logged, and other failures are logged as 2200.
		/// </summary>
		private int VerifySUSID(string sCompAddr, string sSUSID)
		{
			string sTemp = "", sPingID = "";
			try
			{
				RegistryKey pRKBase = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, sCompAddr);
				string sReg = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate";
				RegistryKey pRKSUSInfo = pRKBase.OpenSubKey(sReg, false);

				byte[] bPingID = (byte[])pRKSUSInfo.GetValue("PingID");
				pRKSUSInfo.Close();
				pRKBase.Close();
				for(int i=0; i < bPingID.Length; i++)
				{
					if (bPingID[i].ToString().Length == 1)
					{
						sTemp = "0" + string.Format("{0:X}", bPingID[i]);
					}
					else
					{
						sTemp = string.Format("{0:X2}", bPingID[i]);
					}
					sPingID = sPingID + sTemp;
				}
			}
			catch(Exception e)
			{
				switch(e.Message.ToString())
				{
					case "The network path was not found.\r\n":
						return 0;
					default:
						WriteEvt(sCompAddr + " " + sSUSID + "-" + e.Message.ToString(), 1, 2200);
						return 0;
				}
			}

			if(sPingID == sSUSID.ToUpper())
				return 1;
			else
				return 0;
		}

		/// <summary>
		/// Returns "" after logging any failure as 1200, and that empty result makes
		/// GetMissingCompNames skip the update.
		/// </summary>
		private string GetCompName(string sCompAddr)
		{
			string sCompName = "";
			try
			{
				RegistryKey pRKBase = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, sCompAddr);
				string sRegCompName = @"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName";
				RegistryKey pRKCompName = pRKBase.OpenSubKey(sRegCompName, false);
				sCompName = pRKCompName.GetValue("ComputerName").ToString();
				pRKCompName.Close();
				pRKBase.Close();
			}
			catch(Exception e)
			{
				WriteEvt(e.Message.ToString(), 1, 1200);
			}
			return sCompName;
		}

		private void UpdateCompInDB(string sCompName, string sSUSID)
		{
			// Sets the name on every susClientNodes row with this SUS ID. conSql3 is opened when
			// not already open and closed afterwards; the two listed messages are dropped, and
			// others are logged as 1300.
			string sSQLQuery = "update dbo.susClientNodes set compname = @sCompName where CompSUSID = @sSUSID";
			try
			{
				SqlCommand cmdUpdateCompName = new SqlCommand();
				cmdUpdateCompName.CommandText = sSQLQuery;
				cmdUpdateCompName.Parameters.Add("@sCompName", sCompName);
				cmdUpdateCompName.Parameters.Add("@sSUSID", sSUSID);
				cmdUpdateCompName.Connection = conSql3;
				if(cmdUpdateCompName.Connection.State != ConnectionState.Open)
					cmdUpdateCompName.Connection.Open();
				cmdUpdateCompName.ExecuteReader();
				cmdUpdateCompName.Connection.Close();
			}
			catch(Exception e)
			{
				switch(e.Message.ToString())
				{
					case("There is already an open DataReader associated with this Connection which must be closed first."):
					case("Timeout expired.  The timeout period elapsed prior to completion of the operation or the server is not responding."):
						break;
					default:
						WriteEvt(e.Message.ToString(), 1, 1300);
						break;
				}
			}
		}
	}
}
