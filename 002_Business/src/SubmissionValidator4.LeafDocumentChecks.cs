/*
 * Runs a series of checks over the validation frame's leaves and the XML files they reference,
 * passing each finding to AppendMessage together with the region node for its category. SortNodes
 * first indexes the leaves of two module values by ID. It then walks every leaf once, loading each
 * qualifying referenced document and checking its root, declarations, schema entries and two path
 * values. Along the way it collects path groups, fileset leaves and the schema file names it sees.
 * Later passes use those collections to report repeated paths and fileset leaves no schema entry
 * names. Finally it compares MD5 values of listed files with the settings frame's checksum list,
 * but only for the root kinds the leaf pass met.
 */
#region using

using System;
using System.Collections.Generic;
using System.Management;
using System.Xml;
using System.DirectoryServices;

using Prototype.Business.Model;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;

#endregion


internal sealed partial class SubmissionValidator4 : IXmlNodeHandler
{
	
	#region public methods
	
	/// <summary>
	/// Despite its name, this method reorders nothing: it only reports. Its passes must run in the
	/// order written, because the second and third passes read maybeDuplicates,
	/// publicNameToLeavesMapping, filesetleaves and discoveredFiles, which only the main leaf pass
	/// fills, and the checksum sections read the two flags that the same pass sets.
	/// </summary>
	public void SortNodes(List<XmlNode> regionNodes)
	{
		// The region nodes are indexed once so that each category node below can be fetched by key
		// instead of searching the list again for every message.
		Dictionary<string, XmlNode> regionDict = IndexNodesByName(regionNodes);
		XmlDocument condoc = _ValidationFrame.Submission.docRegion;
		
		// Each message category's node is fetched once before the loops, so every later
		// AppendMessage call for that category reuses the same node.
		XmlNode ndLeaves_PUBNAME_MISSING = FindNodeByKey(regionDict, StringTable.zd(1595448186));
		XmlNode ndLeaves_PUBNAME_INCONSISTENT = FindNodeByKey(regionDict, StringTable.zd(1595448118));
		XmlNode ndLeaves_LEAF_TYPE_UNEXPECTED = FindNodeByKey(regionDict, StringTable.zd(1595446514));
		XmlNode ndLeaves_FILE_NOT_FOUND = FindNodeByKey(regionDict, StringTable.zd(1595446434));
		XmlNode ndLeaves_INVALID_XML = FindNodeByKey(regionDict, StringTable.zd(1595446346));
		XmlNode ndLeaves_FILENAME_NO_EXTN = FindNodeByKey(regionDict, StringTable.zd(1595446330));
		XmlNode ndLeaves_FILE_NOT_EX_IN_SEQ = FindNodeByKey(regionDict, StringTable.zd(1595446318));
		XmlNode ndLeaves_INVALID_XLINK = FindNodeByKey(regionDict, StringTable.zd(1595446722));
		XmlNode ndLeaves_XLMNS_LINK_INCONSISTENT = FindNodeByKey(regionDict, StringTable.zd(1595446278));
		XmlNode ndLeaves_ROOT_NAME_MISSING = FindNodeByKey(regionDict, StringTable.zd(1595448174));
		XmlNode ndLeaves_ROOT_NAME_NOT_IN_PUBNAME = FindNodeByKey(regionDict, StringTable.zd(1595448066));
		XmlNode ndLeaves_ROOT_NAME_UNKNOWN = FindNodeByKey(regionDict, StringTable.zd(1595448106));
		XmlNode ndLeaves_XLMNS_BASE_NOT_SPECIFIED = FindNodeByKey(regionDict, StringTable.zd(1595446358));
		XmlNode ndLeaves_LEAF_TITLE_MISMATCH = FindNodeByKey(regionDict, StringTable.zd(1595446398));
		XmlNode ndLeaves_IDENTICAL_FILES_IN_SEQ = FindNodeByKey(regionDict, StringTable.zd(1595446290));
		XmlNode ndLeaves_FILES_NOT_LINKED = FindNodeByKey(regionDict, StringTable.zd(1595446494));
		XmlNode ndLeaves_SCHEMA_LEAF_IN_SEQ = FindNodeByKey(regionDict, StringTable.zd(1595446502));
		XmlNode ndLeaves_SCHEMA_NOT_SPECIFIED = FindNodeByKey(regionDict, StringTable.zd(1595446426));
		XmlNode ndLeaves_PATH_NOT_FOUND = FindNodeByKey(regionDict, StringTable.zd(1595446414));
		XmlNode ndLeaves_CODELIST_INCONSISTENT = FindNodeByKey(regionDict, StringTable.zd(1595446774));
		XmlNode ndLeaves_DUPLICATE_XLMNS_IN_SEQ = FindNodeByKey(regionDict, StringTable.zd(1595446762));
		XmlNode ndLeaves_SCHEMA_HAS_DOCTYPE = FindNodeByKey(regionDict, StringTable.zd(1595446686));
		XmlNode ndLeaves_SCHEMA_REF_MISSING = FindNodeByKey(regionDict, StringTable.zd(1595446698));
		XmlNode ndLeaves_CODELIST_ORDER = FindNodeByKey(regionDict, StringTable.zd(1595446622));
		XmlNode ndLeaves_CODELISTS_PRESENT = FindNodeByKey(regionDict, StringTable.zd(1595446642));
		XmlNode ndLeaves_PROCESSING_MISSING = FindNodeByKey(regionDict, StringTable.zd(1595446630));
		XmlNode ndLeaves_PROCESSING_OUTSIDE = FindNodeByKey(regionDict, StringTable.zd(1595446554));
		XmlNode ndLeaves_OTHER_MISSING = FindNodeByKey(regionDict, StringTable.zd(1595446542));
		XmlNode ndLeaves_OTHER_INVALID = FindNodeByKey(regionDict, StringTable.zd(1595446562));
		XmlNode ndLeaves_FILE_SEQS_INCONSISTENT = FindNodeByKey(regionDict, StringTable.zd(1595446998));
		XmlNode ndLeaves_METADATA_NOT_CONSISTENT = FindNodeByKey(regionDict, StringTable.zd(1595446986));
		XmlNode ndLeaves_CODELIST_REF_EMPTY = FindNodeByKey(regionDict, StringTable.zd(1595447038));
		XmlNode ndLeaves_DECLARATION_INVALID = FindNodeByKey(regionDict, StringTable.zd(1595446930));
		XmlNode ndLeaves_KNOWN_REF_MISMATCH = FindNodeByKey(regionDict, StringTable.zd(1595446918));
		XmlNode ndLeaves_DECLARATION_EMPTY = FindNodeByKey(regionDict, StringTable.zd(1595446970));
		
		// Both maps are used only through ContainsKey on a code-list reference's type attribute,
		// inside the schema loop, to tell which references need the extra checks.
		Dictionary<string, string> filenamesAppearedInParamInfo = BuildRequiredAttributeMap();
		Dictionary<string, string> filenamesSpecifiedNoExtensions = BuildKnownElementMap();
		// Holds each grouping key whose list has just reached two leaves; a key is added exactly
		// once, so each repeated path yields one message in the second pass.
		List<string> maybeDuplicates = new List<string>();
		// Keyed by the lower-cased, trimmed href path, not by the public name, despite this
		// field's name.
		Dictionary<string, List<ValLeafFileMetadata>> publicNameToLeavesMapping = new Dictionary<string, List<ValLeafFileMetadata>>();
		// Leaves that passed the module and logical-parent filters; the third pass checks them
		// against discoveredFiles.
		List<ValLeafFileMetadata> filesetleaves = new List<ValLeafFileMetadata>();
		// Used as a set of schema file names taken from schema references; the values are always
		// empty.
		Dictionary<string, string> discoveredFiles = new Dictionary<string, string>();
		// Maps leaf ID to leaf for the two module values, so a schema reference can be resolved to
		// a leaf by its file name.
		Dictionary<string, ValLeafFileMetadata> leafRefs = new Dictionary<string, ValLeafFileMetadata>();
		
		
		// This indexing runs as a separate pass before the checks, so that a schema reference can
		// resolve to a leaf that appears later in the list.
		for (int k = 0; k < _ValidationFrame.Leaves.Count; k++) 
		{ 
			XmlNode leafNode = _ValidationFrame.Leaves[k].Leaf;
			string leafModule = _ValidationFrame.Leaves[k].Module;
			string leafID = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418605));
			
			// The same two module values are tested again in the main pass. A leaf in either
			// module is indexed, while leaves from any other module are treated as out of scope
			// there.
			bool leafIsUnmodifiable = TextOption.TextEquals(leafModule, StringTable.zd(1595431653)) || TextOption.TextEquals(leafModule, StringTable.zd(1595431570));
			
			// A leaf without an ID is not indexed. For a repeated ID, the first leaf is kept, so
			// any later leaf with that ID can never be the target of a schema reference.
			if (leafIsUnmodifiable && !TextOption.IsEmpty(leafID) && !leafRefs.ContainsKey(leafID))
			{
				// A leaf without an ID is not indexed, and for a repeated ID the first leaf is kept.
				leafRefs.Add(leafID, _ValidationFrame.Leaves[k]);
			}
		}
		
		// These flags record which of the two known root names appeared in a loaded document. They
		// decide which checksum sections run at the end, and both being set yields an extra
		// message.
		bool detrimentalSeqIssuesFound = false;
		bool extraneousSeqIssuesFound = false;
		
		for (int k = 0; k < _ValidationFrame.Leaves.Count; k++) 
		{ 
			XmlNode leafNode = _ValidationFrame.Leaves[k].Leaf;
			string leafModule = _ValidationFrame.Leaves[k].Module;
			string leafID = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418605));
			
			string refPublicName = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418391));
			string leafType = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595419064));
			
			string refFilePath = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595419048));
			string leafLogicalParent = XMLQuery.GetEctdLogicalParentName(leafNode);
			
			// A leaf goes on past the filters below only if it belongs to one of the two modules
			// and its logical parent passes IsNotPlaceholderValue.
			bool leafOfAllowableDups = false;
			
			bool leafIsUnmodifiable = TextOption.TextEquals(leafModule, StringTable.zd(1595431653)) || TextOption.TextEquals(leafModule, StringTable.zd(1595431570));
			if (leafIsUnmodifiable) { leafOfAllowableDups = IsNotPlaceholderValue(leafLogicalParent); }
			
			// A leaf with an empty href attribute is skipped entirely and gets no message of any
			// kind.
			bool refFilePathIsEmpty = TextOption.IsEmpty(refFilePath);
			
			if (!refFilePathIsEmpty)
			{
				// Only the last path entry is kept, lower-cased, so the prefix and suffix tests
				// below ignore the letter case of the file name.
				string refFilenameParsed = PathOptions.GetLowestPathEntry(refFilePath);
				refFilenameParsed = refFilenameParsed.ToLower();
				
				// Two location strings are attached to messages. The first, without the leaf ID,
				// is used for file-content findings; the second, with the ID, is used for findings
				// about the leaf entry itself.
				string baseKeyStr = StringTable.zd(1595466737) + refFilePath + StringTable.zd(1595466726) + leafLogicalParent + StringTable.zd(1595468253) + leafModule;
				string baseKeyStrWithId = StringTable.zd(1595466644) + leafID + StringTable.zd(1595466628) + refFilePath + StringTable.zd(1595466726) + leafLogicalParent + StringTable.zd(1595468253) + leafModule;
				
				
			
			// ------------------------- FILE STATE -----------------------------------
			
			
				
				try 
				{
					
				// -----------------------------------
					
					
					bool refFilenameParsedHasPath = refFilenameParsed.StartsWith(StringTable.zd(1595431579)) && !TextOption.IsEmpty(refPublicName);
					// The fragment test runs on the lower-cased public name, so letter case in the
					// public name does not matter here.
					bool herUriIsSpecifiedUnchanged = refPublicName.ToLower().Contains(StringTable.zd(1595423931));
											
					// This prefix-and-suffix form of the file name is the main switch in this
					// pass: only leaves with such a file go on to have their referenced document
					// loaded and checked.
					bool leafRefsInSequence = refFilenameParsed.StartsWith(StringTable.zd(1595431579)) && refFilenameParsed.EndsWith(StringTable.zd(1595419021));
					bool leafRefsInSequence_with_name = leafRefsInSequence && !TextOption.IsEmpty(refPublicName);
					
					// Grouping happens before the module filters, so leaves from any module count
					// towards a repeated path. Two leaves whose paths differ only in letter case
					// share one key.
					if (leafRefsInSequence_with_name)
					{
						string nameLower = refFilePath.ToLower().Trim();
						
						List<ValLeafFileMetadata> leaves = null;
						
						if (!publicNameToLeavesMapping.ContainsKey(nameLower)) 
						{
							leaves = new List<ValLeafFileMetadata>();
							publicNameToLeavesMapping.Add(nameLower, leaves);
						}
						else
						{
							leaves = publicNameToLeavesMapping[nameLower];
							// The key is recorded only when a second leaf arrives, while the list
							// still holds one entry. For example, with three leaves on one path,
							// the second leaf adds the key and the third sees a count of 2 and
							// does not add it again.
							if (leaves.Count == 1) {
								maybeDuplicates.Add(nameLower);
							}
						}
						
						leaves.Add(_ValidationFrame.Leaves[k]);
					}
					
					// Leaves outside the two modules stop here. They only receive INVALID_XLINK,
					// and only if they point at a file in the checked form.
					bool leafIsOfConsistableSeqSubmodule = !TextOption.TextEquals(leafModule, StringTable.zd(1595431653)) && !TextOption.TextEquals(leafModule, StringTable.zd(1595431570));
					
					if (leafIsOfConsistableSeqSubmodule)
					{
						if (leafRefsInSequence)
						{
							string err = StringTable.zd(1595466677) + baseKeyStrWithId;
							AppendMessage(ndLeaves_INVALID_XLINK, err);
						}
						
						continue;
					}
					
					// Leaves of the two modules whose logical parent failed IsNotPlaceholderValue
					// are handled the same way as leaves from other modules.
					if (!leafOfAllowableDups)
					{
						if (leafRefsInSequence)
						{
							string err = StringTable.zd(1595466677) + baseKeyStrWithId;
							AppendMessage(ndLeaves_INVALID_XLINK, err);
						}
						
						continue;
					}
					
					// A leaf is added here even if its file later proves missing or invalid,
					// because this happens before any file checks.
					filesetleaves.Add(_ValidationFrame.Leaves[k]);
					
					// ----------------------------------------------------------------------
					
					if (refFilenameParsedHasPath)
					{
						if (!refFilenameParsed.EndsWith(StringTable.zd(1595419021)))
						{
							string st = StringTable.zd(1595466586) + baseKeyStrWithId;
							AppendMessage(ndLeaves_FILENAME_NO_EXTN, st);
						}
					}
					
					// A public name containing the fixed fragment implies the file should be in
					// the checked form; if it is not, FILE_NOT_EX_IN_SEQ is reported.
					if (herUriIsSpecifiedUnchanged)
					{
						if (!leafRefsInSequence)
						{
							string st = StringTable.zd(1595466617) + baseKeyStrWithId;
							AppendMessage(ndLeaves_FILE_NOT_EX_IN_SEQ, st);
						}
					}
					
					// From here on, only leaves whose file is in the checked form remain.
					if (!leafRefsInSequence)
					{
						continue;
					} 
					
					string leafNamespace = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595423956));
					
					// A public name must contain one of the same two values that the root name is
					// later compared against; a missing name and a name with neither value are
					// reported under separate categories.
					if (TextOption.IsEmpty(refPublicName))
					{
						string err = StringTable.zd(1595466523) + baseKeyStrWithId;
						AppendMessage(ndLeaves_PUBNAME_MISSING, err);
					}
					else if (!refPublicName.Contains(StringTable.zd(1595431558)) && !refPublicName.Contains(StringTable.zd(1595431564)))
					{
						string err = StringTable.zd(1595466534) + baseKeyStrWithId;
						AppendMessage(ndLeaves_PUBNAME_INCONSISTENT, err);
					}
					
					// The leaf type must equal one of two values. The second value also triggers
					// ValidateDocTypeAllCombos, where a return of 1 means valid and any other
					// return reports the error text it produced.
					if (!TextOption.TextEquals(leafType, StringTable.zd(1595416781)) && !TextOption.TextEquals(leafType, StringTable.zd(1595431748)))
					{
						string err = StringTable.zd(1595473145) + leafType + StringTable.zd(1595473024) + baseKeyStrWithId;
						AppendMessage(ndLeaves_LEAF_TYPE_UNEXPECTED, err);
					}
					
					if (TextOption.TextEquals(leafType, StringTable.zd(1595431748)))
					{
						string typeErr = null;
						int typeIsValid = GetValBus().ValidateDocTypeAllCombos(refFilePath, leafNamespace, out typeErr);
						
						if (typeIsValid != 1)
						{
							string err = typeErr + StringTable.zd(1595420121) + baseKeyStrWithId;
							AppendMessage(ndLeaves_LEAF_TYPE_UNEXPECTED, err);
						}
					}
					
					// ------------------------------------ //
					
					string xmlFilepathAll = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, refFilePath);
					
					
				// -----------------------------------
					
					bool fileExists = FileSystemOptions.VerifyFileExists(xmlFilepathAll);
					
					// The DTD check runs only on an existing file. A missing file stops the checks
					// for this leaf after one message. An invalid file stops them after two
					// messages, INVALID_XML and FILES_NOT_LINKED.
					bool fileIsValidXML = false;
					if (fileExists) 
					{
						XMLValidator xv = new XMLValidator();
						fileIsValidXML = xv.ValidateXMLConfirmsToDTD(xmlFilepathAll);
					}
					// ------------------------------------ //
					
					if (!fileExists) 
					{
						string err = StringTable.zd(1595473038) + baseKeyStr;
						AppendMessage(ndLeaves_FILE_NOT_FOUND, err);
						continue;
					}
					
					if (!fileIsValidXML) 
					{
						string err = StringTable.zd(1595472982) + baseKeyStr;
						AppendMessage(ndLeaves_INVALID_XML, err);
						
						err = StringTable.zd(1595472995) + refFilePath + StringTable.zd(1595472917);
						AppendMessage(ndLeaves_FILES_NOT_LINKED, err);
						continue;
					}
					
					// ------------------------------------ //
					
					string refEctdLeafTitle = XMLQuery.GetEctdLeafTitle(leafNode);
					
					string docRefType = null;
					string refNamespace = null;
					
					XmlDocument refDoc = new XmlDocument();
					// Any exception from loading or reading this document is handled by the catch
					// at the end of this leaf, so one malformed file does not stop the checks on
					// other leaves.
					refDoc.Load(xmlFilepathAll);
					
					// The root name is read from an attribute of the document element, not from
					// the element's own name.
					string refRootNodeName = XMLQuery.GetAttribute(refDoc.DocumentElement, StringTable.zd(1595437837));
					
					List<XmlNode> schemas = null;
					List<XmlNode> codeLists = null;
					List<XmlNode> nodesNotDeclared = null;
					
					
					// The two root values use different child layouts. The first value reads one
					// set of child names, and every other root, unknown ones included, is read
					// with the second layout. Only the second layout trims docRefType.
					bool docTypeIsUsa_1571_des = false;
					if (TextOption.TextEquals(refRootNodeName, StringTable.zd(1595431558)))
					{
						detrimentalSeqIssuesFound = true;
						docTypeIsUsa_1571_des = true;
						
						XmlNode ndAdmin = XMLQuery.GetSingleChild(refDoc.DocumentElement, StringTable.zd(1595427831));
						XmlNode ndDocID = XMLQuery.GetSingleChild(ndAdmin, StringTable.zd(1595427821));
						XmlNode ndDocType = XMLQuery.GetSingleChild(ndAdmin, StringTable.zd(1595419933));
						
						docRefType = ndDocID.InnerText;
						refNamespace = ndDocType.InnerText;
						
						XmlNode ndPipp = XMLQuery.GetSingleChild(refDoc.DocumentElement, StringTable.zd(1595427742));
						schemas = XMLQuery.GetMultipleChildren(ndPipp, StringTable.zd(1595417289));
						codeLists = XMLQuery.GetMultipleChildren(ndPipp, StringTable.zd(1595427721));
						nodesNotDeclared = XMLQuery.GetMultipleChildren(ndAdmin, StringTable.zd(1595431858));
					}
					else
					{
						// Only the second known root sets its flag; an unknown root sets neither
						// flag, so it triggers no checksum section.
						if (TextOption.TextEquals(refRootNodeName, StringTable.zd(1595431564))) { extraneousSeqIssuesFound = true; }
						
						XmlNode ndAdmin = XMLQuery.GetSingleChild(refDoc.DocumentElement, StringTable.zd(1595431524));
						XmlNode ndInfo = XMLQuery.GetSingleChild(ndAdmin, StringTable.zd(1595443928));
						XmlNode ndDocType = XMLQuery.GetSingleChild(ndAdmin, StringTable.zd(1595419933));
						
						docRefType = ndInfo.InnerText.Trim();
						refNamespace = ndDocType.InnerText;
						
						XmlNode ndPi = XMLQuery.GetSingleChild(refDoc.DocumentElement, StringTable.zd(1595473340));
						schemas = XMLQuery.GetMultipleChildren(ndPi, StringTable.zd(1595417289));
						codeLists = XMLQuery.GetMultipleChildren(ndPi, StringTable.zd(1595427721));
						nodesNotDeclared = XMLQuery.GetMultipleChildren(ndAdmin, StringTable.zd(1595431858));
					}
					
					
					if (TextOption.IsEmpty(refNamespace))
					{
						string err = StringTable.zd(1595473233) + baseKeyStr;
						AppendMessage(ndLeaves_XLMNS_BASE_NOT_SPECIFIED, err);
					}
					
					if (TextOption.IsEmpty(docRefType))
					{
						string err = StringTable.zd(1595473266) + baseKeyStr;
						AppendMessage(ndLeaves_FILE_SEQS_INCONSISTENT, err);
					}
					
					// This comparison is case sensitive, unlike the TextEquals tests elsewhere, so
					// a title that differs only in letter case is still reported.
					if (!TextOption.TextEqualsWithCase(refNamespace, refEctdLeafTitle))
					{
						string err = StringTable.zd(1595473170) + refNamespace + StringTable.zd(1595473153) + refEctdLeafTitle + StringTable.zd(1595473024) + baseKeyStr;
						AppendMessage(ndLeaves_LEAF_TITLE_MISMATCH, err);
					}
					
					// Only one root message is given. An empty root is reported as missing, and a
					// root that is neither known value is reported as unknown. A known root must
					// appear in the public name, tested with case-sensitive string.Contains.
					if (TextOption.IsEmpty(refRootNodeName))
					{
						string err = StringTable.zd(1595473208) + baseKeyStr;
						AppendMessage(ndLeaves_ROOT_NAME_MISSING, err);
					}
					else if (!TextOption.TextEquals(refRootNodeName, StringTable.zd(1595431558)) && !TextOption.TextEquals(refRootNodeName, StringTable.zd(1595431564)))
					{
						string err = StringTable.zd(1595473627) + refRootNodeName + StringTable.zd(1595473651) + baseKeyStr;
						AppendMessage(ndLeaves_ROOT_NAME_UNKNOWN, err);
					}
					else if (!refPublicName.Contains(refRootNodeName))
					{
						string err = StringTable.zd(1595473636) + refRootNodeName + StringTable.zd(1595473556) + refPublicName + StringTable.zd(1595473024) + baseKeyStrWithId;
						AppendMessage(ndLeaves_ROOT_NAME_NOT_IN_PUBNAME, err);
					}
					
					// ----------------------------------------------------------------------
					
					int numDeclType1 = 0;
					int numDeclType2 = 0;
					int numDeclType3 = 0;
					int numDeclType4 = 0;
					
					for (int d = 0; d < nodesNotDeclared.Count; d++)
					{
						XmlNode ndDecl = nodesNotDeclared[d];
						
						string id = XMLQuery.GetAttribute(ndDecl, StringTable.zd(1595417269));
						string content = ndDecl.InnerText;
						
						bool contentIsEmpty = (content == null || content.Trim().Length <= 0);
						
						// Blank content is reported, only when that category node exists, but the
						// declaration is still counted below. A blank entry with a known ID
						// therefore still satisfies the requirement for its type.
						if (contentIsEmpty)
						{
							if (ndLeaves_DECLARATION_EMPTY != null)
							{
								string err = StringTable.zd(1595473580) + id + StringTable.zd(1595473535) + refFilePath + StringTable.zd(1595432681);
								AppendMessage(ndLeaves_DECLARATION_EMPTY, err);
							}
						}
						
						if (TextOption.TextEquals(id, StringTable.zd(1595473434)))
						{
							numDeclType1++;
						}
						else if (TextOption.TextEquals(id, StringTable.zd(1595473412)))
						{
							numDeclType2++;
						}
						else if (TextOption.TextEquals(id, StringTable.zd(1595473465)))
						{
							numDeclType3++;
						}
						else if (TextOption.TextEquals(id, StringTable.zd(1595473875)))
						{
							numDeclType4++;
						}
						else
						{
							// An unrecognised ID is reported and skips the AreBothNonEmpty test,
							// so it can never raise a second message.
							string err = StringTable.zd(1595473858) + id + StringTable.zd(1595473535) + refFilePath + StringTable.zd(1595432681);
							AppendMessage(ndLeaves_DECLARATION_INVALID, err);
							continue;
						}
						
						// A recognised declaration that fails AreBothNonEmpty on the root name, ID
						// and content gets its own DECLARATION_INVALID message, on top of any
						// blank-content message above.
						bool declIsValid = AreBothNonEmpty(refRootNodeName, id, content);
						if (!declIsValid)
						{
							string err = StringTable.zd(1595473916) + content + StringTable.zd(1595473823) + id + StringTable.zd(1595473535) + refFilePath + StringTable.zd(1595432681);
							AppendMessage(ndLeaves_DECLARATION_INVALID, err);
						}
					}
					
					// The required declaration types depend on the logical parent's prefix, and
					// only the first matching prefix applies because of the else-if chain. For
					// example, a parent matching the second prefix that holds only types 1 and 2
					// gets one message for the missing type 4; a parent matching none of the four
					// prefixes has no requirement.
					string declKeyStr = StringTable.zd(1595473846) + refFilePath + StringTable.zd(1595473732) + leafLogicalParent + StringTable.zd(1595473790);
					
					if (leafLogicalParent.StartsWith(StringTable.zd(1595473689)))
					{
						if (numDeclType2 <= 0 || numDeclType1 <= 0)
						{
							AppendMessage(ndLeaves_DECLARATION_INVALID, declKeyStr + StringTable.zd(1595473672));
						}
					}
					else if (leafLogicalParent.StartsWith(StringTable.zd(1595473710)))
					{
						if (numDeclType1 <= 0 || numDeclType2 <= 0 || numDeclType4 <= 0)
						{
							AppendMessage(ndLeaves_DECLARATION_INVALID, declKeyStr + StringTable.zd(1595472089));
						}
					}
					else if (leafLogicalParent.StartsWith(StringTable.zd(1595472107)))
					{
						if (numDeclType1 <= 0)
						{
							AppendMessage(ndLeaves_DECLARATION_INVALID, declKeyStr + StringTable.zd(1595472024));
						}
					}
					else if (leafLogicalParent.StartsWith(StringTable.zd(1595472008)))
					{
						if (numDeclType3 <= 0)
						{
							AppendMessage(ndLeaves_DECLARATION_INVALID, declKeyStr + StringTable.zd(1595472059));
						}
					}
					
					// ------------------------------------ //
					
					if (!TextOption.TextEquals(leafType, StringTable.zd(1595416781)))
					{
						string docTypeFromInput = null;
						string leafLogicalParentFromInput = null;
						string namespaceFromInput = null;
						
						int docTypeIsValid = GetValBus().ValidateDocTypeAllCombos(refFilePath, leafNamespace, out namespaceFromInput, out leafLogicalParentFromInput, out docTypeFromInput);
						
						if (docTypeIsValid != 1)
						{
							string err = namespaceFromInput + StringTable.zd(1595420121) + baseKeyStrWithId;
							AppendMessage(ndLeaves_XLMNS_LINK_INCONSISTENT, err);
						}
						else if (!TextOption.TextEqualsWithCase(docRefType, docTypeFromInput))
						{
							string err = StringTable.zd(1595471955) + _Rule.sequenceInfo.sequenceNum + StringTable.zd(1595471984) + docRefType + StringTable.zd(1595432681);
							err = err + StringTable.zd(1595471997) + leafLogicalParentFromInput + StringTable.zd(1595471984) + docTypeFromInput + StringTable.zd(1595432681);
							err = err + StringTable.zd(1595420121) + baseKeyStr; 
							AppendMessage(ndLeaves_XLMNS_LINK_INCONSISTENT, err);
						}
					}
					
					// ------------------------------------ //
					
					if (schemas != null && schemas.Count > 0) 
					{
						for (int x = 0; x < schemas.Count; x++)
						{
							XmlNode ndReg = schemas[x];
							
							string schemaRefKey = null;
							
							string schemaHrefLoc = XMLQuery.GetEctdLeafHref(ndReg);
							ValLeafFileMetadata schemaHrefLeafRef = null;
							
							// ------------------------------------ //
							
							
							if (docTypeIsUsa_1571_des)
							{
								
								// For the first layout, the key comes from a child with a
								// particular attribute value, not from the href. For the other
								// layout, the href is used as the key.
								XmlNode ndSchemaRef = XMLQuery.GetSingleChildWithAttribute(ndReg, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595431808));
								
								bool schemaRefExists = ndSchemaRef != null;
								if (schemaRefExists)
								{
									schemaRefKey = ndSchemaRef.InnerText.Trim();
								}
								
								List<XmlNode> utilityRefsNodelist = XMLQuery.GetMultipleChildren(ndReg, StringTable.zd(1595417226));
								
								// The message is built from up to two parts, one for a missing
								// list of child references and one for an empty href, followed by
								// the href and the file name.
								if (utilityRefsNodelist.Count <= 0 || TextOption.IsEmpty(schemaHrefLoc))
								{
									string err = string.Empty;
									
									bool utilityRefListIsEmpty = utilityRefsNodelist.Count <= 0;
									if (utilityRefListIsEmpty) { err = StringTable.zd(1595471881); }
									
									bool schemaHrefLocIsEmpty = TextOption.IsEmpty(schemaHrefLoc);
									if (schemaHrefLocIsEmpty) { err = err + StringTable.zd(1595471917); }
									
									err = err + StringTable.zd(1595472383) + schemaHrefLoc + StringTable.zd(1595472275) + refFilenameParsed + StringTable.zd(1595432681);
									AppendMessage(ndLeaves_SCHEMA_REF_MISSING, err);
								}
							}
							else
							{
								schemaRefKey = schemaHrefLoc;
							}
							
							// schemaRefKey stays null when the first layout has no matching child
							// element; it is then reported as missing its name.
							int s = schemaRefKey == null ? -1 : schemaRefKey.LastIndexOf(StringTable.zd(1595425152));
							string refSchemaNameFpath = null;
							string refSchemaDirFpath = null;
							// The key is split at the last separator only when that separator
							// comes after the first character. For example, with the separator at
							// index 5 of a 12-character key, the folder part is characters 0–4 and
							// the name part is characters 6–11. A key with no separator, or one at
							// index 0, leaves both parts null.
							if (s > 0)
							{
								refSchemaNameFpath = schemaRefKey.Substring(s + 1);
								refSchemaDirFpath = schemaRefKey.Substring(0, s);
							}
							
							if (refSchemaDirFpath != null)
							{
								
								// The folder is resolved against the referencing document's own
								// folder and passed through GetCanonicalPath. It must then equal
								// the frame's indexXMLPath; otherwise PATH_NOT_FOUND is reported,
								// with wording that depends on the layout.
								string refFolderPath = PathOptions.GetFolderPath(xmlFilepathAll);
								string combinedPathToSchema = PathOptions.Combine(refFolderPath, refSchemaDirFpath);
								string absPathToSchemaFolder = PathOptions.GetCanonicalPath(combinedPathToSchema); 
								
								if (!PathOptions.PathEquals(absPathToSchemaFolder, _ValidationFrame.indexXMLPath))
								{
									string err = StringTable.zd(1595472260) + schemaRefKey + StringTable.zd(1595472291) + refFilenameParsed + StringTable.zd(1595432681);
									
									if (docTypeIsUsa_1571_des)
									{
										err = StringTable.zd(1595472201) + schemaRefKey + StringTable.zd(1595472291) + refFilenameParsed + StringTable.zd(1595432681);
									}
									
									AppendMessage(ndLeaves_PATH_NOT_FOUND, err);
								}
							}
							
							if (!TextOption.IsEmpty(refSchemaNameFpath))
							{
								
								// The name is recorded whether or not it resolves to a leaf, so an
								// unresolved schema name still counts as linked in the third pass.
								if (!discoveredFiles.ContainsKey(refSchemaNameFpath))
								{
									discoveredFiles.Add(refSchemaNameFpath, string.Empty);
								}
								
								// Resolution is by leaf ID: the schema file name must equal the ID
								// of a leaf indexed in the first pass.
								if (!leafRefs.ContainsKey(refSchemaNameFpath))
								{
									string err = StringTable.zd(1595472225) + refSchemaNameFpath + StringTable.zd(1595472148) + refFilenameParsed + StringTable.zd(1595472178);
									AppendMessage(ndLeaves_PATH_NOT_FOUND, err);
								}
								else
								{
									schemaHrefLeafRef = leafRefs[refSchemaNameFpath];
									string fExtn = XMLQuery.GetAttribute(schemaHrefLeafRef.Leaf, StringTable.zd(1595419064));
									string fmt = XMLQuery.GetEctdLeafHref(schemaHrefLeafRef.Leaf);
									
									// The resolved leaf is reported if its type equals this value,
									// and separately if its own href is in the checked file form,
									// because a schema must not itself be such a file.
									if (TextOption.TextEquals(fExtn, StringTable.zd(1595418969)))
									{
										string err = StringTable.zd(1595472601) + refSchemaNameFpath + StringTable.zd(1595472622) + refFilenameParsed + StringTable.zd(1595432681);
										AppendMessage(ndLeaves_PATH_NOT_FOUND, err);
									}
									
									fmt = fmt.ToLower().Trim();
									
									bool leafFmtIsConForm = PathOptions.GetLowestPathEntry(fmt).StartsWith(StringTable.zd(1595431579)) && fmt.EndsWith(StringTable.zd(1595419021));
									if (leafFmtIsConForm)
									{
										string lowestPathEnt = PathOptions.GetLowestPathEntry(fmt);
										
										string err = StringTable.zd(1595472563) + lowestPathEnt + StringTable.zd(1595472551) + refSchemaNameFpath + StringTable.zd(1595472469) + refFilenameParsed + StringTable.zd(1595432681);
										AppendMessage(ndLeaves_SCHEMA_LEAF_IN_SEQ, err);
									}
								}
								
							} 
							else
							{
								string err = StringTable.zd(1595472490) + refFilenameParsed + StringTable.zd(1595432681);
								
								if (docTypeIsUsa_1571_des)
								{
									err = StringTable.zd(1595472417) + refFilenameParsed + StringTable.zd(1595432681);
								}
								
								AppendMessage(ndLeaves_PATH_NOT_FOUND, err);
							}
							
							
							// Exactly one code-list reference is expected. More than one and none
							// are reported under different categories, and every reference is
							// still checked individually.
							List<XmlNode> codeListRefs = XMLQuery.GetMultipleChildren(ndReg, StringTable.zd(1595417203));
							
							
							if (codeListRefs.Count > 1)
							{
								string err = StringTable.zd(1595472889) + schemaHrefLoc + StringTable.zd(1595472275) + refFilenameParsed + StringTable.zd(1595432681);
								AppendMessage(ndLeaves_DUPLICATE_XLMNS_IN_SEQ, err);
							}
							
							if (codeListRefs.Count <= 0) 
							{
								string err = StringTable.zd(1595472781) + schemaHrefLoc + StringTable.zd(1595472275) + refFilenameParsed + StringTable.zd(1595432681);
								AppendMessage(ndLeaves_CODELIST_INCONSISTENT, err);
							}
							
							bool codeListRefExists = false;
							string codeListRefKey = null;
							string knownRefKey = null;
							bool knownRefExists = false;
							
							for (int cl = 0; cl < codeListRefs.Count; cl++) 
							{
								XmlNode ndCodeList = codeListRefs[cl];
								
								string ndType = XMLQuery.GetAttribute(ndCodeList, StringTable.zd(1595417269));
								string ndNamespace = XMLQuery.GetAttribute(ndCodeList, StringTable.zd(1595417178));
								
								// If several references match a map, the last one wins, because
								// each match overwrites the key.
								if (filenamesAppearedInParamInfo.ContainsKey(ndType))
								{
									codeListRefKey = ndType;
									codeListRefExists = true;
								}
								
								if (filenamesSpecifiedNoExtensions.ContainsKey(ndType))
								{
									knownRefKey = ndType;
									knownRefExists = true;
								}

								if (!AreBothNonEmpty2(refRootNodeName, ndType, ndNamespace))
								{
									string err = StringTable.zd(1595472735) + ndType + StringTable.zd(1595472759) + ndNamespace + StringTable.zd(1595472744) + schemaHrefLoc + StringTable.zd(1595472275) + refFilenameParsed + StringTable.zd(1595432681);
									AppendMessage(ndLeaves_CODELIST_INCONSISTENT, err);
								}
								
							}

							// A matched code-list reference requires a sibling child with another
							// attribute value and non-empty text. A missing child gives null text,
							// which is reported the same way as empty text.
							if (codeListRefExists)
							{
								XmlNode ndCodeListRef = XMLQuery.GetSingleChildWithAttribute(ndReg, StringTable.zd(1595417226), StringTable.zd(1595417269), StringTable.zd(1595417248));
								string codeListRefText = null;
								if (ndCodeListRef != null)
								{
									codeListRefText = ndCodeListRef.InnerText;
								}
								
								if (TextOption.IsEmpty(codeListRefText))
								{
									string err = StringTable.zd(1595472652) + codeListRefKey + StringTable.zd(1595471071) + schemaHrefLoc + StringTable.zd(1595472275) + refFilenameParsed + StringTable.zd(1595432681);
									AppendMessage(ndLeaves_CODELIST_REF_EMPTY, err);
								}
							}
							
							// This check needs the schema leaf resolved earlier. Its href must
							// contain that leaf's module, a separator, docRefType and a suffix
							// joined together; otherwise KNOWN_REF_MISMATCH is reported.
							if (knownRefExists)
							{
								if (schemaHrefLeafRef != null)
								{
									string schemaLeafHref = XMLQuery.GetEctdLeafHref(schemaHrefLeafRef.Leaf);
									if (!TextOption.IsEmpty(schemaLeafHref))
									{
										string expectedPart = schemaHrefLeafRef.Module + StringTable.zd(1595471102) + docRefType + StringTable.zd(1595420113);
										if (!schemaLeafHref.Contains(expectedPart))
										{
											string err = StringTable.zd(1595471087) + schemaLeafHref + StringTable.zd(1595471028) + schemaLeafHref + StringTable.zd(1595470934) + schemaHrefLoc + StringTable.zd(1595470961) + knownRefKey + StringTable.zd(1595472275) + refFilenameParsed + StringTable.zd(1595432681);
											AppendMessage(ndLeaves_KNOWN_REF_MISMATCH, err);
										}
									}
								}
							}
							
							// A schema entry must not carry its own doc-type child; if one is
							// present, SCHEMA_HAS_DOCTYPE is reported.
							XmlNode ndSchemaDocType = XMLQuery.GetSingleChild(ndReg, StringTable.zd(1595419933));
							if (ndSchemaDocType != null)
							{
								string err = StringTable.zd(1595470948) + schemaHrefLoc + StringTable.zd(1595472275) + refFilenameParsed + StringTable.zd(1595432681);
								AppendMessage(ndLeaves_SCHEMA_HAS_DOCTYPE, err);
							}
							
							// The node directly after the last code-list reference must not be one
							// of the child references required at 493. One there means the child
							// elements are out of the expected order.
							if (codeListRefs.Count > 0)
							{
								XmlNode ndLastCodeList = codeListRefs[codeListRefs.Count - 1];
								XmlNode ndNext = ndLastCodeList.NextSibling;
								bool utilityRefFollowsCodeLists = ndNext != null && TextOption.TextEquals(ndNext.Name, StringTable.zd(1595417226));
								if (utilityRefFollowsCodeLists)
								{
									string err = StringTable.zd(1595470900) + schemaHrefLoc + StringTable.zd(1595472275) + refFilenameParsed + StringTable.zd(1595432681);
									AppendMessage(ndLeaves_CODELIST_ORDER, err);
								}
							}
						}
					}
					else
					{
						// A document with no schema entries at all is reported once, and there is
						// nothing to record in discoveredFiles for it.
						string err = StringTable.zd(1595472563) + refFilenameParsed + StringTable.zd(1595471337);
						AppendMessage(ndLeaves_SCHEMA_NOT_SPECIFIED, err);
					}
					
					// ------------------------------------ //
					
					if (codeLists.Count > 0)
					{
						string err = StringTable.zd(1595471275) + refFilenameParsed + StringTable.zd(1595432681);
						AppendMessage(ndLeaves_CODELISTS_PRESENT, err);
					}
					
					// Both values are joined to the referencing document's folder and passed
					// through GetCanonicalPath. The result must start with the sequence folder
					// joined to a fixed subfolder, using a case-sensitive prefix test. The second
					// value must also name an existing file.
					string processingValue = ExtractProcessingValue(refDoc);
					string otherValue = ExtractOtherValue(refDoc);
					string refDocFolder = PathOptions.GetFolderPath(xmlFilepathAll);
					
					if (TextOption.IsEmpty(processingValue))
					{
						string err = StringTable.zd(1595471231) + refFilePath + StringTable.zd(1595432681);
						AppendMessage(ndLeaves_PROCESSING_MISSING, err);
					}
					else
					{
						string allowedFolder = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, StringTable.zd(1595471133));
						string combinedPath = PathOptions.Combine(refDocFolder, processingValue);
						string absPath = PathOptions.GetCanonicalPath(combinedPath);
						
						if (!absPath.StartsWith(allowedFolder))
						{
							string err = StringTable.zd(1595471116) + refFilePath + StringTable.zd(1595471566) + processingValue + StringTable.zd(1595432681);
							AppendMessage(ndLeaves_PROCESSING_OUTSIDE, err);
						}
					}
					
					if (TextOption.IsEmpty(otherValue))
					{
						string err = StringTable.zd(1595471590) + refFilePath + StringTable.zd(1595432681);
						AppendMessage(ndLeaves_OTHER_MISSING, err);
					}
					else
					{
						string allowedFolder = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, StringTable.zd(1595471503));
						string combinedPath = PathOptions.Combine(refDocFolder, otherValue);
						string absPath = PathOptions.GetCanonicalPath(combinedPath);
						
						if (!absPath.StartsWith(allowedFolder))
						{
							string err = StringTable.zd(1595471548) + refFilePath + StringTable.zd(1595471463) + otherValue + StringTable.zd(1595432681);
							AppendMessage(ndLeaves_OTHER_INVALID, err);
						}
						else if (!FileSystemOptions.VerifyFileExists(absPath))
						{
							string err = StringTable.zd(1595471366) + otherValue + StringTable.zd(1595471413) + refFilePath + StringTable.zd(1595432681);
							AppendMessage(ndLeaves_OTHER_INVALID, err);
						}
					}
					
				}
				catch (Exception)
				{
					// Reached for any exception in this leaf's checks, including load failures and
					// missing child nodes. The leaf gets one INVALID_XML message and the loop
					// moves on to the next leaf.
					string errParseFileRef = StringTable.zd(1595471812) + baseKeyStrWithId;
					AppendMessage(ndLeaves_INVALID_XML, errParseFileRef);
				}
			}
		} // END
		
		// second iteration
		
		for (int k = 0; k < maybeDuplicates.Count; k++)
		{
			// One message is built for each repeated path. For example, three leaves on one path
			// yield a single message that lists all three logical parents in leaf order.
			string listKey = maybeDuplicates[k];
			List<ValLeafFileMetadata> curList = publicNameToLeavesMapping[listKey];
			
			string combinedLinks = string.Empty;
			// The file name shown is taken from the lower-cased key, so it may differ in letter
			// case from the href as written.
			string combinedXmlBases = PathOptions.GetLowestPathEntry(listKey);
			
			for (int x = 0; x < curList.Count; x++)
			{
				ValLeafFileMetadata node = curList[x];
				string refEctdLogicalParent = XMLQuery.GetEctdLogicalParentName(node.Leaf);
			
				if (x == 0)
				{
					combinedLinks = refEctdLogicalParent;
				}
				else
				{
					combinedLinks = combinedLinks + StringTable.zd(1595420121) + refEctdLogicalParent;
				}
			}
			
			string refStr = StringTable.zd(1595471768) + combinedXmlBases + StringTable.zd(1595471752) + combinedLinks;
			AppendMessage(ndLeaves_IDENTICAL_FILES_IN_SEQ, refStr);
		}
		
		// third iteration
		
		for (int k = 0; k < filesetleaves.Count; k++)
		{
			// Attributes are read again from the leaf because the main pass keeps no per-leaf
			// results. Files in the checked form and leaves of the schema type value are skipped
			// here.
			ValLeafFileMetadata lf = filesetleaves[k];
			XmlNode leafNode = lf.Leaf;
			
			string leafID = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418605));
			string refPublicName = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595418391));
			string leafType = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595419064));
			string refFilePath = XMLQuery.GetAttribute(leafNode, StringTable.zd(1595419048));
			string leafLogicalParent = XMLQuery.GetEctdLogicalParentName(leafNode);
			
			string refFilenameParsed = string.Empty;
			if (!TextOption.IsEmpty(refFilePath))
			{
				refFilenameParsed = PathOptions.GetLowestPathEntry(refFilePath);
				refFilenameParsed = refFilenameParsed.ToLower();
			}
			
			bool leafReferencesParam = refFilenameParsed.StartsWith(StringTable.zd(1595431579)) && refFilenameParsed.EndsWith(StringTable.zd(1595419021));
			if (leafReferencesParam) { continue; }
			
			bool refFileIsSchema = TextOption.TextEquals(leafType, StringTable.zd(1595418969));
			if (refFileIsSchema) { continue; }
			
			// A remaining leaf is linked only if its ID equals some schema file name recorded in
			// the main pass; otherwise it is reported.
			if (!discoveredFiles.ContainsKey(leafID))
			{
				// This rebuilds the same location layout as baseKeyStrWithId, using the module
				// stored on the fileset entry.
				string errTmp = StringTable.zd(1595466644) + leafID + StringTable.zd(1595466628) + refFilePath + StringTable.zd(1595466726) + leafLogicalParent + StringTable.zd(1595468253) + lf.Module;
				
				string err = StringTable.zd(1595471701) + errTmp;
				
				AppendMessage(ndLeaves_FILES_NOT_LINKED, err);
			}
		}
		
		// ------------------------------------ //
		
		bool useIndexChecksum = extraneousSeqIssuesFound & detrimentalSeqIssuesFound;
		
		// Both flags being set means the leaf pass met documents with each known root, and that is
		// reported once.
		if (useIndexChecksum)
		{
			string err = StringTable.zd(1595471719);
			AppendMessage(ndLeaves_METADATA_NOT_CONSISTENT, err);
		}
		
		// ------------------------------------ //
		
		XmlDocument checksumListDoc = _ValidationSettingsFrame.GetChecksumListXML();
		// The header list is the child of the checksum list root that carries a particular
		// attribute value. Both sections below look up their container under it.
		XmlNode xmlNode_HeaderList = XMLQuery.GetSingleChildWithAttribute(checksumListDoc.DocumentElement, StringTable.zd(1595422936), StringTable.zd(1595417269), StringTable.zd(1595423931));
		ChecksumOptions checksumValidate = new ChecksumOptions();
		
		
		// Each container entry gives a file name, a folder and an expected checksum. Entries
		// without a checksum, and files not found under the sequence folder, are skipped without
		// any message.
		if (detrimentalSeqIssuesFound)
		{
			XmlNode xmlNode_ReferencedUtilityContainer = XMLQuery.GetSingleChildWithAttribute(xmlNode_HeaderList, StringTable.zd(1595418391), StringTable.zd(1595417269), StringTable.zd(1595431558));
			
			for (int x = 0; x < xmlNode_ReferencedUtilityContainer.ChildNodes.Count; x++)
			{
				XmlNode node = xmlNode_ReferencedUtilityContainer.ChildNodes[x];
				string childAppType = XMLQuery.GetAttribute(node, StringTable.zd(1595417269));
				string containingFolder = XMLQuery.GetAttribute(node, StringTable.zd(1595414385));
				string checksumOfFileBeingValidated = XMLQuery.GetAttribute(node, StringTable.zd(1595419074));
				
				if (TextOption.IsEmpty(checksumOfFileBeingValidated)) { continue; }
				
				string fullFilepath = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, containingFolder, childAppType);
				string nicklePath = PathOptions.Combine(containingFolder, childAppType);
				
				bool locFileFoundLocally = FileSystemOptions.VerifyFileExists(fullFilepath);
				
				if (locFileFoundLocally)
				{
					string reportedChecksum = checksumValidate.GetMD5OfFile(fullFilepath);
					
					if (!TextOption.TextEquals(checksumOfFileBeingValidated, reportedChecksum))
					{
						string err = StringTable.zd(1595470064) + nicklePath + StringTable.zd(1595471984) + reportedChecksum + StringTable.zd(1595469970) + checksumOfFileBeingValidated + StringTable.zd(1595432681);
						AppendMessage(ndLeaves_METADATA_NOT_CONSISTENT, err);
					}
				}

			}
		}
		
		// Mismatches are reported here as in the first section, except for the entry whose name
		// equals a fixed value. That entry is counted instead of reported, so several listed
		// copies of it only need one to match.
		if (extraneousSeqIssuesFound)
		{
			int numFound = 0;
			int numMatched = 0;
			
			XmlNode xmlNode_UnreferencedUtilityContainer = XMLQuery.GetSingleChildWithAttribute(xmlNode_HeaderList, StringTable.zd(1595418391), StringTable.zd(1595417269), StringTable.zd(1595431564));
			
			XmlNode useIdxNode = null;
			
			for (int x = 0; x < xmlNode_UnreferencedUtilityContainer.ChildNodes.Count; x++)
			{
				XmlNode node = xmlNode_UnreferencedUtilityContainer.ChildNodes[x];
				string childAppType = XMLQuery.GetAttribute(node, StringTable.zd(1595417269));
				string containingFolder = XMLQuery.GetAttribute(node, StringTable.zd(1595414385));
				string checksumOfFileBeingValidated = XMLQuery.GetAttribute(node, StringTable.zd(1595419074));
				
				if (TextOption.IsEmpty(checksumOfFileBeingValidated)) { continue; }
				
				string fullFilepath = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, containingFolder, childAppType);
				string nicklePath = PathOptions.Combine(containingFolder, childAppType);
				
				bool fileIsIndexXml = TextOption.TextEquals(childAppType, StringTable.zd(1595469984));
				
				bool locFileFoundLocally = FileSystemOptions.VerifyFileExists(fullFilepath);
				
				if (locFileFoundLocally)
				{
					if (fileIsIndexXml)
					{
						// If several such entries are found, this keeps the last one, and that is
						// the entry the final message describes.
						useIdxNode = node;
						numFound++;
					}
					
					string reportedChecksum = checksumValidate.GetMD5OfFile(fullFilepath);
					
					if (!TextOption.TextEquals(checksumOfFileBeingValidated, reportedChecksum))
					{
						if (!fileIsIndexXml)
						{
							string err = StringTable.zd(1595470064) + nicklePath + StringTable.zd(1595471984) + reportedChecksum + StringTable.zd(1595469970) + checksumOfFileBeingValidated + StringTable.zd(1595432681);
							AppendMessage(ndLeaves_METADATA_NOT_CONSISTENT, err);
						}
					}
					else if (fileIsIndexXml)
					{
						numMatched++;
					}
				}

			}
			
			// For example, two such entries found with neither matching gives one message for the
			// second entry. If either one matches, or none is found, no message is given.
			bool indexFoundButNoneMatch = (numFound > 0 && numMatched <= 0);
			
			if (indexFoundButNoneMatch)
			{
				XmlNode indexNode = useIdxNode;
				
				string childAppType = XMLQuery.GetAttribute(indexNode, StringTable.zd(1595417269));
				string containingFolder = XMLQuery.GetAttribute(indexNode, StringTable.zd(1595414385));
				string checksumOfFileBeingValidated = XMLQuery.GetAttribute(indexNode, StringTable.zd(1595419074));
				
				string fullFilepath = PathOptions.Combine(_Rule.sequenceInfo.sequenceFolder, containingFolder, childAppType);
				string nicklePath = PathOptions.Combine(containingFolder, childAppType);
				
				// The checksum is computed again for the kept entry, because the values from the
				// loop were not stored.
				string reportedChecksum = checksumValidate.GetMD5OfFile(fullFilepath);
				
				string err = StringTable.zd(1595470064) + nicklePath + StringTable.zd(1595471984) + reportedChecksum + StringTable.zd(1595469970) + checksumOfFileBeingValidated + StringTable.zd(1595432681);
				AppendMessage(ndLeaves_METADATA_NOT_CONSISTENT, err);
			}
		}
		
	}
	#endregion
}
