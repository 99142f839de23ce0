/*
 * Checks the envelope part of the submission's region document against the current sequence and
 * settings. Each failed check is recorded through AddErrorNode on an error node looked up by key
 * in the supplied list. The code walks a fixed chain of single children from the document element
 * down to an entry. From there it reads the application number, received number, type, submission
 * and status codes, and the copy children, and it copies some of these into the submission frame.
 * The received number must equal the context's sequence number, be four digits and not match a
 * reserved leaf title. The type code must match one of two values, and the status code must agree
 * with whether copy children exist.
 */
using Prototype.Business.Model.Lib;
using System;
using System.Collections.Generic;

internal sealed partial class SubmissionValidator2 : IXmlNodeHandler
{
	public void RemoveDuplicates(List<System.Xml.XmlNode> nodeList) {
		// Builds the key lookup once, so that each error target below is fetched from it rather
		// than by searching the list again.
		Dictionary<string, System.Xml.XmlNode> nodeDict = IndexNodesByKey(nodeList);
		System.Xml.XmlDocument regionDoc = GetSubmissionFrame().Submission.docRegion;
		System.Xml.XmlNode reservedappnumerr = FindNodeByKey(nodeDict, StringTable.Get(1595441710));
		System.Xml.XmlNode appnumerr = FindNodeByKey(nodeDict, StringTable.Get(1595442078));
		System.Xml.XmlNode sequenceerr = FindNodeByKey(nodeDict, StringTable.Get(1595442114));
		System.Xml.XmlNode invalidapptypeerr = FindNodeByKey(nodeDict, StringTable.Get(1595449242));
		System.Xml.XmlNode invalidsubtypeerr = FindNodeByKey(nodeDict, StringTable.Get(1595449230));
		System.Xml.XmlNode missingcopiestatus = FindNodeByKey(nodeDict, StringTable.Get(1595449250));
		System.Xml.XmlNode extraneouscopiestatus = FindNodeByKey(nodeDict, StringTable.Get(1595449174));
		System.Xml.XmlNode rootSet = XMLQuery.GetSingleChild(regionDoc.DocumentElement, StringTable.Get(1595426144));
		System.Xml.XmlNode rootEntry = XMLQuery.GetSingleChild(rootSet, StringTable.Get(1595427332));
		System.Xml.XmlNode summaryNode = XMLQuery.GetSingleChild(rootEntry, StringTable.Get(1595444782));
		System.Xml.XmlNode appNumberNode = XMLQuery.GetSingleChild(summaryNode, StringTable.Get(1595426015));
		// Reassigns to the child one level deeper, so the application number is read from that
		// nested node's text.
		appNumberNode = XMLQuery.GetSingleChild(appNumberNode, StringTable.Get(1595426070));
		System.Xml.XmlNode submissionCodeNode = XMLQuery.GetSingleChild(rootEntry, StringTable.Get(1595427118));
		System.Xml.XmlNode statusNode = XMLQuery.GetSingleChild(rootEntry, StringTable.Get(1595452393));
		System.Xml.XmlNode receivedNode = XMLQuery.GetSingleChild(rootEntry, StringTable.Get(1595427502));
		List<System.Xml.XmlNode> copyNodes = XMLQuery.GetMultipleChildren(rootEntry, StringTable.Get(1595438031));
		System.Xml.XmlNode typeNode = XMLQuery.GetSingleChild(rootEntry, StringTable.Get(1595427134));
		string appNumber = null;
		string receivedNumber;
		string typeCode;
		string submissionCode;
		string statusCode;
		bool isCopies;
		string sequenceNumber;
		bool isValidNumber;
		if (appNumberNode != null) {
		    appNumber = appNumberNode.InnerText;
		}
		receivedNumber = null;
		// The frame takes the application number even when it stayed null, and the submission date
		// is reset to empty on every call.
		GetSubmissionFrame().envelopeAppNumber = appNumber;
		GetSubmissionFrame().envelopSubDate = string.Empty;
		if (receivedNode != null) {
		    receivedNumber = receivedNode.InnerText;
		}
		typeCode = XMLQuery.GetAttribute(typeNode, StringTable.Get(1595413216));
		submissionCode = XMLQuery.GetAttribute(submissionCodeNode, StringTable.Get(1595413216));
		statusCode = XMLQuery.GetAttribute(statusNode, StringTable.Get(1595413216));
		// Case-insensitive match against either of two status values, unlike the case-sensitive
		// comparisons further down.
		isCopies = TextOption.TextEquals(statusCode, StringTable.Get(1595476427)) || TextOption.TextEquals(statusCode, StringTable.Get(1595476477));
		GetSubmissionFrame().envelopeApplicationType = String.Empty;
		GetSubmissionFrame().envelopeSubmissionType = submissionCode;
		sequenceNumber = GetContext().sequenceInfo.sequenceNum;
		// Plain string comparison, so a missing received node (null) against a set sequence number
		// also adds this error.
		if (sequenceNumber != receivedNumber) {
		    string message = StringTable.Get(1595467434) + sequenceNumber + StringTable.Get(1595467333) + receivedNumber + StringTable.Get(1595443591);
		    AddErrorNode(sequenceerr, message);
		}
		// For example, "0042" passes, while "42" or "00a2" fails; a null received number fails too
		// and appears as empty in the message.
		isValidNumber = receivedNumber != null && receivedNumber.Length == 4 && TextOption.IsAllCharactersAreNumericDigits(receivedNumber);
		if (!isValidNumber) {
		    string message = StringTable.Get(1595467284) + receivedNumber + StringTable.Get(1595467314);
		    AddErrorNode(appnumerr, message);
		}
		// The reserved lookup only runs for well-formed numbers, so a malformed number produces
		// just the format error.
		if (isValidNumber) {
		    string reservedName = null;
		    bool isReserved = GetSettings().FindSequenceByLeafTitle(receivedNumber, out reservedName);
		    if (isReserved) {
		        string message = StringTable.Get(1595483996) + reservedName + StringTable.Get(1595443591);
		        AddErrorNode(reservedappnumerr, message);
		    }
		}
		if (!TextOption.TextEqualsWithCase(typeCode, StringTable.Get(1595490078)) && !TextOption.TextEqualsWithCase(typeCode, StringTable.Get(1595476370))) {
		    string message = StringTable.Get(1595476376) + typeCode + StringTable.Get(1595443591);
		    AddErrorNode(invalidapptypeerr, message);
		}
		// Under this one status value, any submission code other than the expected one is
		// reported.
		if (TextOption.TextEqualsWithCase(statusCode, StringTable.Get(1595488836))) {
		    if (!TextOption.TextEqualsWithCase(submissionCode, StringTable.Get(1595453242))) {
		        string message = StringTable.Get(1595476407) + submissionCode + StringTable.Get(1595443591);
		        AddErrorNode(extraneouscopiestatus, message);
		    }
		}
		// This check and the next cannot both fire; exactly one applies when the copy status and
		// the presence of copy children disagree.
		if (!isCopies && copyNodes.Count > 0) {
		    string message = StringTable.Get(1595487932) + statusCode + StringTable.Get(1595476396);
		    AddErrorNode(missingcopiestatus, message);
		}
		if (isCopies && !(copyNodes.Count > 0)) {
		    string message = StringTable.Get(1595487932) + statusCode + StringTable.Get(1595482262);
		    AddErrorNode(invalidsubtypeerr, message);
		}
	}
}
