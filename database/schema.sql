-- The SUS reporting database, shared by the site (002_SUSReport) and the service
-- (003_SUSReportingSvc). MariaDB dialect: MariaDB does the work behind the SQL Server stand-in.

CREATE TABLE susLogs (
	susLogID INT AUTO_INCREMENT PRIMARY KEY,
	susLogName NVARCHAR(255) NOT NULL,
	susLogDateTime BIGINT NOT NULL,
	susLogSize BIGINT NOT NULL
);

CREATE TABLE susLogEntry (
	susLogFileID INT NOT NULL,
	LogDate DATETIME,
	LogTime DATETIME,
	ClientSUSID NVARCHAR(33),
	ClientIP NVARCHAR(15),
	ClientType NVARCHAR(50),
	ClientActivity NVARCHAR(50),
	ClientStatus NVARCHAR(50),
	ClientVersion NVARCHAR(50),
	ClientLanguage NVARCHAR(50),
	ClientMessage NVARCHAR(255),
	ClientItem NVARCHAR(255),
	ErrCode NVARCHAR(50),
	ProxyTime NVARCHAR(50),
	INDEX (susLogFileID)
);

CREATE TABLE susClientNodes (
	CompID INT AUTO_INCREMENT PRIMARY KEY,
	CompName NVARCHAR(50) NULL,
	CompSUSID NVARCHAR(33) NOT NULL,
	CompLastIP NVARCHAR(15) NOT NULL
);

CREATE TABLE susLogTasks (
	susLogTaskID INT AUTO_INCREMENT PRIMARY KEY,
	susHost NVARCHAR(255) NOT NULL,
	susLogPath NVARCHAR(255) NOT NULL
);

-- Each entry with its client's name and its log's name; the activity and status codes that
-- SUSSumary's Installs list asks for are spelled out.
CREATE VIEW v_susLogEntries AS
SELECT l.susLogID, e.susLogFileID, e.LogDate, e.LogTime, e.ClientSUSID, e.ClientIP, e.ClientType,
	CASE e.ClientActivity WHEN 'i' THEN 'Installation' ELSE e.ClientActivity END AS ClientActivity,
	CASE e.ClientStatus WHEN 's' THEN 'Succeeded' WHEN 'r' THEN 'Succeeded-Reboot Required' ELSE e.ClientStatus END AS ClientStatus,
	e.ClientVersion, e.ClientLanguage, e.ClientMessage, e.ClientItem, e.ErrCode, e.ProxyTime,
	c.CompName, l.susLogName
FROM susLogEntry e
LEFT JOIN susLogs l ON l.susLogID = e.susLogFileID
LEFT JOIN susClientNodes c ON c.CompSUSID = e.ClientSUSID;

CREATE VIEW v_susNoCompName AS
SELECT CompLastIP, CompSUSID FROM susClientNodes WHERE CompName IS NULL OR CompName = '';

DELIMITER //

CREATE PROCEDURE sp_insSUSNewLog(sSusLogFile NVARCHAR(255), sSusLogSize BIGINT, sSusLogDate BIGINT)
BEGIN
	INSERT INTO susLogs (susLogName, susLogSize, susLogDateTime) VALUES (sSusLogFile, sSusLogSize, sSusLogDate);
	SELECT LAST_INSERT_ID();
END //

-- Stores one client report and adds the reporting client, or sets the last address of one
-- already known.
CREATE PROCEDURE sp_insSUSLogEntry(iSusLogFile INT, sLogDate DATETIME, sLogTime DATETIME, sSUSID NVARCHAR(33),
	sClientIP NVARCHAR(15), sClientType NVARCHAR(50), sClientActivity NVARCHAR(50), iClientStatus NVARCHAR(50),
	sClientVersion NVARCHAR(50), sClientLanguage NVARCHAR(50), sClientMessage NVARCHAR(255),
	sClientItem NVARCHAR(255), sErrCode NVARCHAR(50), sProxyTime NVARCHAR(50))
BEGIN
	INSERT INTO susLogEntry (susLogFileID, LogDate, LogTime, ClientSUSID, ClientIP, ClientType, ClientActivity,
		ClientStatus, ClientVersion, ClientLanguage, ClientMessage, ClientItem, ErrCode, ProxyTime)
	VALUES (iSusLogFile, sLogDate, sLogTime, sSUSID, sClientIP, sClientType, sClientActivity, iClientStatus,
		sClientVersion, sClientLanguage, sClientMessage, sClientItem, sErrCode, sProxyTime);
	IF EXISTS (SELECT 1 FROM susClientNodes WHERE CompSUSID = sSUSID) THEN
		UPDATE susClientNodes SET CompLastIP = sClientIP WHERE CompSUSID = sSUSID;
	ELSE
		INSERT INTO susClientNodes (CompSUSID, CompLastIP) VALUES (sSUSID, sClientIP);
	END IF;
END //

DELIMITER ;
