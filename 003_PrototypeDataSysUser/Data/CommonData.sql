-- The data store's data database (Data/CommonData, request.DatastoreDB): the tables the DS*
-- classes read and write, and the saved queries they run by name (kept in MSysQueries).

CREATE TABLE MSysQueries (Name TEXT(64) PRIMARY KEY, SQL TEXT NOT NULL);

CREATE TABLE tblSystemRole (RoleID TEXT(64) PRIMARY KEY, RoleName TEXT(255), BAGroupID TEXT(64), IsAdmin TEXT(1), ModuleVal TEXT(16),
    ModulePub TEXT(16), ModuleView TEXT(16), ModuleTools TEXT(16), CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE SysUser (UserID TEXT(64) PRIMARY KEY, UserName TEXT(255) COLLATE NOCASE UNIQUE, Password TEXT(255), FirstName TEXT(255), LastName TEXT(255),
    Email TEXT(255), Phone TEXT(64), Department TEXT(255), Title TEXT(255), Comments MEMO, IsActive TEXT(1), IsLocked TEXT(1) DEFAULT 'N',
    IsExpired TEXT(1), PasswordDate DATETIME, PwdFailCounter INTEGER DEFAULT 0, RoleID TEXT(64),
    IsModuleVal TEXT(1), IsModulePub TEXT(1), IsModuleView TEXT(1), CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE tbSysUserGroup (groupID TEXT(64) PRIMARY KEY, groupName TEXT(255), description MEMO, createdBy TEXT(255), createdTS DATETIME,
    modifiedBy TEXT(255), modifiedTS DATETIME);

CREATE TABLE DSUserGroups (GroupID TEXT(64), UserID TEXT(64));

CREATE TABLE prototype_tbl_sys_user_map (MapID TEXT(64) PRIMARY KEY, GroupID TEXT(64), UserID TEXT(64), CreatedTS DATETIME, CreatedBy TEXT(255),
    ModifiedTS DATETIME, ModifiedBy TEXT(255), UNIQUE (GroupID, UserID));

CREATE TABLE prototype_tbl_sys_user_settings (PropID TEXT(64) PRIMARY KEY, UserID TEXT(64), PropName TEXT(255), PropValue MEMO, CreatedTS DATETIME,
    CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255), UNIQUE (UserID, PropName));

CREATE TABLE tbSysUserActivity (activityID TEXT(64) PRIMARY KEY, userID TEXT(64), ipAddress TEXT(64), machineID TEXT(255), isActive TEXT(1),
    startTS DATETIME, endTS DATETIME, lastActivityTS DATETIME, createdBy TEXT(255), createdTS DATETIME, modifiedBy TEXT(255), modifiedTS DATETIME);

CREATE TABLE tblSystemSecurityLog (EntryID TEXT(64) PRIMARY KEY, IpAddress TEXT(64), MachineID TEXT(255), UserID TEXT(64), UserName TEXT(255),
    ActivityTime DATETIME, ActionType TEXT(64), Remarks MEMO, CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE Event (EventID TEXT(64) PRIMARY KEY, UserID TEXT(64), UserName TEXT(255), IpAddress TEXT(64), ActivityID TEXT(64), StartTS DATETIME,
    EndTS DATETIME, Module TEXT(255), Action TEXT(255), EntityType TEXT(255), EntityValue MEMO, Status TEXT(64), Remarks MEMO, ObjectID TEXT(64),
    SubmissionID TEXT(64), AppID TEXT(64), CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE EventDetails (EventDetailID TEXT(64) PRIMARY KEY, EventID TEXT(64) REFERENCES Event (EventID), AttributeName TEXT(255),
    OldValue MEMO, CurrentValue MEMO, CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE DSBA_Sections (SectionKey TEXT(64) PRIMARY KEY, SectionName TEXT(255), SectionIndex INTEGER);

CREATE TABLE DSBA_Group (GroupID TEXT(64) PRIMARY KEY, GroupName TEXT(255), Sections MEMO, Description MEMO, CreatedTS DATETIME,
    CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE ECTD_Region (RegID TEXT(64) PRIMARY KEY, RegCode TEXT(16), RegName TEXT(255));

CREATE TABLE sys_repo (repo_id TEXT(64) PRIMARY KEY, repo_name TEXT(255), repo_path MEMO, is_act TEXT(1), created_ts DATETIME,
    created_by TEXT(255), modified_ts DATETIME, modified_by TEXT(255));

CREATE TABLE Sys_STGING (StageID TEXT(64) PRIMARY KEY, StageName TEXT(255), StagePath MEMO, IsActive TEXT(1), StageType TEXT(64),
    AuthMode TEXT(64), CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE Sys_PROP (PropID TEXT(64) PRIMARY KEY, PropName TEXT(255), PropValue MEMO, Category TEXT(255), CreatedTS DATETIME,
    CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE sys_product_family (pf_id TEXT(64) PRIMARY KEY, pf_name TEXT(255), created_ts DATETIME, created_by TEXT(255),
    modified_ts DATETIME, modified_by TEXT(255));

CREATE TABLE sys_product_family_map (pfmap_id TEXT(64) PRIMARY KEY, pf_id TEXT(64) REFERENCES sys_product_family (pf_id), product_id TEXT(64),
    created_ts DATETIME, created_by TEXT(255), modified_ts DATETIME, modified_by TEXT(255));

CREATE TABLE sys_product_ind_map (pimap_id TEXT(64) PRIMARY KEY, product_id TEXT(64), ind_id TEXT(64), created_ts DATETIME,
    created_by TEXT(255), modified_ts DATETIME, modified_by TEXT(255));

CREATE TABLE Sys_APP (AppID TEXT(64) PRIMARY KEY, AppName TEXT(255), AppNumber TEXT(64), Region TEXT(16), RepoID TEXT(64), RelPath MEMO,
    PfID TEXT(64), ProdID TEXT(64), IndID TEXT(64), IsActive TEXT(1), IsAllowRule TEXT(1) DEFAULT 'N', IsObjectWrite TEXT(1), Notes MEMO,
    CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE Sys_APPUSERS (MapID TEXT(64) PRIMARY KEY, UserID TEXT(64), AppID TEXT(64) REFERENCES Sys_APP (AppID), CreatedTS DATETIME,
    CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE DSAppGroups (MapID TEXT(64) PRIMARY KEY, GroupID TEXT(64), ApplicationID TEXT(64) REFERENCES Sys_APP (AppID), CreatedBy TEXT(255),
    CreatedTS DATETIME, ModifiedBy TEXT(255), ModifiedTS DATETIME);

CREATE TABLE FavRecord (ID TEXT(64) PRIMARY KEY, UserID TEXT(64), AppID TEXT(64), SubNumber TEXT(64), FavName TEXT(255), SerialNum INTEGER,
    CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE SeqMetadataExcipient (RecordID TEXT(64) PRIMARY KEY, SequenceID TEXT(64), SerialNum INTEGER, FolderName TEXT(255), Excipient MEMO,
    CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE SeqMetadataIndication (RecordID TEXT(64) PRIMARY KEY, SequenceID TEXT(64), SerialNum INTEGER, FolderName TEXT(255), Indication MEMO,
    CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE SeqMetadataProduct (RecordID TEXT(64) PRIMARY KEY, SequenceID TEXT(64), SerialNum INTEGER, FolderName TEXT(255), ProductName TEXT(255),
    DosageForm TEXT(255), Manufacturer TEXT(255), ExcpList MEMO, CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

CREATE TABLE SeqMetadataSubstance (RecordID TEXT(64) PRIMARY KEY, SequenceID TEXT(64), SerialNum INTEGER, FolderName TEXT(255), Substance MEMO,
    Manufacturer TEXT(255), CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));

INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_GetSysUserInfo', 'SELECT * FROM SysUser WHERE UserID = @UserID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_GetSysUserInfoAll', 'SELECT * FROM SysUser ORDER BY UserName');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_GetSysUserInfoFromUserName', 'SELECT * FROM SysUser WHERE UserName = @UserName');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_InsertSysUser', 'INSERT INTO SysUser (UserID, UserName, Password, FirstName, LastName, Email, Phone, Department, Title, Comments, IsActive, IsExpired, PasswordDate, PwdFailCounter, RoleID, IsModuleVal, IsModulePub, IsModuleView, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy) VALUES (@UserID, @UserName, @Password, @FirstName, @LastName, @Email, @Phone, @Department, @Title, @Comments, @IsActive, @IsExpired, @PasswordDate, @PwdFailCounter, @RoleID, @IsModuleVal, @IsModulePub, @IsModuleView, @CreatedTS, @CreatedBy, @ModifiedTS, @ModifiedBy)');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_EditSysUser', 'UPDATE SysUser SET UserName = @UserName, FirstName = @FirstName, LastName = @LastName, Email = @Email, Phone = @Phone, Department = @Department, Title = @Title, Comments = @Comments, IsActive = @IsActive, RoleID = @RoleID, IsModuleVal = @IsModuleVal, IsModulePub = @IsModulePub, IsModuleView = @IsModuleView, ModifiedTS = @ModifiedTS, ModifiedBy = @ModifiedBy WHERE UserID = @UserID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_UpdateSysUserPassword', 'UPDATE SysUser SET Password = @Password, IsActive = @IsActive, IsExpired = @IsExpired, PasswordDate = @PasswordDate WHERE UserID = @UserID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_UpdateSysUserPwdFailCounter', 'UPDATE SysUser SET PwdFailCounter = @PwdFailCounter WHERE UserID = @UserID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_UpdateSysUserPasswordDate', 'UPDATE SysUser SET PasswordDate = @PasswordDate WHERE UserID = @UserID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_UpdateSysUserIsLocked', 'UPDATE SysUser SET IsLocked = @IsLocked WHERE UserID = @UserID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_UpdateSysUserIsExpired', 'UPDATE SysUser SET IsExpired = @IsExpired WHERE UserID = @UserID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('usp_DeleteSysUser', 'DELETE FROM SysUser WHERE UserID = @UserID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('sel_repo_list', 'SELECT * FROM sys_repo ORDER BY repo_name');
INSERT INTO MSysQueries (Name, SQL) VALUES ('sel_repo', 'SELECT * FROM sys_repo WHERE repo_id = @repo_id');
INSERT INTO MSysQueries (Name, SQL) VALUES ('ins_repo', 'INSERT INTO sys_repo (repo_id, repo_name, repo_path, is_act, created_ts, created_by, modified_ts, modified_by) VALUES (@repo_id, @repo_name, @repo_path, @is_act, @created_ts, @created_by, @modified_ts, @modified_by)');
INSERT INTO MSysQueries (Name, SQL) VALUES ('upd_repo', 'UPDATE sys_repo SET repo_name = @repo_name, repo_path = @repo_path, is_act = @is_act, modified_ts = @modified_ts, modified_by = @modified_by WHERE repo_id = @repo_id');
INSERT INTO MSysQueries (Name, SQL) VALUES ('del_repo', 'DELETE FROM sys_repo WHERE repo_id = @repo_id');

CREATE TABLE sys_firewall (fw_index INTEGER PRIMARY KEY, fw_type TEXT(16), fw_value TEXT(64), created_ts DATETIME, created_by TEXT(255));

CREATE TABLE sys_product (product_id TEXT(64) PRIMARY KEY, product_name TEXT(255), created_ts DATETIME, created_by TEXT(255),
    modified_ts DATETIME, modified_by TEXT(255));

CREATE TABLE sys_indication (ind_id TEXT(64) PRIMARY KEY, ind_name TEXT(255), created_ts DATETIME, created_by TEXT(255),
    modified_ts DATETIME, modified_by TEXT(255));

CREATE TABLE sys_lck_product (lck_value TEXT(255) PRIMARY KEY);
CREATE TABLE sys_lck_substance (lck_value TEXT(255) PRIMARY KEY);
CREATE TABLE sys_lck_excipient (lck_value TEXT(255) PRIMARY KEY);
CREATE TABLE sys_lck_indication (lck_value TEXT(255) PRIMARY KEY);
CREATE TABLE sys_lck_dosage (lck_value TEXT(255) PRIMARY KEY);
CREATE TABLE sys_lck_manufacturer (lck_value TEXT(255) PRIMARY KEY);

CREATE TABLE DSMessage (MessageID TEXT(64) PRIMARY KEY, MessageCounter INTEGER, MessageType TEXT(64), Subject TEXT(255), MessageBody MEMO,
    UserName TEXT(255), ActivityTime DATETIME, EntityType TEXT(64), EntityID TEXT(64), EntityInfo MEMO);
CREATE TABLE DSMessageUser (MessageID TEXT(64), UserID TEXT(64), IsRead TEXT(1));

CREATE TABLE sys_submission (z3seq_id0s TEXT(64) PRIMARY KEY, z3app_id0s TEXT(64), z2seq_num TEXT(16), z3ich_dtd TEXT(64), z3reg_dtd TEXT(64),
    z3stf_dtd TEXT(64), z1isslgcy TEXT(1), z1is_wrbl TEXT(1), z1is_lock TEXT(1), z1statxxx TEXT(64), z3mdvich0 TEXT(64), z3mdvreg0 TEXT(64),
    z5lckmods MEMO, z2serlnum INTEGER, z2sub_dat DATETIME, z5reg_appt TEXT(255), z5reg_appn TEXT(255), crt__dts0 DATETIME, crt__usr0 TEXT(255),
    mod__dts0 DATETIME, mod__usr0 TEXT(255));
INSERT INTO MSysQueries (Name, SQL) VALUES ('st_sp_data_submission_selall', 'SELECT * FROM sys_submission WHERE z3app_id0s = @z3app_id ORDER BY z2serlnum');
INSERT INTO MSysQueries (Name, SQL) VALUES ('st_sp_data_submission_selone', 'SELECT * FROM sys_submission WHERE z3app_id0s = @z3app_id AND z2seq_num = @z2seq_num');
INSERT INTO MSysQueries (Name, SQL) VALUES ('st_sp_data_submission_sel', 'SELECT * FROM sys_submission WHERE z3seq_id0s = @z3seq_id');
INSERT INTO MSysQueries (Name, SQL) VALUES ('st_sp_data_submission_getmxn', 'SELECT MAX(z2serlnum) FROM sys_submission WHERE z3app_id0s = @z3app_id');
INSERT INTO MSysQueries (Name, SQL) VALUES ('st_sp_data_submission_ins', 'INSERT INTO sys_submission (z3seq_id0s, z3app_id0s, z2seq_num, z3ich_dtd, z3reg_dtd, z3stf_dtd, z1isslgcy, z1is_wrbl, z1is_lock, z1statxxx, z3mdvich0, z3mdvreg0, z5lckmods, z2serlnum, z2sub_dat, z5reg_appt, z5reg_appn, crt__dts0, crt__usr0, mod__dts0, mod__usr0) VALUES (@z3seq_id, @z3app_id, @z2seq_num, @z3ich_dtd, @z3reg_dtd, @z3stf_dtd, @z1isslgcy, @z1is_wrbl, @z1is_lock, @z1statxxx, @z3mdvich0, @z3mdvreg0, @z5lckmods, @z2serlnum, @z2sub_dat, @z5reg_appt, @z5reg_appn, @crt__dts0, @crt__usr0, @mod__dts0, @mod__usr0)');
INSERT INTO MSysQueries (Name, SQL) VALUES ('st_sp_data_submission_upd', 'UPDATE sys_submission SET z1isslgcy = @z1isslgcy, z1is_wrbl = @z1is_wrbl, z1is_lock = @z1is_lock, z1statxxx = @z1statxxx, z2serlnum = @z2serlnum, mod__dts0 = @mod__dts0, mod__usr0 = @mod__usr0 WHERE z3seq_id0s = @z3seq_id');
INSERT INTO MSysQueries (Name, SQL) VALUES ('st_sp_data_submission_delall', 'DELETE FROM sys_submission WHERE z3app_id0s = @z3app_id');
INSERT INTO MSysQueries (Name, SQL) VALUES ('st_sp_data_submission_del', 'DELETE FROM sys_submission WHERE z3seq_id0s = @z3seq_id');

-- Validation runs of a sequence (DSSeqVerifications).
CREATE TABLE Sys_SEQVERIF (EntryID TEXT(64) PRIMARY KEY, AppID TEXT(64), SeqNUM TEXT(16), Counter INTEGER, StartTS DATETIME, EndTS DATETIME,
    TimeTaken TEXT(64), StatusText TEXT(255), IsCompleted YESNO, IsCancelled YESNO, Notes MEMO, ProfileVersion TEXT(64), ModuleInfo MEMO,
    CriteriaInfo MEMO, CountTotalCriteria INTEGER, CountFinishedCriteria INTEGER, CountSkippedCriteria INTEGER, CountPassedCriteria INTEGER,
    CountFailedCriteria INTEGER, IsDeleted YESNO, CreatedTS DATETIME, CreatedBy TEXT(255), ModifiedTS DATETIME, ModifiedBy TEXT(255));
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_SelectByAppGroupSeqSet', 'SELECT * FROM Sys_SEQVERIF WHERE AppID = @AppID AND SeqNUM = @SeqNUM ORDER BY Counter DESC');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_SelectEntry', 'SELECT * FROM Sys_SEQVERIF WHERE EntryID = @EntryID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_Create', 'INSERT INTO Sys_SEQVERIF (EntryID, AppID, SeqNUM, Counter, StartTS, EndTS, TimeTaken, StatusText, IsCompleted, Notes, ProfileVersion, ModuleInfo, CriteriaInfo, CountTotalCriteria, CountFinishedCriteria, CountSkippedCriteria, CountPassedCriteria, CountFailedCriteria, CreatedTS, CreatedBy, ModifiedTS, ModifiedBy, IsDeleted) VALUES (@EntryID, @AppID, @SeqNUM, @Counter, @StartTS, @EndTS, @TimeTaken, @StatusText, @IsCompleted, @Notes, @ProfileVersion, @ModuleInfo, @CriteriaInfo, @CountTotalCriteria, @CountFinishedCriteria, @CountSkippedCriteria, @CountPassedCriteria, @CountFailedCriteria, @CreatedTS, @CreatedBy, @ModifiedTS, @ModifiedBy, @IsDeleted)');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_UpdateProgress', 'UPDATE Sys_SEQVERIF SET StatusText = @StatusText, CountFinishedCriteria = @CountFinishedCriteria, ModifiedTS = @ModifiedTS, ModifiedBy = @ModifiedBy, CountSkippedCriteria = @CountSkippedCriteria, CountPassedCriteria = @CountPassedCriteria, CountFailedCriteria = @CountFailedCriteria WHERE EntryID = @EntryID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_UpdateComplete', 'UPDATE Sys_SEQVERIF SET IsCompleted = @IsCompleted, StatusText = @StatusText, CountFinishedCriteria = @CountFinishedCriteria, EndTS = @EndTS, TimeTaken = @TimeTaken, ModifiedTS = @ModifiedTS, ModifiedBy = @ModifiedBy, CountSkippedCriteria = @CountSkippedCriteria, CountPassedCriteria = @CountPassedCriteria, CountFailedCriteria = @CountFailedCriteria WHERE EntryID = @EntryID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_UpdateTerminated', 'UPDATE Sys_SEQVERIF SET IsCompleted = @IsCompleted, StatusText = @StatusText, EndTS = @EndTS, TimeTaken = @TimeTaken, ModifiedTS = @ModifiedTS, ModifiedBy = @ModifiedBy, CountFinishedCriteria = @CountFinishedCriteria, CountSkippedCriteria = @CountSkippedCriteria, CountPassedCriteria = @CountPassedCriteria, CountFailedCriteria = @CountFailedCriteria WHERE EntryID = @EntryID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_DeleteRecord', 'DELETE FROM Sys_SEQVERIF WHERE EntryID = @EntryID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_UpdateStopRecord', 'UPDATE Sys_SEQVERIF SET IsDeleted = @IsDeleted, IsCancelled = @IsDeleted, ModifiedTS = @ModifiedTS WHERE EntryID = @EntryID');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_SelectMaxCounter', 'SELECT MAX(Counter) FROM Sys_SEQVERIF WHERE AppID = @AppID AND SeqNUM = @SeqNUM');
INSERT INTO MSysQueries (Name, SQL) VALUES ('SPU_Sys_SEQVERIF_SelectActiveCheck', 'SELECT COUNT(*) FROM Sys_SEQVERIF WHERE AppID = @AppID AND SeqNUM = @SeqNUM AND IsCompleted = @IsCompleted AND IsDeleted = @IsDeleted');

-- A user's recently opened sequences (DSRecent).
CREATE TABLE sys_recent (id TEXT(64) PRIMARY KEY, user_id TEXT(64), app_id TEXT(64), sub_num TEXT(16), source TEXT(255), created_ts DATETIME,
    created_by TEXT(255), modified_ts DATETIME, modified_by TEXT(255));
INSERT INTO MSysQueries (Name, SQL) VALUES ('sel_recent', 'SELECT * FROM sys_recent WHERE user_id = @user_id ORDER BY modified_ts DESC');
INSERT INTO MSysQueries (Name, SQL) VALUES ('ins_recent', 'INSERT INTO sys_recent (id, user_id, app_id, sub_num, source, created_ts, created_by, modified_ts, modified_by) VALUES (@id, @user_id, @app_id, @sub_num, @source, @created_ts, @created_by, @modified_ts, @modified_by)');
INSERT INTO MSysQueries (Name, SQL) VALUES ('del_recent_info', 'DELETE FROM sys_recent WHERE id = @id');
