/*
 * Runs a validation pass over one submission sequence and records the outcome in its XML header
 * document. The constructor picks one of two storage modes: given a database object it duplicates
 * and opens both connections, otherwise it keeps progress in a file-store index tied to the header
 * file. backgroundWorker_DoWork drives the pass. It feeds groups of nodes from NodeClassifier to a
 * regional handler, stamps status attributes on each node, and saves the document and publishes
 * counters as it goes. The pass can run on a BackgroundWorker through StartWorker or on the
 * calling thread through RunCompletionHandlers. A marker file next to the header file turns on
 * cancellation checks between steps, and backgroundWorker_RunWorkerCompleted closes any open
 * connections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Xml;

using Prototype.Business.Val;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Transport;
using Prototype.Business.Controller;
using Prototype.Business.Builder;
using Prototype.Business.CV;

using Prototype.Business.DocUtil;

using Prototype.Data.SysUser;

/// <summary>
/// Holds one loaded header document and one set of connections for its whole life; the isActive
/// guard in StartWorker lets an instance start its worker only once.
/// </summary>
internal sealed class SequenceRunner
{
	/// <summary>
	/// Built in the constructor from the sequence folder; its Submission feeds the settings frame
	/// created at the start of each pass.
	/// </summary>
	private ValSubmissionFrame	ValidationFrame = null;
	private EctdDocumentLocator submissionObserver = null;
	private ValSettingsFrame settingsFrame = null;

	#region Threading parameters

	/// <summary>
	/// Created only when the submission has no basic errors; otherwise it stays null.
	/// </summary>
	private BackgroundWorker worker = null;
	#endregion

	/// <summary>
	/// Path of the working header XML, and also the base for the cancellation marker path and the
	/// final results file name.
	/// </summary>
	private string	headerFile = null;
	/// <summary>
	/// Set only in file-store mode, to the index path that xmlWriter derives from headerFile; it
	/// keys the progress and cancellation entries.
	/// </summary>
	private string  headerFileOriginal = null;
	internal string sequenceId = null;
	/// <summary>
	/// Loaded once in the constructor; every status attribute the pass writes goes into this
	/// document and is persisted by SaveDocument.
	/// </summary>
	XmlDocument headerDoc = null;
	internal SequenceBasicDbInfo sequenceInfo = null;

	/// <summary>
	/// Set after the worker starts, so a second StartWorker call does nothing.
	/// </summary>
	bool	isActive = false;
	/// <summary>
	/// Duplicates of the caller's connections, opened in the constructor and closed by
	/// backgroundWorker_RunWorkerCompleted; both stay null in file-store mode.
	/// </summary>
	IDatabase dbApp = null;
	IDatabase dblib = null;
	UserSessionInfo user = null;

	/// <summary>
	/// Set just before the cancellation exception is thrown, so the catch in
	/// backgroundWorker_DoWork can tell a cancel from a real failure, and onDestroy knows to remove
	/// the marker file.
	/// </summary>
	bool	isCancelled = false;
	DocReaderUtils docLib = null;
	XmlFileStore xmlWriter = new XmlFileStore();
	/// <summary>
	/// True when no application database was given; selects the file store over the database for
	/// progress, cancellation, saving and messages.
	/// </summary>
	bool beAddFileData = false;
	/// <summary>
	/// Nodes matched by a fixed XPath in the constructor; GetProgressCounters tallies their status
	/// attributes for every progress report.
	/// </summary>
	XmlNodeList listLastValidationMessagesZipped = null;

	private RequestReader Request = null;

	/// <summary>
	/// Storage mode follows dbapp alone: when dbapp is non-null, dblib is dereferenced as well and
	/// must also be non-null.
	/// </summary>
	public SequenceRunner(RequestReader request, UserSessionInfo user, IDatabase dbapp, IDatabase dblib, string sequenceId, SequenceBasicDbInfo sequenceInfo, string headerFile)
	{
		this.user = user;
		this.headerFile = headerFile;
		this.sequenceInfo = sequenceInfo;
		this.sequenceId = sequenceId;
		this.Request = request;

		if (dbapp != null)
		{
			this.beAddFileData = false;
			// The runner opens these duplicates here and closes them in
			// backgroundWorker_RunWorkerCompleted; this class never opens or closes the caller's
			// own objects.
			this.dbApp = dbapp.GetDuplicateConnectionObject();
			this.dblib = dblib.GetDuplicateConnectionObject();
			docLib = new DocReaderUtils(this.dblib, this.user, true);
			this.dbApp.OpenConnection();
			this.dblib.OpenConnection();
		}
		else
		{
			this.beAddFileData = true;
			this.xmlWriter = new XmlFileStore();
			// xmlWriter already exists from the field initializer; here it is replaced and used to
			// resolve the index path.
			headerFileOriginal = this.xmlWriter.GetIndexFilePath(headerFile);
		}

		headerDoc = new XmlDocument();
		// If loading fails, the completion handler closes the connections just opened before the
		// exception is rethrown, so a failed construction does not leave them open.
		try
		{
			headerDoc.Load(headerFile);
		}
		catch
		{
			backgroundWorker_RunWorkerCompleted(null, null);
			throw;
		}

		// The selection is taken once; later counts come from the attributes on these same
		// document nodes.
		listLastValidationMessagesZipped = headerDoc.SelectNodes(StringTable.GetTag(1595413191));

		SetSubmissionObserver(new EctdDocumentLocator(this));
		ValidationFrame = new ValSubmissionFrame(sequenceInfo.sequenceFolder);
		// Only a submission without basic errors has its sections walked, its file list read from
		// the header document and a worker prepared.
		if (ValidationFrame.Submission.BasicErrorInfo == eCTDBasicErrors.NO_ERRORS)
		{
			ValidationFrame.NaviageSectionsLeaves();

			ValidationFrame.ReadFileList(headerDoc);

			// Prepare threading

			worker = new BackgroundWorker();
			worker.WorkerReportsProgress = true;
			worker.WorkerSupportsCancellation = true;

			worker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
			worker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
		}
		else
		{
			// Error Occurred
			string basicErrorMessage = ManageSeqProcess.GetErrorMessage(ValidationFrame.Submission.BasicErrorInfo, sequenceInfo.sequenceNum);
			// On a basic error the failure goes to the request's response with a prefixed message,
			// and the connections are closed at once because no pass will run.
			basicErrorMessage = StringTable.GetTag(1595498853) + Environment.NewLine + basicErrorMessage;
			this.Request.Response.SetStatusAsFailure(StringTable.GetTag(1595498802), basicErrorMessage, basicErrorMessage);
			backgroundWorker_RunWorkerCompleted(null, null);
		}
	}

	#region Properties
	public ValSubmissionFrame GetSubmissionFrame()
	{
		return ValidationFrame;
	}

	public void SetSubmissionFrame(ValSubmissionFrame frame)
	{
		ValidationFrame = frame;
	}

	public EctdDocumentLocator GetSubmissionObserver()
	{
		return this.submissionObserver;
	}

	public void SetSubmissionObserver(EctdDocumentLocator observer)
	{
		this.submissionObserver = observer;
	}

	public ValSettingsFrame GetSettingsFrame()
	{
		return settingsFrame;
	}

	public void SetSettingsFrame(ValSettingsFrame frame)
	{
		settingsFrame = frame;
	}
	#endregion


	#region Methods
	/// <summary>
	/// Runs the pass on a background thread; the handlers wired in the constructor close the
	/// connections on completion.
	/// </summary>
	public void StartWorker()
	{
		if (isActive)
			return;

		// Start asyncronous validation execution/simulation
		worker.RunWorkerAsync();
		isActive = true;
	}

	/// <summary>
	/// Runs the same pass on the calling thread, then closes the connections, without using the
	/// BackgroundWorker.
	/// </summary>
	public void RunCompletionHandlers()
	{
		SimulatedSequenceValidator();
	}

	// simulated execution
	private void SimulatedSequenceValidator()
	{
		// Null arguments are fine here because neither handler reads sender or the event args.
		backgroundWorker_DoWork(null, null);
		backgroundWorker_RunWorkerCompleted(null, null);
	}

	// This method live under a background thread

	private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
	{
		AuditLogger auditLog = new AuditLogger(GetType().ToString());

		try
		{
			// Counts processed nodes. It only grows: by the size of each non-empty group and by
			// one for each default node.
			int currentPercent = 0;
			UpdateProgress(sequenceId, StringTable.GetTag(1595460622), currentPercent, user.UserName);

			// A new settings frame is built from the submission at the start of every pass, before
			// the classifier and handler receive this runner.
			SetSettingsFrame(new ValSettingsFrame(ValidationFrame.Submission));

			// The classifier splits the header document's nodes into groups. The order of the
			// calls below is the order in which the groups are processed and counted.
			NodeClassifier errorList = new NodeClassifier(this, headerDoc);

			IXmlNodeHandler simulator2 = RegionHandlerFactory.CreateRegionalHandler(this, sequenceInfo);

			// Each group goes through AddUpdPendingMessageIds with a module tag that selects which
			// handler method runs; a cancellation check follows every group.
			List<XmlNode> listPre14CommonErrors = errorList.PrimaryNodes();
			AddUpdPendingMessageIds(listPre14CommonErrors, ref currentPercent, StringTable.GetTag(1595418675));
			CheckCancellation();

			List<XmlNode> listPre2014Errors = errorList.SecondaryNodes();
			AddUpdPendingMessageIds(listPre2014Errors, ref currentPercent, StringTable.GetTag(1595498792));
			CheckCancellation();

			List<XmlNode> listEuErrors = errorList.ExtendedNodes();
			AddUpdPendingMessageIds(listEuErrors, ref currentPercent, StringTable.GetTag(1595427332));
			CheckCancellation();

			List<XmlNode> listUsaErrors = errorList.TertiaryNodes();
			AddUpdPendingMessageIds(listUsaErrors, ref currentPercent, StringTable.GetTag(1595499217));
			CheckCancellation();

			List<XmlNode> listDupErrors = errorList.ReservedNodes();
			AddUpdPendingMessageIds(listDupErrors, ref currentPercent, StringTable.GetTag(1595423931));
			CheckCancellation();

			// DefaultNodes() is called again for both the bound and the element on each iteration.
			// Each node is marked in progress, then the result of GetNodeIndex picks the final
			// attributes. -100 gives the value GetProgressCounters counts as not executed, 0 gives
			// the success pair and a positive number the failure pair. Any other negative value
			// gives the pending pair, which the counters skip.
			for (int leaveIdx = 0; leaveIdx < errorList.DefaultNodes().Count; leaveIdx++)
			{
				XmlNode node = errorList.DefaultNodes()[leaveIdx];
				((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595460622));
				int itemErrors = simulator2.GetNodeIndex(node);
				if (itemErrors == -100)
				{
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595499203));
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419308), StringTable.GetTag(1595499250));
				}
				else if (itemErrors == 0)
				{
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595499257));
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419308), StringTable.GetTag(1595419227));
				}
				else if (itemErrors > 0)
				{
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595499242));
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419308), StringTable.GetTag(1595419531));
				}
				else
				{
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419308), StringTable.GetTag(1595419203));
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595499156));
				}
				// Unlike the grouped nodes, each default node advances the counter, checks
				// cancellation, reports progress and saves the document on its own, so progress
				// shows node by node.
				currentPercent++;
				CheckCancellation();
				UpdateProgress(sequenceId, StringTable.GetTag(1595460622), currentPercent, user.UserName);
				SaveDocument(headerDoc, this.headerFile);
			}

			CheckCancellation();

			List<XmlNode> listXmlErrors = errorList.PrefixNodes();

			AddUpdPendingMessageIds(listXmlErrors, ref currentPercent, StringTable.GetTag(1595455187));

			CheckCancellation();

			// Completion is written with the counters, then the document is saved to a second file
			// named headerFile plus a suffix, leaving the working file in place.
			UpdateCompletion(sequenceId, StringTable.GetTag(1595499150), currentPercent, user.UserName);
			SaveDocument(headerDoc, this.headerFile + StringTable.GetTag(1595437498));

			// Send a Message to the Sequence Originator
			SendLocalMessage();
		}
		catch (Exception excp)
		{
			// checked if the validation wsa cancelled
			if (isCancelled)
				return;

			// Reached only for failures other than cancellation; the exception text is logged at
			// both error and info level.
			auditLog.Error(StringTable.GetTag(1595499198), user.UserName, excp.ToString());
			auditLog.Info(StringTable.GetTag(1595499198), user.UserName, excp.ToString());

			// Records the termination cause with the current counters, then notifies the user; the
			// finally block still runs onDestroy.
			UpdateTerminated(sequenceId, StringTable.GetTag(1595499090), user.UserName);
			// send message
			SendLocalMessageOnFailure();
		}
		finally
		{
			// Runs on success, failure and cancellation alike, but acts only when isCancelled is
			// set.
			onDestroy();
		}
	}

	/* save audit trail of validations */
	public void SaveDocument()
	{
		SaveDocument(headerDoc, this.headerFile);
	}

	/// <summary>
	/// An empty group changes nothing: no attributes, no save, no progress update and no
	/// cancellation check. Otherwise every node is first marked in progress with the pending result
	/// value and saved, so an interrupted run leaves the document showing which nodes were
	/// underway.
	/// </summary>
	private void AddUpdPendingMessageIds(List<XmlNode> errorList, ref int currentPercentage, string moduleName)
	{
		if (errorList.Count > 0)
		{
			IXmlNodeHandler simulator2;

			for (int idx = 0; idx < errorList.Count; idx++)
			{
				XmlNode node = errorList[idx];
				((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595460622));
				((XmlElement)node).SetAttribute(StringTable.GetTag(1595419308), StringTable.GetTag(1595419203));
			}

			SaveDocument(headerDoc, this.headerFile);

			// A fresh regional handler is created for each group. The module tag must match one of
			// the six known tags; anything else throws, and backgroundWorker_DoWork reports that
			// as a failure.
			simulator2 = RegionHandlerFactory.CreateRegionalHandler(this, sequenceInfo);

			if (TextOption.TextEquals(moduleName, StringTable.GetTag(1595418675)))
				simulator2.ProcessNodes(errorList);
			else if (TextOption.TextEquals(moduleName, StringTable.GetTag(1595498792)))
				simulator2.ValidateStructure(errorList);
			else if (TextOption.TextEquals(moduleName, StringTable.GetTag(1595427332)))
				simulator2.RemoveDuplicates(errorList);
			else if (TextOption.TextEquals(moduleName, StringTable.GetTag(1595423931)))
				simulator2.SortNodes(errorList);
			else if (TextOption.TextEquals(moduleName, StringTable.GetTag(1595499217)))
				simulator2.ValidateDtd(errorList);
			else if (TextOption.TextEquals(moduleName, StringTable.GetTag(1595455187)))
				simulator2.ApplyDefaults(errorList);
			else
				throw new Exception(StringTable.GetTag(1595499075));

			// After the handler runs, a node whose 1595419308 attribute still holds the pending
			// value keeps it and gets the matching state. Otherwise, child nodes mean the failure
			// pair and no children mean the success pair.
			for (int idx = 0; idx < errorList.Count; idx++)
			{
				XmlNode node = errorList[idx];
				string status = XMLQuery.GetAttribute(node, StringTable.GetTag(1595419308));
				if (TextOption.TextEquals(status, StringTable.GetTag(1595419203)))
				{
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419308), StringTable.GetTag(1595419203));
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595499156));
				}
				else if (node.ChildNodes.Count > 0)
				{
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595499242));
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419308), StringTable.GetTag(1595419531));
				}
				else
				{
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419618), StringTable.GetTag(1595499257));
					((XmlElement)node).SetAttribute(StringTable.GetTag(1595419308), StringTable.GetTag(1595419227));
				}
			}

			// For example, a counter of 3 and a group of 4 nodes leaves 7.
			currentPercentage = currentPercentage + errorList.Count;

			CheckCancellation();
			UpdateProgress(sequenceId, StringTable.GetTag(1595460622), currentPercentage, user.UserName);
			SaveDocument(headerDoc, this.headerFile);
		}
	}

	/* check if user has cancel validation */

	public void CheckCancellation()
	{
		// The database or index entry is checked only when the marker file beside headerFile
		// exists, so without the marker no lookup happens. A set flag throws to unwind the pass
		// from whatever step is running.
		string checkFile = this.headerFile + StringTable.GetTag(1595437454);
		if (FileSystemOptions.VerifyFileExists(checkFile))
		{
			if (beAddFileData)
			{
				bool cancelled = this.xmlWriter.GetEntryFlag(sequenceId, headerFileOriginal);
				if (cancelled)
				{
					isCancelled = true;
					throw new Exception(StringTable.GetTag(1595499110));
				}
			}
			else
			{
				DSSeqVerifications dsVerification = new DSSeqVerifications(dbApp);
				DSSeqVerifications seqVerification = dsVerification.LoadRecord(this.sequenceId);
				if (seqVerification.IsCancelled)
				{
					isCancelled = true;
					throw new Exception(StringTable.GetTag(1595499110));
				}
			}
		}
	}

	/* remove the cancellation lock once a cancelled validation has stopped */
	private void onDestroy()
	{
		// The marker file is removed only after a cancelled pass; a marker present during a run
		// that was not flagged stays on disk.
		if (isCancelled)
		{
			string fileName = this.headerFile + StringTable.GetTag(1595437454);
			if (FileSystemOptions.VerifyFileExists(fileName))
			{
				FileSystemOptions.DeleteFile(fileName);
			}
		}
	}

	/* Report progress */

	public int UpdateProgress(string seqId, string status, int currentPage, string user)
	{
		// The figures written come from GetProgressCounters, which reads the header document's
		// current attributes.
		int total;
		int complete;
		int successes;
		int failures;
		int notExecuted;

		GetProgressCounters(out total, out complete, out successes, out failures, out notExecuted);

		if (beAddFileData)
		{
			return xmlWriter.UpdateEntry(headerFileOriginal, seqId, status, complete, notExecuted, successes, failures, user);
		}
		else
		{
			DSSeqVerifications seqVerif = new DSSeqVerifications(dbApp);
			return seqVerif.UpdateRecordProgress(seqId, status, complete, notExecuted, successes, failures, user);
		}
	}

	/// <summary>
	/// In database mode the record is loaded first for its start time, and StartTS.Value throws if
	/// that value is unset; currentPage is passed on only in this mode.
	/// </summary>
	public int UpdateCompletion(string seqId, string status, int currentPage, string user)
	{
		int total;
		int complete;
		int successes;
		int failures;
		int notExecuted;

		GetProgressCounters(out total, out complete, out successes, out failures, out notExecuted);

		if (beAddFileData)
		{
			return xmlWriter.UpdateEntryWithAge(headerFileOriginal, seqId, status, complete, notExecuted, successes, failures, user);
		}
		else
		{
			DSSeqVerifications seqVerif = new DSSeqVerifications(dbApp);
			DSSeqVerifications SeqVerifRecord = seqVerif.LoadRecord(this.sequenceId);
			return seqVerif.UpdateRecordCompletion(seqId, status, currentPage, complete, notExecuted, successes, failures, user, SeqVerifRecord.StartTS.Value);
		}
	}

	/* Cause of validation termination by an error */
	public int UpdateTerminated(string seqId, string cause, string user)
	{
		// Works like UpdateCompletion but writes the termination cause in place of a status,
		// through its own file-store and database update calls.
		int total;
		int complete;
		int successes;
		int failures;
		int notExecuted;

		GetProgressCounters(out total, out complete, out successes, out failures, out notExecuted);
		if (beAddFileData)
		{
			return this.xmlWriter.UpdateEntryWithoutAge(headerFileOriginal, seqId, cause, complete, notExecuted, successes, failures, user);
		}
		else
		{
			DSSeqVerifications seqVerif = new DSSeqVerifications(this.dbApp);
			DSSeqVerifications seqVerifRecord = seqVerif.LoadRecord(this.sequenceId);
			return seqVerif.UpdateRecordTerminated(seqId, cause, complete, notExecuted, successes, failures, user, seqVerifRecord.StartTS.Value);
		}
	}

	/// <summary>
	/// Writes the agency and product onto the root element. The document is saved only when
	/// updateAppFile is true; otherwise the change stays in memory until the next save.
	/// </summary>
	public void SetDocumentStatus(bool updateAppFile, string agency, string product)
	{
		headerDoc.DocumentElement.SetAttribute(StringTable.GetTag(1595505778), agency);

		headerDoc.DocumentElement.SetAttribute(StringTable.GetTag(1595505762), product);

		if (updateAppFile)
		{
			SaveDocument(headerDoc, this.headerFile);
		}
	}

	#endregion

	#region Save the output
	// SaveAudit the validation results
	private void SaveDocument(XmlDocument doc, string fileName)
	{
		// File-store saves take the shared XmlFileStore.FileLock, so they never overlap other code
		// holding that lock; database mode saves through docLib.
		if (beAddFileData)
		{
			// lock the synchronization object and save
			lock (XmlFileStore.FileLock)
			{
				doc.Save(fileName);
			}
		}
		else
		{
			docLib.SaveXMLFile(doc, fileName);
		}
	}

	/* Send a Local Message to the user after the validation is done */

	private void SendLocalMessage()
	{
		// Any exception while building or sending the message is swallowed, so a messaging problem
		// cannot push a finished pass into the failure path of backgroundWorker_DoWork.
		try
		{
			List<string> listMsg = new List<string>();
			listMsg.Add(user.UserID);

			// Update the Application Name, if necessary

			if (beAddFileData)
			{
				// In file-store mode the application name is the last entry of the application
				// folder path, and it is written back into the shared sequenceInfo.
				sequenceInfo.appRecord.AppName = PathOptions.GetLowestPathEntry(sequenceInfo.applicationFolder);
			}

			string messageTitle = StringTable.GetTag(1595499037) + sequenceInfo.appRecord.AppName
								+ StringTable.GetTag(1595454156) + sequenceInfo.sequenceNum;
			string messageBody = StringTable.GetTag(1595499046);


			// Only database mode adds the application name and number; both modes then append the
			// folder and the sequence number.
			if (!beAddFileData)
			{
				messageBody = messageBody + StringTable.GetTag(1595499491) + sequenceInfo.appRecord.AppName
						+ StringTable.GetTag(1595499417) + sequenceInfo.appRecord.AppNumber;
			}

			messageBody = messageBody + StringTable.GetTag(1595499445) + sequenceInfo.applicationFolder
						+ StringTable.GetTag(1595499345) + sequenceInfo.sequenceNum;

			if (beAddFileData)
			{

				LocalMessage messageWriter = new LocalMessage();
				messageWriter.AppendMessage(StringTable.GetTag(1595499340),
											messageTitle,
											messageBody,
											user.UserName,
											StringTable.GetTag(1595499389),
											sequenceId,
											sequenceInfo.applicationFolder);

			}
			else
			{
				// Database messages go to a recipient list holding the current user's ID and are
				// keyed by the application ID joined to the sequence number.
				DSMessage msgDs = new DSMessage(dbApp);
				msgDs.InsertRecord(StringTable.GetTag(1595499340),
							messageTitle,
							messageBody,
							listMsg,
							user.UserName,
							StringTable.GetTag(1595499284),
							sequenceId,
							sequenceInfo.appRecord.AppID + StringTable.GetTag(1595422447) + sequenceInfo.sequenceNum);

			}

		}
		catch (Exception)
		{
		}
	}


	/* Send a Local Message to the user after the validation is done on FAILURE*/
	private void SendLocalMessageOnFailure()
	{
		// Mirrors SendLocalMessage with different title and body tags; failures here are swallowed
		// too, so the terminated status written just before stands.
		try
		{
			List<string> listMsg = new List<string>();
			listMsg.Add(user.UserID);

			// Update the Application Name, if necessary

			if (beAddFileData)
			{
				sequenceInfo.appRecord.AppName = PathOptions.GetLowestPathEntry(sequenceInfo.applicationFolder);
			}

			string messageTitle = StringTable.GetTag(1595499276) + sequenceInfo.appRecord.AppName
								+ StringTable.GetTag(1595454156) + sequenceInfo.sequenceNum;

			string messageBody = StringTable.GetTag(1595505878);


			if (!beAddFileData)
			{
				messageBody = messageBody + StringTable.GetTag(1595505751) + sequenceInfo.appRecord.AppName
						+ StringTable.GetTag(1595499417) + sequenceInfo.appRecord.AppNumber;
			}

			messageBody = messageBody + StringTable.GetTag(1595499445) + sequenceInfo.applicationFolder
						+ StringTable.GetTag(1595499345) + sequenceInfo.sequenceNum;

			if (beAddFileData)
			{
				LocalMessage messageWriter = new LocalMessage();
				messageWriter.AppendMessage(StringTable.GetTag(1595499340),
											messageTitle,
											messageBody,
											user.UserName,
											StringTable.GetTag(1595499389),
											sequenceId,
											sequenceInfo.applicationFolder);
			}
			else
			{
				DSMessage msgDs = new DSMessage(dbApp);
				msgDs.InsertRecord(StringTable.GetTag(1595499340),
							messageTitle,
							messageBody,
							listMsg,
							user.UserName,
							StringTable.GetTag(1595499284),
							sequenceId,
							sequenceInfo.appRecord.AppID + StringTable.GetTag(1595422447) + sequenceInfo.sequenceNum);

			}

		}
		catch (Exception)
		{
		}
	}


	#endregion

	#region Thread management

	// This method happens each time a cycle is complete
	private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
	{
	}

	// This is the method that happens when the thread is completed
	private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
	{
		// At last clear the connections
		try
		{
			// Each close has its own try, so a failure closing dbApp still lets dblib close. The
			// null checks cover file-store mode and the constructor paths that call this handler
			// directly.
			if (dbApp != null)
				dbApp.CloseConnection();
		}
		catch {  }

		try
		{
			if (dblib != null)
				dblib.CloseConnection();
		}
		catch {  }

	}

	/// <summary>
	/// Tallies the 1595419308 attribute on the constructor's node selection. For example, five
	/// nodes holding success, success, failure, not-executed and pending give complete 3, successes
	/// 2, failures 1 and notExecuted 1. Pending or empty values count toward none.
	/// </summary>
	private void GetProgressCounters(out int total, out int complete, out int successes, out int failures, out int notExecuted)
	{
		total = listLastValidationMessagesZipped.Count;
		complete = 0;
		successes = 0;
		failures = 0;
		notExecuted = 0;

		for (int idx = 0; idx < listLastValidationMessagesZipped.Count; idx++)
		{
			XmlNode node = listLastValidationMessagesZipped[idx];
			string status = XMLQuery.GetOriginalAttribute(node, StringTable.GetTag(1595419308));
			if (!TextOption.IsEmpty(status))
			{
				if (TextOption.TextEquals(status, StringTable.GetTag(1595499250)))
				{
					notExecuted = notExecuted + 1;
				}
				else if (TextOption.TextEquals(status, StringTable.GetTag(1595419227)))
				{
					complete = complete + 1;
					successes = successes + 1;
				}
				else if (TextOption.TextEquals(status, StringTable.GetTag(1595419531)))
				{
					complete = complete + 1;
					failures = failures + 1;
				}
			}
		}
	}
	#endregion
}
