/*
 * Validates the leaves of the submission frame whose href file matches a fixed prefix and suffix
 * pattern, and records each problem as a message under error nodes picked out of the supplied
 * list. A first pass indexes leaves in two accepted modules by title. The main pass classifies
 * each leaf, loads and checks the XML file it points to, and records which titles that file's
 * content references. Later passes report hrefs shared by several leaves, indexed leaves that no
 * file references, and checksum mismatches from the settings checksum list. The title index must
 * exist before the main pass, and the set of referenced names must be complete before the
 * unreferenced-leaf pass.
 */
#region NameSpace

using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Val;

#endregion

internal sealed partial class SubmissionValidator3 : IXmlNodeHandler
{
	public void SortNodes(List<XmlNode> nodes)
	{
		// Each error category below is one node looked up by key in this dictionary;
		// AppendMessageElement later adds a message under that node, so the same node collects
		// every message of its category across all leaves.
		Dictionary<string, XmlNode> xmlNodeDictionary = BuildNodeDictionary(nodes);

		XmlNode emptyAttributeErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595448186));
		XmlNode unknownTypeErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595448118));
		XmlNode operationErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446514));
		XmlNode missingFileErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446434));
		XmlNode invalidXmlErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446346));
		XmlNode extensionErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446330));
		XmlNode pclErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446318));
		XmlNode misplacedErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446722));
		XmlNode previousSequenceErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446278));
		XmlNode emptyTypeErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595448174));

		XmlNode typeMismatchErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595448066));
		XmlNode invalidTypeErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595448106));
		XmlNode emptyTitleErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446358));
		XmlNode titleMismatchErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446398));
		XmlNode duplicateHrefErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446290));
		XmlNode unreferencedFileErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446494));
		XmlNode mediaReferenceErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446502));
		XmlNode missingContentErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446426));
		XmlNode referenceErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446414));
		XmlNode propertyErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446774));

		XmlNode multiplePropertyErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446762));
		XmlNode unexpectedTitleErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446686));
		XmlNode missingReferenceErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446698));
		XmlNode propertyOrderErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446622));
		XmlNode unexpectedElementErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446642));
		XmlNode emptySubmissionIdErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446630));
		XmlNode submissionIdPathErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446554));
		XmlNode emptySequenceNumberErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446542));
		XmlNode sequenceNumberPathErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446562));
		XmlNode emptySequenceErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446998));

		XmlNode checksumErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446986));
		XmlNode requiredValueErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595447038));
		XmlNode subsequenceErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446930));
		XmlNode codeReferenceErrorNode = GetNodeByKey(xmlNodeDictionary, StringTable.Get(1595446918));

		// Only key membership of these two dictionaries is used, to test property names inside
		// content nodes; their values are never read here.
		Dictionary<string, string> filteredMetadataDict = GetRequiredPrefixes();
		Dictionary<string, string> forbiddenMetadataDict = GetExpectedCodes();

		// Holds each href key that two or more leaves share, added exactly once, in the order the
		// second occurrence was seen; the duplicate report walks this list.
		List<string> baseNodeWithMetadataPathList = new List<string>();
		// Groups every matching leaf by its lowercased, trimmed href, including leaves later
		// rejected for their module or parent, so duplicates are detected across modules.
		Dictionary<string, List<ValLeafFileMetadata>> baseNodeWithMetadataDictionary = new Dictionary<string, List<ValLeafFileMetadata>>();
		// Leaves that pass both the module test and the parent-name test; the unreferenced-leaf
		// pass after the main loop walks this list again.
		List<ValLeafFileMetadata> llSequenceNodeList = new List<ValLeafFileMetadata>();
		// Used as a set of referenced names; the values are always string.Empty.
		Dictionary<string, string> referencedFilenames = new Dictionary<string, string>();
		// Maps a leaf title to the first leaf in the accepted modules with that title; content
		// references are resolved against these keys.
		Dictionary<string, ValLeafFileMetadata> publishedFilenames = new Dictionary<string, ValLeafFileMetadata>();

		// First pass: builds a lookup of leaves in the two accepted modules keyed by title, so
		// later cross-references can be resolved against any leaf in the index regardless of
		// order. A leaf without a title is not indexed, and for a repeated title the first leaf is
		// kept.
		foreach (ValLeafFileMetadata valLeafFileMetadataNode1 in GetSubmissionFrame().Leaves)
		{
			XmlNode leaf = valLeafFileMetadataNode1.Leaf;

			string module = valLeafFileMetadataNode1.Module;
			string currentNodeTitle = XMLQuery.GetAttribute(leaf, StringTable.Get(1595418605));

			if (((TextOption.TextEquals(module, StringTable.Get(1595431653))) || (TextOption.TextEquals(module, StringTable.Get(1595431570)))) && !TextOption.IsEmpty(currentNodeTitle) && !publishedFilenames.ContainsKey(currentNodeTitle))
			{ publishedFilenames.Add(currentNodeTitle, valLeafFileMetadataNode1); }
		}
		// These flags are set from the root type attribute of each loaded file, not from the leaf;
		// when both end up true a single message is raised, and each one selects which checksum
		// list is verified at the end.
		bool llmNodePresent = false;
		bool llsNodePresent = false;
		// The loop is index based because the current leaf is also read as
		// GetSubmissionFrame().Leaves[nodeCounter] when it is added to the lists above.
		for (int nodeCounter = 0; nodeCounter < GetSubmissionFrame().Leaves.Count; nodeCounter++)
		{
			XmlNode leaf = GetSubmissionFrame().Leaves[nodeCounter].Leaf;
			string module = GetSubmissionFrame().Leaves[nodeCounter].Module;
			string currentNodeTitle = XMLQuery.GetAttribute(leaf, StringTable.Get(1595418605));
			string modifiedAttributeValue = XMLQuery.GetAttribute(leaf, StringTable.Get(1595418391));
			string operatorValue = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
			string hrefValue = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419048));
			string parentName = XMLQuery.GetEctdLogicalParentName(leaf);
			// isLLM can be true only inside the two accepted modules, and then only when
			// IsNotPlaceholder accepts the logical parent name.
			bool isLLM = false;
			if ((TextOption.TextEquals(module, StringTable.Get(1595431653))) || (TextOption.TextEquals(module, StringTable.Get(1595431570))))
			{
				isLLM = IsNotPlaceholder(parentName);
			}
			// A leaf without an href is skipped here, before it can enter llSequenceNodeList, so
			// it is never reported as unreferenced either.
			if (TextOption.IsEmpty(hrefValue))
			{ continue; }


			// Only the last path entry is lowercased and used for the prefix and suffix tests;
			// hrefValue keeps its case for file access and messages.
			string hrefFile = PathOptions.GetLowestPathEntry(hrefValue);
			hrefFile = hrefFile.ToLower();
			// fullHrefPath identifies the leaf by href, parent and module in file-level messages;
			// nodeName adds the title and is used in leaf-level messages.
			string fullHrefPath = StringTable.Get(1595466737) + hrefValue + StringTable.Get(1595466726) + parentName + StringTable.Get(1595468253) + module;
			string nodeName = StringTable.Get(1595466644) + currentNodeTitle + StringTable.Get(1595466628) + hrefValue + StringTable.Get(1595466726) + parentName + StringTable.Get(1595468253) + module;

			// Any exception thrown while checking this leaf is caught below and reported as one
			// invalid-XML message naming the leaf, and the loop goes on to the next leaf.
			try
			{
				// llmNode needs the name prefix and a non-empty attribute value; llsNode needs the
				// prefix and the suffix but no attribute, so a leaf can be both, either or
				// neither.
				bool llmNode = hrefFile.StartsWith(StringTable.Get(1595431579)) && !TextOption.IsEmpty(modifiedAttributeValue);
				bool isPclFile = modifiedAttributeValue.ToLower().Contains(StringTable.Get(1595423931));

				bool llsNode = hrefFile.StartsWith(StringTable.Get(1595431579)) && hrefFile.EndsWith(StringTable.Get(1595419021));

				// Multiple llS nodes

				if (llsNode && !TextOption.IsEmpty(modifiedAttributeValue))
				{
					// Grouping: the first leaf with a key creates its list, and the second one,
					// seen while the list still has one entry, records the key for the duplicate
					// report. With three leaves sharing an href the key is recorded once and its
					// list holds all three.
					string key = hrefValue.ToLower().Trim();
					List<ValLeafFileMetadata> listOfllSNode = null;
					if (!baseNodeWithMetadataDictionary.ContainsKey(key))
					{
						listOfllSNode = new List<ValLeafFileMetadata>();
						baseNodeWithMetadataDictionary.Add(key, listOfllSNode);
					}
					else
					{
						listOfllSNode = baseNodeWithMetadataDictionary[key];
						if (listOfllSNode.Count == 1)
						{
							baseNodeWithMetadataPathList.Add(key);
						}
					}
					listOfllSNode.Add(GetSubmissionFrame().Leaves[nodeCounter]);
				}
				// Outside the two accepted modules nothing more is checked; only a leaf matching
				// the llsNode pattern there is reported as misplaced.
				if ((!(TextOption.TextEquals(module, StringTable.Get(1595431653)))) && (!(TextOption.TextEquals(module, StringTable.Get(1595431570)))))
				{
					if (llsNode)
					{ AppendMessageElement(misplacedErrorNode, StringTable.Get(1595466677) + nodeName); }
					continue;
				}

				// Same handling for leaves in the accepted modules whose parent name
				// IsNotPlaceholder rejects.
				if (!(isLLM))
				{
					if (llsNode)
					{ AppendMessageElement(misplacedErrorNode, StringTable.Get(1595466677) + nodeName); }
					continue;
				}

				// The leaf is kept for the unreferenced-leaf pass before any file check runs, so a
				// later failure or exception does not remove it from that pass.
				llSequenceNodeList.Add(GetSubmissionFrame().Leaves[nodeCounter]);

				// An llmNode whose file name lacks the required suffix only gets a message; it
				// stops after the llsNode test below because it cannot be an llsNode.
				if (llmNode)
				{
					if (!hrefFile.EndsWith(StringTable.Get(1595419021)))
					{
						AppendMessageElement(extensionErrorNode, StringTable.Get(1595466586) + nodeName);
					}
				}

				// for media pcl nodes
				if (isPclFile)
				{
					if (!llsNode)
					{
						AppendMessageElement(pclErrorNode, StringTable.Get(1595466617) + nodeName);
					}
				}

				// Everything from here on applies only to llsNode leaves: attribute values,
				// operator, the referenced file and its content.
				if (!llsNode)
				{ continue; }

				string leafVersion = XMLQuery.GetAttribute(leaf, StringTable.Get(1595423956));

				// The attribute must contain one of the two type values as a substring; the same
				// two values are the only accepted root types of the loaded file.
				if (TextOption.IsEmpty(modifiedAttributeValue))
				{
					AppendMessageElement(emptyAttributeErrorNode, StringTable.Get(1595466523) + nodeName);
				}
				else
				{
					if (!modifiedAttributeValue.Contains(StringTable.Get(1595431558)) && !modifiedAttributeValue.Contains(StringTable.Get(1595431564)))
					{
						AppendMessageElement(unknownTypeErrorNode, StringTable.Get(1595466534) + nodeName);
					}
				}

				// The operator must equal one of two values; any other value is reported but the
				// checks below still run.
				if ((!(TextOption.TextEquals(operatorValue, StringTable.Get(1595416781)))) && (!(TextOption.TextEquals(operatorValue, StringTable.Get(1595431748)))))
				{
					AppendMessageElement(operationErrorNode, StringTable.Get(1595473145) + operatorValue + StringTable.Get(1595473024) + nodeName);
				}

				// For the second operator value the data frame must report exactly one match for
				// this href and version; zero or several both fail, and the message starts with
				// the file name the call returned.
				if (TextOption.TextEquals(operatorValue, StringTable.Get(1595431748)))
				{
					string deletePublishedFilename = null;
					int count = GetDataFrame().CheckSequenceGap(hrefValue, leafVersion, out deletePublishedFilename);
					if (count != 1)
					{
						AppendMessageElement(operationErrorNode, deletePublishedFilename + StringTable.Get(1595420121) + nodeName);
					}
				}

				// The href is resolved against the current sequence folder.
				string filePathSDI = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, hrefValue);

				bool fileExists = FileSystemOptions.VerifyFileExists(filePathSDI);

				// DTD validation runs only for an existing file; a missing file stops checking
				// this leaf, and a file failing validation gets two messages and also stops it.
				bool modified_IsSDIXML = false;
				if (fileExists)
				{
					XMLValidator xmlValidator = new XMLValidator();
					modified_IsSDIXML = xmlValidator.ValidateXMLConfirmsToDTD(filePathSDI);
				}

				if (!(fileExists))
				{
					AppendMessageElement(missingFileErrorNode, StringTable.Get(1595473038) + fullHrefPath);
					continue;
				}
				else if (!(modified_IsSDIXML))
				{
					AppendMessageElement(invalidXmlErrorNode, StringTable.Get(1595472982) + fullHrefPath);
					AppendMessageElement(unreferencedFileErrorNode, StringTable.Get(1595472995) + hrefValue + StringTable.Get(1595472917));
					continue;
				}

				string leafTitle = XMLQuery.GetEctdLeafTitle(leaf);
				string modified_CurrentSequenceNum = null;
				string modified_Title = null;

				XmlDocument sdiXMLdoc = new XmlDocument();
				// With no resolver set, loading does not fetch external resources such as a DTD
				// referenced by the file.
				sdiXMLdoc.XmlResolver = null;
				sdiXMLdoc.Load(filePathSDI);
				// The root type attribute picks which child element names are used for the admin,
				// sequence, title and data parts; the else branch also handles empty and unknown
				// types.
				string modified_XMLHeaderAttribute = XMLQuery.GetAttribute(sdiXMLdoc.DocumentElement, StringTable.Get(1595437837));
				List<XmlNode> contentNodeList = null;
				List<XmlNode> extraNodeList = null;
				List<XmlNode> modified_subsequenceNodeList = null;

				bool modified_IsLLMNode = false;
				if (TextOption.TextEquals(modified_XMLHeaderAttribute, StringTable.Get(1595431558)))
				{
					// In this branch the sequence text is used untrimmed, while the other branch
					// trims it before the same checks.
					llmNodePresent = true;
					modified_IsLLMNode = true;

					XmlNode modifiedAdminNode = XMLQuery.GetSingleChild(sdiXMLdoc.DocumentElement, StringTable.Get(1595427831));
					XmlNode modifiedSequenceNode = XMLQuery.GetSingleChild(modifiedAdminNode, StringTable.Get(1595427821));
					XmlNode modifiedTitleNode = XMLQuery.GetSingleChild(modifiedAdminNode, StringTable.Get(1595419933));
					modified_CurrentSequenceNum = modifiedSequenceNode.InnerText;
					modified_Title = modifiedTitleNode.InnerText;
					XmlNode modifiedEctdDataNode = XMLQuery.GetSingleChild(sdiXMLdoc.DocumentElement, StringTable.Get(1595427742));
					contentNodeList = XMLQuery.GetMultipleChildren(modifiedEctdDataNode, StringTable.Get(1595417289));
					extraNodeList = XMLQuery.GetMultipleChildren(modifiedEctdDataNode, StringTable.Get(1595427721));
					modified_subsequenceNodeList = XMLQuery.GetMultipleChildren(modifiedAdminNode, StringTable.Get(1595431858));
				}
				else
				{
					// llsNodePresent is set only for the second type value; other values are still
					// parsed with this branch's element names.
					if (TextOption.TextEquals(modified_XMLHeaderAttribute, StringTable.Get(1595431564)))
					{
						llsNodePresent = true;
					}
					XmlNode modifiedAdminNode = XMLQuery.GetSingleChild(sdiXMLdoc.DocumentElement, StringTable.Get(1595431524));
					XmlNode modifiedSequenceNode = XMLQuery.GetSingleChild(modifiedAdminNode, StringTable.Get(1595443928));
					XmlNode modifiedTitleNode = XMLQuery.GetSingleChild(modifiedAdminNode, StringTable.Get(1595419933));
					modified_CurrentSequenceNum = modifiedSequenceNode.InnerText.Trim();
					modified_Title = modifiedTitleNode.InnerText;
					XmlNode modifiedEctdDataNode = XMLQuery.GetSingleChild(sdiXMLdoc.DocumentElement, StringTable.Get(1595473340));
					contentNodeList = XMLQuery.GetMultipleChildren(modifiedEctdDataNode, StringTable.Get(1595417289));
					extraNodeList = XMLQuery.GetMultipleChildren(modifiedEctdDataNode, StringTable.Get(1595427721));
					modified_subsequenceNodeList = XMLQuery.GetMultipleChildren(modifiedAdminNode, StringTable.Get(1595431858));
				}

				// The title comparison below is case-sensitive, unlike most other comparisons in
				// this method.
				if (TextOption.IsEmpty(modified_Title))
				{
					AppendMessageElement(emptyTitleErrorNode, StringTable.Get(1595473233) + fullHrefPath);
				}
				if (TextOption.IsEmpty(modified_CurrentSequenceNum))
				{
					AppendMessageElement(emptySequenceErrorNode, StringTable.Get(1595473266) + fullHrefPath);
				}
				if (!(TextOption.TextEqualsWithCase(modified_Title, leafTitle)))
				{
					AppendMessageElement(titleMismatchErrorNode, StringTable.Get(1595473170) + modified_Title + StringTable.Get(1595473153) + leafTitle + StringTable.Get(1595473024) + fullHrefPath);
				}
				// The type checks are ordered: empty type, then a type that is neither accepted
				// value, then an accepted type that the leaf's attribute does not contain.
				if (TextOption.IsEmpty(modified_XMLHeaderAttribute))
				{
					AppendMessageElement(emptyTypeErrorNode, StringTable.Get(1595473208) + fullHrefPath);
				}
				else if (!TextOption.TextEquals(modified_XMLHeaderAttribute, StringTable.Get(1595431558)) &&
				!TextOption.TextEquals(modified_XMLHeaderAttribute, StringTable.Get(1595431564)))
				{
					AppendMessageElement(invalidTypeErrorNode, StringTable.Get(1595473627) + modified_XMLHeaderAttribute + StringTable.Get(1595473651) + fullHrefPath);
				}
				else
				{
					if (!modifiedAttributeValue.Contains(modified_XMLHeaderAttribute))
					{
						AppendMessageElement(typeMismatchErrorNode, StringTable.Get(1595473636) + modified_XMLHeaderAttribute + StringTable.Get(1595473556) + modifiedAttributeValue + StringTable.Get(1595473024) + nodeName);
					}
				}

				// Counts the subsequence entries by operation name so the parent-name rules below
				// can demand at least one of certain operations.
				int deleteCounter = 0;
				int newCounter = 0;
				int replaceCounter = 0;
				int appendCounter = 0;
				for (int subsequenceNodeCounter = 0; subsequenceNodeCounter < modified_subsequenceNodeList.Count; subsequenceNodeCounter++)
				{
					XmlNode modified_SubsequenceNode = modified_subsequenceNodeList[subsequenceNodeCounter];
					string modified_SubSequenceOperationAttribute = XMLQuery.GetAttribute(modified_SubsequenceNode, StringTable.Get(1595417269));
					string modified_SubSequenceNum = modified_SubsequenceNode.InnerText;

					if (TextOption.TextEquals(modified_SubSequenceOperationAttribute, StringTable.Get(1595473434)))
					{ deleteCounter = deleteCounter + 1; }
					else if (TextOption.TextEquals(modified_SubSequenceOperationAttribute, StringTable.Get(1595473412)))
					{ newCounter = newCounter + 1; }
					else if (TextOption.TextEquals(modified_SubSequenceOperationAttribute, StringTable.Get(1595473465)))
					{ replaceCounter = replaceCounter + 1; }
					else if (TextOption.TextEquals(modified_SubSequenceOperationAttribute, StringTable.Get(1595473875)))
					{ appendCounter = appendCounter + 1; }
					else
					{
						// An unknown operation is reported and counted nowhere, and the non-empty
						// check is skipped for that entry.
						string message = StringTable.Get(1595473858) + modified_SubSequenceOperationAttribute + StringTable.Get(1595473535) + hrefValue + StringTable.Get(1595432681);
						AppendMessageElement(subsequenceErrorNode, message);
						continue;
					}

					// A known operation still fails if the root type, the operation or the entry's
					// text is empty.
					bool nodeSubVal = AreAllNonEmpty(modified_XMLHeaderAttribute, modified_SubSequenceOperationAttribute, modified_SubSequenceNum);

					if (!(nodeSubVal))
					{
						string message = StringTable.Get(1595473916) + modified_SubSequenceNum + StringTable.Get(1595473823) + modified_SubSequenceOperationAttribute + StringTable.Get(1595473535) + hrefValue + StringTable.Get(1595432681);
						AppendMessageElement(subsequenceErrorNode, message);
					}
				}

				// Only the first parent-name prefix that matches applies, and a parent matching
				// none of them has no operation requirement. A parent with the first prefix needs
				// newCounter and deleteCounter above zero; one entry of each passes, while two
				// entries of one kind fail.
				string parentMessage = StringTable.Get(1595473846) + hrefValue + StringTable.Get(1595473732) + parentName + StringTable.Get(1595473790);
				if (parentName.StartsWith(StringTable.Get(1595473689)))
				{
					if (newCounter <= 0 || deleteCounter <= 0)
					{
						AppendMessageElement(subsequenceErrorNode, parentMessage + StringTable.Get(1595473672));
					}
				}
				else if (parentName.StartsWith(StringTable.Get(1595473710)))
				{
					if (deleteCounter <= 0 || newCounter <= 0 || appendCounter <= 0)
					{
						AppendMessageElement(subsequenceErrorNode, parentMessage + StringTable.Get(1595472089));
					}
				}
				else if (parentName.StartsWith(StringTable.Get(1595472107)))
				{
					if (deleteCounter <= 0)
					{
						AppendMessageElement(subsequenceErrorNode, parentMessage + StringTable.Get(1595472024));
					}
				}
				else if (parentName.StartsWith(StringTable.Get(1595472008)))
				{
					if (replaceCounter <= 0)
					{
						AppendMessageElement(subsequenceErrorNode, parentMessage + StringTable.Get(1595472059));
					}
				}

				// Every operator other than the first accepted value, including ones reported as
				// invalid above, is checked against the previous sequence through the data frame.
				if (!(TextOption.TextEquals(operatorValue, StringTable.Get(1595416781))))
				{
					string previousSequenceNum = null;
					string previousSubmissionId = null;
					string referenceMessage = null;
					int count = GetDataFrame().ValidateSequenceFile(hrefValue, leafVersion, out referenceMessage, out previousSubmissionId, out previousSequenceNum);

					// A lookup that does not return exactly one match is reported with the message
					// it produced; otherwise the file's sequence number must equal the one found,
					// compared with case.
					if (count != 1)
					{
						AppendMessageElement(previousSequenceErrorNode, referenceMessage + StringTable.Get(1595420121) + nodeName);
					}
					else if (!TextOption.TextEqualsWithCase(modified_CurrentSequenceNum, previousSequenceNum))
					{
						string message = StringTable.Get(1595471955) + GetFrameSource().sequenceInfo.sequenceNum + StringTable.Get(1595471984) + modified_CurrentSequenceNum + StringTable.Get(1595432681);
						message = message + StringTable.Get(1595471997) + previousSubmissionId + StringTable.Get(1595471984) + previousSequenceNum + StringTable.Get(1595432681);
						message = message + StringTable.Get(1595420121) + fullHrefPath;
						AppendMessageElement(previousSequenceErrorNode, message);
					}
				}

				// A null or empty content list is reported once as missing content in the else
				// branch below.
				if (contentNodeList != null && contentNodeList.Count > 0)
				{
					for (int contentCounter = 0; contentCounter < contentNodeList.Count; contentCounter++)
					{
						XmlNode contentNode = contentNodeList[contentCounter];
						string reference = null;
						string contentHref = XMLQuery.GetEctdLeafHref(contentNode);
						ValLeafFileMetadata referencedLeaf = null;
						// For llm files the reference comes from a named property child; for other
						// files the href itself is the reference. If an llm content node has no
						// such property, the reference stays null and is reported below as having
						// an empty name.
						if (modified_IsLLMNode)
						{
							// The reference is the text of the property child whose name attribute
							// equals one fixed value; when absent it stays null and is reported
							// below as an empty name.
							XmlNode referencePropertyNode = XMLQuery.GetSingleChildWithAttribute(contentNode, StringTable.Get(1595417226), StringTable.Get(1595417269), StringTable.Get(1595431808));
							if (referencePropertyNode != null)
							{ reference = referencePropertyNode.InnerText.Trim(); }
							List<XmlNode> propertyNodes = XMLQuery.GetMultipleChildren(contentNode, StringTable.Get(1595417226));
							// A content node with no property children, an empty href, or both
							// gets one message built from the matching parts.
							if (propertyNodes.Count <= 0 || TextOption.IsEmpty(contentHref))
							{
								string message = string.Empty;
								if (propertyNodes.Count <= 0)
								{ message = StringTable.Get(1595471881); }
								if (TextOption.IsEmpty(contentHref))
								{ message += StringTable.Get(1595471917); }
								message = message + StringTable.Get(1595472383) + contentHref + StringTable.Get(1595472275) + hrefFile + StringTable.Get(1595432681);
								AppendMessageElement(missingReferenceErrorNode, message);
							}
						}
						else
						{ reference = contentHref; }

						// The reference is split at its last separator into folder and name. A
						// separator at index 0, no separator or a null reference leaves both null,
						// which leads to the empty-name message below.
						int separatorIndex = reference == null ? -1 : reference.LastIndexOf(StringTable.Get(1595425152));
						string referencedName = null;
						string referencedFolder = null;
						if (separatorIndex > 0)
						{
							referencedName = reference.Substring(separatorIndex + 1);
							referencedFolder = reference.Substring(0, separatorIndex);
						}
						if (referencedFolder != null)
						{
							// The folder part is resolved against the loaded file's folder and
							// canonicalized; the result must equal the frame's index XML path or
							// the reference is reported.
							string sdiFolder = PathOptions.GetFolderPath(filePathSDI);
							string referencePath = PathOptions.Combine(sdiFolder, referencedFolder);
							string canonicalReferencePath = PathOptions.GetCanonicalPath(referencePath);
							if (!PathOptions.PathEquals(canonicalReferencePath, GetSubmissionFrame().indexXMLPath))
							{
								string message = StringTable.Get(1595472260) + reference + StringTable.Get(1595472291) + hrefFile + StringTable.Get(1595432681);
								if (modified_IsLLMNode)
								{ message = StringTable.Get(1595472201) + reference + StringTable.Get(1595472291) + hrefFile + StringTable.Get(1595432681); }
								AppendMessageElement(referenceErrorNode, message);
							}
						}

						// The name is recorded as referenced even when no indexed leaf has it as a
						// title, and then looked up in the title index from the first pass.
						if (!TextOption.IsEmpty(referencedName))
						{
							if (!referencedFilenames.ContainsKey(referencedName))
							{ referencedFilenames.Add(referencedName, string.Empty); }
							if (!publishedFilenames.ContainsKey(referencedName))
							{
								AppendMessageElement(referenceErrorNode, StringTable.Get(1595472225) + referencedName + StringTable.Get(1595472148) + hrefFile + StringTable.Get(1595472178));
							}
							else
							{
								// The resolved leaf is kept in referencedLeaf for the
								// expected-code check further down.
								referencedLeaf = publishedFilenames[referencedName];
								string referencedOperation = XMLQuery.GetAttribute(referencedLeaf.Leaf, StringTable.Get(1595419064));
								string referencedHref = XMLQuery.GetEctdLeafHref(referencedLeaf.Leaf);
								// A reference to a leaf with this operation value is reported but
								// still checked further.
								if (TextOption.TextEquals(referencedOperation, StringTable.Get(1595418969)))
								{
									AppendMessageElement(referenceErrorNode, StringTable.Get(1595472601) + referencedName + StringTable.Get(1595472622) + hrefFile + StringTable.Get(1595432681));
								}
								// A reference to a leaf whose own file matches the same prefix and
								// suffix pattern as this leaf is reported as a media reference.
								referencedHref = referencedHref.ToLower().Trim();
								if (PathOptions.GetLowestPathEntry(referencedHref).StartsWith(StringTable.Get(1595431579)) && referencedHref.EndsWith(StringTable.Get(1595419021)))
								{
									string referencedFile = PathOptions.GetLowestPathEntry(referencedHref);
									AppendMessageElement(mediaReferenceErrorNode, StringTable.Get(1595472563) + referencedFile + StringTable.Get(1595472551) + referencedName + StringTable.Get(1595472469) + hrefFile + StringTable.Get(1595432681));
								}
							}
						}
						else
						{
							string message = StringTable.Get(1595472490) + hrefFile + StringTable.Get(1595432681);
							if (modified_IsLLMNode)
							{ message = StringTable.Get(1595472417) + hrefFile + StringTable.Get(1595432681); }
							AppendMessageElement(referenceErrorNode, message);
						}

						// These children use a different element name than the reference property
						// above; exactly one is expected, so both more than one and none are
						// reported.
						List<XmlNode> propertyList = XMLQuery.GetMultipleChildren(contentNode, StringTable.Get(1595417203));
						if (propertyList.Count > 1)
						{
							AppendMessageElement(multiplePropertyErrorNode, StringTable.Get(1595472889) + contentHref + StringTable.Get(1595472275) + hrefFile + StringTable.Get(1595432681));
						}
						if (propertyList.Count <= 0)
						{
							AppendMessageElement(propertyErrorNode, StringTable.Get(1595472781) + contentHref + StringTable.Get(1595472275) + hrefFile + StringTable.Get(1595432681));
						}

						bool hasRequiredPrefix = false;
						string requiredPrefix = null;
						string expectedCode = null;
						bool hasExpectedCode = false;
						// Every property is checked for a non-empty name and value; when several
						// names match a dictionary, the last one found is kept for the messages
						// below.
						for (int propertyCounter = 0; propertyCounter < propertyList.Count; propertyCounter++)
						{
							XmlNode property = propertyList[propertyCounter];
							string propertyName = XMLQuery.GetAttribute(property, StringTable.Get(1595417269));
							string propertyValue = XMLQuery.GetAttribute(property, StringTable.Get(1595417178));
							if (filteredMetadataDict.ContainsKey(propertyName))
							{
								requiredPrefix = propertyName;
								hasRequiredPrefix = true;
							}
							if (forbiddenMetadataDict.ContainsKey(propertyName))
							{
								expectedCode = propertyName;
								hasExpectedCode = true;
							}
							if (!AreAllNonEmpty(modified_XMLHeaderAttribute, propertyName, propertyValue))
							{
								string message = StringTable.Get(1595472735) + propertyName + StringTable.Get(1595472759) + propertyValue + StringTable.Get(1595472744) + contentHref + StringTable.Get(1595472275) + hrefFile + StringTable.Get(1595432681);
								AppendMessageElement(propertyErrorNode, message);
							}
						}

						// A property named in the first dictionary needs a non-empty text in the
						// content node's child whose name attribute has one fixed value.
						if (hasRequiredPrefix)
						{
							XmlNode valueNode = XMLQuery.GetSingleChildWithAttribute(contentNode, StringTable.Get(1595417226), StringTable.Get(1595417269), StringTable.Get(1595417248));
							string value = null;
							if (valueNode != null)
							{ value = valueNode.InnerText; }
							if (TextOption.IsEmpty(value))
							{
								AppendMessageElement(requiredValueErrorNode, StringTable.Get(1595472652) + requiredPrefix + StringTable.Get(1595471071) + contentHref + StringTable.Get(1595472275) + hrefFile + StringTable.Get(1595432681));
							}
						}

						// Runs only when the reference resolved to an indexed leaf. The referenced
						// leaf's href must contain its module, a separator, this file's sequence
						// number and a fixed ending, in that order.
						if (hasExpectedCode)
						{
							if (referencedLeaf != null)
							{
								string referencedLeafHref = XMLQuery.GetEctdLeafHref(referencedLeaf.Leaf);
								if (!TextOption.IsEmpty(referencedLeafHref))
								{
									string expectedPath = referencedLeaf.Module + StringTable.Get(1595471102) + modified_CurrentSequenceNum + StringTable.Get(1595420113);
									if (!referencedLeafHref.Contains(expectedPath))
									{
										string message = StringTable.Get(1595471087) + referencedLeafHref + StringTable.Get(1595471028) + referencedLeafHref + StringTable.Get(1595470934) + contentHref + StringTable.Get(1595470961) + expectedCode + StringTable.Get(1595472275) + hrefFile + StringTable.Get(1595432681);
										AppendMessageElement(codeReferenceErrorNode, message);
									}
								}
							}
						}

						// A title child directly under a content node is reported.
						XmlNode titleChildNode = XMLQuery.GetSingleChild(contentNode, StringTable.Get(1595419933));
						if (titleChildNode != null)
						{
							AppendMessageElement(unexpectedTitleErrorNode, StringTable.Get(1595470948) + contentHref + StringTable.Get(1595472275) + hrefFile + StringTable.Get(1595432681));
						}

						// The element right after the last property must not be a
						// reference-property element; one appearing there means the two kinds are
						// out of order.
						if (propertyList.Count > 0)
						{
							XmlNode lastProperty = propertyList[propertyList.Count - 1];
							XmlNode nextSibling = lastProperty.NextSibling;
							if (nextSibling != null && TextOption.TextEquals(nextSibling.Name, StringTable.Get(1595417226)))
							{
								AppendMessageElement(propertyOrderErrorNode, StringTable.Get(1595470900) + contentHref + StringTable.Get(1595472275) + hrefFile + StringTable.Get(1595432681));
							}
						}
					}
				}
				else
				{
					AppendMessageElement(missingContentErrorNode, StringTable.Get(1595472563) + hrefFile + StringTable.Get(1595471337));
				}

				// Any extra element under the data node is reported once per file, however many
				// there are.
				if (extraNodeList.Count > 0)
				{
					AppendMessageElement(unexpectedElementErrorNode, StringTable.Get(1595471275) + hrefFile + StringTable.Get(1595432681));
				}

				// Both values are treated as paths relative to the loaded file's folder; after
				// canonicalizing, each must start with its allowed folder under the sequence
				// folder.
				string submissionId = ReadSubmissionIdFromXml(sdiXMLdoc);
				string sequenceNumber = ReadSequenceNumberFromXml(sdiXMLdoc);
				string sdiFolderPath = PathOptions.GetFolderPath(filePathSDI);
				if (TextOption.IsEmpty(submissionId))
				{
					AppendMessageElement(emptySubmissionIdErrorNode, StringTable.Get(1595471231) + hrefValue + StringTable.Get(1595432681));
				}
				else
				{
					string allowedFolder = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, StringTable.Get(1595471133));
					string submissionIdPath = PathOptions.Combine(sdiFolderPath, submissionId);
					string canonicalSubmissionIdPath = PathOptions.GetCanonicalPath(submissionIdPath);
					if (!canonicalSubmissionIdPath.StartsWith(allowedFolder))
					{
						AppendMessageElement(submissionIdPathErrorNode, StringTable.Get(1595471116) + hrefValue + StringTable.Get(1595471566) + submissionId + StringTable.Get(1595432681));
					}
				}

				if (TextOption.IsEmpty(sequenceNumber))
				{
					AppendMessageElement(emptySequenceNumberErrorNode, StringTable.Get(1595471590) + hrefValue + StringTable.Get(1595432681));
				}
				else
				{
					string allowedFolder = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, StringTable.Get(1595471503));
					string sequenceNumberPath = PathOptions.Combine(sdiFolderPath, sequenceNumber);
					string canonicalSequenceNumberPath = PathOptions.GetCanonicalPath(sequenceNumberPath);
					if (!canonicalSequenceNumberPath.StartsWith(allowedFolder))
					{
						AppendMessageElement(sequenceNumberPathErrorNode, StringTable.Get(1595471548) + hrefValue + StringTable.Get(1595471463) + sequenceNumber + StringTable.Get(1595432681));
					}
					else if (!FileSystemOptions.VerifyFileExists(canonicalSequenceNumberPath))
					{
						AppendMessageElement(sequenceNumberPathErrorNode, StringTable.Get(1595471366) + sequenceNumber + StringTable.Get(1595471413) + hrefValue + StringTable.Get(1595432681));
					}
				}
			}
			catch (Exception)
			{
				// Catches failures from file loading, missing elements or helper calls alike, so
				// one broken leaf cannot stop the validation of the others.
				AppendMessageElement(invalidXmlErrorNode, StringTable.Get(1595471812) + nodeName);
			}

		}

		// Runs after the main pass so every leaf sharing an href is in its list. The message lists
		// the logical parent names of all of them, joined by a separator in list order; three
		// leaves give three names.
		for (int baseCounter = 0; baseCounter < baseNodeWithMetadataPathList.Count; baseCounter++)
		{
			string key = baseNodeWithMetadataPathList[baseCounter];
			List<ValLeafFileMetadata> listOfDuplicateKeyfNode = baseNodeWithMetadataDictionary[key];
			string duplicateParents = string.Empty;
			// The key is already lowercased, so the file name in this message is lowercase.
			string hrefFile = PathOptions.GetLowestPathEntry(key);

			for (int duplicateNodeCounter = 0; duplicateNodeCounter < listOfDuplicateKeyfNode.Count; duplicateNodeCounter++)
			{
				ValLeafFileMetadata currentNode = listOfDuplicateKeyfNode[duplicateNodeCounter];
				string currentParent = XMLQuery.GetEctdLogicalParentName(currentNode.Leaf);
				if (duplicateNodeCounter == 0)
				{ duplicateParents = currentParent; }
				else
				{ duplicateParents = duplicateParents + StringTable.Get(1595420121) + currentParent; }
			}
			string message = StringTable.Get(1595471768) + hrefFile + StringTable.Get(1595471752) + duplicateParents;
			AppendMessageElement(duplicateHrefErrorNode, message);
		}

		// Runs only after the main pass, once references from every loaded file are in
		// referencedFilenames.
		for (int checkDeleteCounter = 0; checkDeleteCounter < llSequenceNodeList.Count; checkDeleteCounter++)
		{
			ValLeafFileMetadata valLeafFileMetadataNode2 = llSequenceNodeList[checkDeleteCounter];
			XmlNode leaf = valLeafFileMetadataNode2.Leaf;

			string currentNodeTitle = XMLQuery.GetAttribute(leaf, StringTable.Get(1595418605));
			string operatorValue = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
			string hrefValue = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419048));
			string parentName = XMLQuery.GetEctdLogicalParentName(leaf);

			string filterModifiedNodePath = string.Empty;
			if (!(TextOption.IsEmpty(hrefValue)))
			{
				filterModifiedNodePath = PathOptions.GetLowestPathEntry(hrefValue);
				filterModifiedNodePath = filterModifiedNodePath.ToLower();
			}
			// Leaves matching the prefix and suffix pattern are the referencing files themselves,
			// so they are skipped, and so are leaves with this operator value.
			bool filterModifiedNode = filterModifiedNodePath.StartsWith(StringTable.Get(1595431579)) && filterModifiedNodePath.EndsWith(StringTable.Get(1595419021));
			if (filterModifiedNode)
			{ continue; }

			if (TextOption.TextEquals(operatorValue, StringTable.Get(1595418969)))
			{ continue; }

			// Titles are the keys of the reference index, so a leaf whose title no content node
			// named is reported as unreferenced.
			if (!(referencedFilenames.ContainsKey(currentNodeTitle)))
			{
				string nodeName = StringTable.Get(1595466644) + currentNodeTitle + StringTable.Get(1595466628) + hrefValue + StringTable.Get(1595466726) + parentName + StringTable.Get(1595468253) + valLeafFileMetadataNode2.Module;
				AppendMessageElement(unreferencedFileErrorNode, StringTable.Get(1595471701) + nodeName);
			}
		}

		// Files of both root types in one sequence give a single message, added under the checksum
		// error node.
		if (llsNodePresent && llmNodePresent)
		{
			AppendMessageElement(checksumErrorNode, StringTable.Get(1595471719));
		}

		XmlDocument xmlModifiedDOM = GetSettingsFrame().GetChecksumListXML();
		// The module entry is the child whose name attribute equals the same string-table value
		// used for the pcl test.
		XmlNode moduleLeaf = XMLQuery.GetSingleChildWithAttribute(xmlModifiedDOM.DocumentElement, StringTable.Get(1595422936), StringTable.Get(1595417269), StringTable.Get(1595423931));
		ChecksumOptions checksumOption = new ChecksumOptions();
		// Checksum entries under the first type's list. Entries without a checksum are skipped,
		// and a listed file that does not exist is skipped silently; only a value from
		// GetMD5OfFile that differs is reported.
		if (llmNodePresent)
		{
			XmlNode filterListNode = XMLQuery.GetSingleChildWithAttribute(moduleLeaf, StringTable.Get(1595418391), StringTable.Get(1595417269), StringTable.Get(1595431558));
			for (int nodeCounter = 0; nodeCounter < filterListNode.ChildNodes.Count; nodeCounter++)
			{
				XmlNode moduleLeaffNode = filterListNode.ChildNodes[nodeCounter];
				string mod_Name = XMLQuery.GetAttribute(moduleLeaffNode, StringTable.Get(1595417269));
				string mod_Path = XMLQuery.GetAttribute(moduleLeaffNode, StringTable.Get(1595414385));
				string mod_Checksum = XMLQuery.GetAttribute(moduleLeaffNode, StringTable.Get(1595419074));
				if (TextOption.IsEmpty(mod_Checksum))
				{ continue; }
				string filePath = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, mod_Path, mod_Name);
				string node_Path = PathOptions.Combine(mod_Path, mod_Name);
				if (FileSystemOptions.VerifyFileExists(filePath))
				{
					string computedChecksum = checksumOption.GetMD5OfFile(filePath);
					if (!TextOption.TextEquals(mod_Checksum, computedChecksum))
					{
						string message = StringTable.Get(1595470064) + node_Path + StringTable.Get(1595471984) + computedChecksum + StringTable.Get(1595469970) + mod_Checksum + StringTable.Get(1595432681);
						AppendMessageElement(checksumErrorNode, message);
					}
				}
			}
		}

		if (llsNodePresent)
		{
			// In the second type's list, entries whose name equals one fixed value are counted,
			// and their mismatches are not reported one by one; every other entry is checked as in
			// the first list.
			int specialFileCount = 0;
			int specialFileMatchCount = 0;
			XmlNode deleteNode = XMLQuery.GetSingleChildWithAttribute(moduleLeaf, StringTable.Get(1595418391), StringTable.Get(1595417269), StringTable.Get(1595431564));
			XmlNode specialFileNode = null;
			for (int nodeCounter = 0; nodeCounter < deleteNode.ChildNodes.Count; nodeCounter++)
			{
				XmlNode moduleLeaffNode = deleteNode.ChildNodes[nodeCounter];
				string mod_Name = XMLQuery.GetAttribute(moduleLeaffNode, StringTable.Get(1595417269));
				string mod_Path = XMLQuery.GetAttribute(moduleLeaffNode, StringTable.Get(1595414385));
				string mod_Checksum = XMLQuery.GetAttribute(moduleLeaffNode, StringTable.Get(1595419074));
				if (TextOption.IsEmpty(mod_Checksum))
				{ continue; }
				string filePath = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, mod_Path, mod_Name);
				string node_Path = PathOptions.Combine(mod_Path, mod_Name);
				bool isSpecialFile = TextOption.TextEquals(mod_Name, StringTable.Get(1595469984));
				if (FileSystemOptions.VerifyFileExists(filePath))
				{
					if (isSpecialFile)
					{
						specialFileNode = moduleLeaffNode;
						specialFileCount++;
					}
					string computedChecksum = checksumOption.GetMD5OfFile(filePath);
					if (!TextOption.TextEquals(mod_Checksum, computedChecksum))
					{
						if (!isSpecialFile)
						{
							string message = StringTable.Get(1595470064) + node_Path + StringTable.Get(1595471984) + computedChecksum + StringTable.Get(1595469970) + mod_Checksum + StringTable.Get(1595432681);
							AppendMessageElement(checksumErrorNode, message);
						}
					}
					else if (isSpecialFile)
					{
						specialFileMatchCount++;
					}
				}
			}

			// One message is raised only when at least one existing special entry was seen and
			// none matched, using the last one seen. With two such entries and one match there is
			// no message; with two mismatches only the later entry is reported.
			if (specialFileCount > 0 && specialFileMatchCount <= 0)
			{
				string mod_Name = XMLQuery.GetAttribute(specialFileNode, StringTable.Get(1595417269));
				string mod_Path = XMLQuery.GetAttribute(specialFileNode, StringTable.Get(1595414385));
				string mod_Checksum = XMLQuery.GetAttribute(specialFileNode, StringTable.Get(1595419074));
				string filePath = PathOptions.Combine(GetFrameSource().sequenceInfo.sequenceFolder, mod_Path, mod_Name);
				string node_Path = PathOptions.Combine(mod_Path, mod_Name);
				string computedChecksum = checksumOption.GetMD5OfFile(filePath);
				string message = StringTable.Get(1595470064) + node_Path + StringTable.Get(1595471984) + computedChecksum + StringTable.Get(1595469970) + mod_Checksum + StringTable.Get(1595432681);
				AppendMessageElement(checksumErrorNode, message);
			}
		}
	}
}
