/*
 * Runs the PDF and file-system checks for a submission and records what they find as message nodes
 * in an XML report. ApplyDefaults runs an external PDF check through ConsoleInvoker and reads the
 * XmlDocument it returns. For each document in that result, it appends messages and numbered
 * entries to report nodes looked up from the sequence nodes it receives. The GetErrors_* methods
 * each read lists or documents from the submission frame and append one message element per
 * finding under the parent node they are given. They then return that parent's child count, and
 * GetErrors_Seq_14 returns -100 when its check is switched off. The shared state comes from
 * GetContext, GetSubmissionFrame and GetSettingsFrame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using Prototype.Business.Model.Lib;

using Prototype.Business.Val;

internal sealed partial class SubmissionValidator7 : IXmlNodeHandler {

    /// <summary>
    /// Sorts the external PDF check's findings into the report nodes in seqNodes. Each document's
    /// checks run in a fixed order, and some checks end that document's processing early with
    /// continue. Nothing is returned; all output goes through AppendMessageIfNotNull and
    /// AppendNumberedEntry.
    /// </summary>
    public void ApplyDefaults(List<XmlNode> seqNodes) {

        // BuildNodeIndex keys the sequence nodes so that each report target below can be fetched
        // by a fixed key through FindNodeByKey.
        Dictionary<string, XmlNode> seqBreakDown = BuildNodeIndex(seqNodes);

        // Every node fetched in this block is used only as a target for AppendMessageIfNotNull or
        // AppendNumberedEntry. None of them is read for data.
        XmlNode affectedNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595469915));
        XmlNode parseResultNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595469903));
        XmlNode fileReferenceNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595469923));
        XmlNode annexNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595469835));
        XmlNode pdfVersionNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595469887));
        XmlNode oldPdfVersionNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595482143));
        XmlNode pageMismatchNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470291));
        XmlNode itemNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470279));
        XmlNode unsignedNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470331));
        XmlNode fieldGroupANode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470211));
        XmlNode fieldGroupBNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470263));
        XmlNode fieldGroupCNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470251));
        XmlNode fieldGroupENode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470175));
        XmlNode fieldGroupDNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470195));
        XmlNode sharedGroupGNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595482163));
        XmlNode sharedGroupHNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595486381));
        XmlNode contentGroupANode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470115));
        XmlNode contentGroupBNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470551));
        XmlNode contentGroupCNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470539));
        XmlNode contentGroupENode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470591));
        XmlNode contentGroupDNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595470483));
        XmlNode sharedGroupFNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595482151));
        XmlNode restrictedNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595482575));
        XmlNode filledReformNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595482595));
        XmlNode emptyReformNode = FindNodeByKey(seqBreakDown, StringTable.zd(1595486273));
        XmlNode numberedNode0 = FindNodeByKey(seqBreakDown, StringTable.zd(1595470319));
        XmlNode numberedNode1 = FindNodeByKey(seqBreakDown, StringTable.zd(1595482519));
        XmlNode numberedNode2 = FindNodeByKey(seqBreakDown, StringTable.zd(1595482507));

        // The three numbered nodes go into the list in this order so that an integer index parsed
        // from a field or md node picks its target: 0 for numberedNode0, 1 for numberedNode1, 2
        // for numberedNode2. err1 below has the same three slots.
        List<XmlNode> numberedNodes = new List<XmlNode>();
        numberedNodes.Add(numberedNode0);
        numberedNodes.Add(numberedNode1);
        numberedNodes.Add(numberedNode2);

        // The PDF check runs over the submission frame's leaves and PDF list and returns its
        // findings as an XmlDocument. All later steps in this method read only that document and
        // the report nodes.
        ConsoleInvoker validator = new ConsoleInvoker(this.GetContext());
        XmlDocument validationFeedback = validator.ValidatePDFsAsConsole(this.GetSubmissionFrame().Leaves, this.GetSubmissionFrame().pdfList);

        // originalRootName is the root element's value for the same attribute that each document
        // node carries. Only its length is used later, to strip the root prefix from each
        // document's path when building the title.
        string originalRootName = XMLQuery.GetOriginalAttribute(validationFeedback.DocumentElement, StringTable.zd(1595409939));
        // The nodes returned here are the per-document entries that the loop below walks, one pass
        // each.
        List<XmlNode> docNodes = GroupChildrenByAttribute(validationFeedback.DocumentElement, StringTable.zd(1595409939));

        // Each pass reports on one document. A continue ends that document early, so later checks
        // add nothing for it.
        for (int i = 0; i < docNodes.Count; i++)
        {
            XmlNode docNode = docNodes[i];
            // Parse results are children with a given name, nested inside a single child that has
            // the same name.
            XmlNode parentNode = XMLQuery.GetSingleChild(docNode, StringTable.zd(1595453704));
            List<XmlNode> parseResults = XMLQuery.GetMultipleChildren(parentNode, StringTable.zd(1595453704));

            // formType comes from the form child's attribute, and isFormAnnexIII is true only when
            // it matches one fixed value.
            XmlNode formNode = XMLQuery.GetSingleChild(docNode, StringTable.zd(1595457402));
            string formType = XMLQuery.GetOriginalAttribute(formNode, StringTable.zd(1595419618));
            bool isFormAnnexIII = TextOption.TextEquals(formType, StringTable.zd(1595411784));
            string pdfVersion = XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595457389));
            string reformPage = XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595457380));
            string sigPage = XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595457306));
            string pageCount = XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595457283));
            // isFormFilledUp and isFormSigned both compare their attribute with the same fixed
            // string.
            bool isFormFilledUp = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595456354)), StringTable.zd(1595420327));
            bool isFormSigned = TextOption.TextEquals(XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595455366)), StringTable.zd(1595420327));

            // The content child holds two kinds of children, items and mds. Each kind gets its own
            // reporting block further down.
            XmlNode contentParent = XMLQuery.GetSingleChild(docNode, StringTable.zd(1595453588));
            List<XmlNode> items = XMLQuery.GetMultipleChildren(contentParent, StringTable.zd(1595453724));
            List<XmlNode> mds = XMLQuery.GetMultipleChildren(contentParent, StringTable.zd(1595453673));

            // fields are the children of the fields node. They are routed by type just like mds,
            // but mostly to different report nodes.
            XmlNode fieldsNode = XMLQuery.GetSingleChild(docNode, StringTable.zd(1595456370));
            List<XmlNode> fields = XMLQuery.GetMultipleChildren(fieldsNode, StringTable.zd(1595456354));

            string formNodePath = XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595409939));
            // The title is the document path with the root path and one separator removed. For
            // example, if the root is "C:\seq" (6 characters) and the path is "C:\seq\a.pdf",
            // Substring(7) gives "a.pdf". Each document path must start with the root and be
            // longer than it by at least one character.
            string title = formNodePath.Substring(originalRootName.Length + 1);

            string DocLang = XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595422738));

            // DocLang is lowercased and then tested for five fixed substrings. A null attribute
            // makes all five flags false. Several flags can be true at once, and the order of the
            // checks below decides which one takes effect.
            bool isErrorOmitted = DocLang != null && DocLang.ToLower().Contains(StringTable.zd(1595435639));
            bool isFileReferenceError = DocLang != null && DocLang.ToLower().Contains(StringTable.zd(1595461953));
            bool isLogoError = DocLang != null && DocLang.ToLower().Contains(StringTable.zd(1595462004));
            bool isUnsupportedXFA = DocLang != null && DocLang.ToLower().Contains(StringTable.zd(1595486308));
            bool isEncryptedError = DocLang != null && DocLang.ToLower().Contains(StringTable.zd(1595461969));

            // err1 records whether the header message for each numbered node has been written for
            // this document. It is rebuilt for every document and shared by the fields and mds
            // loops, so each numbered node gets at most one header per document.
            List<bool> err1 = new List<bool>();
            err1.Add(false);
            err1.Add(false);
            err1.Add(false);

            string hasAffectedBlockContent = XMLQuery.GetOriginalAttribute(docNode, StringTable.zd(1595429218));
            // The ternary gives true when the attribute is present and isErrorOmitted is false; in
            // every other case it takes the value of isEncryptedError. For example, an attribute
            // that is present with isErrorOmitted true and no encryption flag gives false.
            bool isAllAffectedBlockContNotPresent_15_1 = hasAffectedBlockContent != null && !isErrorOmitted ? true : isEncryptedError;

            // This is the first check. When it applies, the document gets only the affectedNode
            // message and nothing else.
            if (isAllAffectedBlockContNotPresent_15_1)
            {
                string feedback = StringTable.zd(1595470375) + title + StringTable.zd(1595432681);
                AppendMessageIfNotNull(affectedNode, feedback, MessageSeverity.Shown, title);
                continue;
            }

            // This message starts with the raw DocLang value itself, then the document's checks
            // stop.
            if (isFileReferenceError)
            {
                string feedback = DocLang + StringTable.zd(1595470826) + title + StringTable.zd(1595432681);
                AppendMessageIfNotNull(fileReferenceNode, feedback, MessageSeverity.Shown, title);
                continue;
            }

            // Unlike the checks before it, this one does not end the document, so the checks that
            // follow still run.
            if (isFormAnnexIII)
            {
                string feedback = StringTable.zd(1595486229) + title + StringTable.zd(1595432681);
                AppendMessageIfNotNull(annexNode, feedback, MessageSeverity.Shown, title);
            }

            // A logo error always ends the document's checks. The restrictedNode message is
            // written only when the title contains one of two fixed substrings and the
            // unsupported-XFA flag is also set; string.Contains here is an ordinal, case-sensitive
            // match.
            if (isLogoError)
            {
                bool isRestrictedPath = title.Contains(StringTable.zd(1595486263)) || title.Contains(StringTable.zd(1595486254));
                if (isRestrictedPath && isUnsupportedXFA)
                {
                    string feedback = StringTable.zd(1595486656) + title + StringTable.zd(1595432681);
                    AppendMessageIfNotNull(restrictedNode, feedback, MessageSeverity.Shown, title);
                }
                continue;
            }

            // The two version tests are independent. One version can trigger both, and each adds
            // the same text to a different node.
            if (pdfVersion != null)
            {
                if (!this.GetSettingsFrame().IsAllowedPDFVersion(pdfVersion))
                {
                    string feedback = StringTable.zd(1595470746) + pdfVersion + StringTable.zd(1595470734) + title + StringTable.zd(1595432681);
                    AppendMessageIfNotNull(pdfVersionNode, feedback, MessageSeverity.Shown, title);
                }

                // Parsing with the invariant culture makes "1.3" read as 1.3 under any locale, and
                // 1.3 < 1.4 is reported while "1.7" is not. pdfVersion must be a dot-decimal
                // number for the parse to succeed.
                if (double.Parse(pdfVersion, CultureInfo.InvariantCulture) < 1.4)
                {
                    string feedback = StringTable.zd(1595470746) + pdfVersion + StringTable.zd(1595470734) + title + StringTable.zd(1595432681);
                    AppendMessageIfNotNull(oldPdfVersionNode, feedback, MessageSeverity.Shown, title);
                }
            }

            // Every document that reaches this point is tested for a signature.
            if (!isFormSigned)
            {
                string feedback = StringTable.zd(1595470783) + title + StringTable.zd(1595432681);
                AppendMessageIfNotNull(unsignedNode, feedback, MessageSeverity.Shown, title);
            }

            // The page checks run only when the reform page attribute is present. The expected
            // page and the target node both depend on whether the form is filled up.
            if (reformPage != null)
            {
                string feedback = string.Empty;
                bool hasPageMismatch = false;
                string expectedPage = string.Empty;

                if (isFormFilledUp)
                {
                    expectedPage = StringTable.zd(1595455681);
                    if (!TextOption.TextEquals(reformPage, expectedPage))
                    {
                        feedback = StringTable.zd(1595470783) + title + StringTable.zd(1595432681);
                        // The message is the base text followed by the page that was found and the
                        // page that was expected.
                        feedback = feedback + StringTable.zd(1595486553) + reformPage + StringTable.zd(1595486578) + expectedPage + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(filledReformNode, feedback, MessageSeverity.Shown, title);
                    }
                }
                else
                {
                    expectedPage = StringTable.zd(1595455697);
                    if (!TextOption.TextEquals(reformPage, expectedPage))
                    {
                        feedback = StringTable.zd(1595470783) + title + StringTable.zd(1595432681);
                        feedback = feedback + StringTable.zd(1595486553) + reformPage + StringTable.zd(1595486578) + expectedPage + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(emptyReformNode, feedback, MessageSeverity.Shown, title);
                    }
                }

                // The signature-page check and the page-count check each restart feedback from the
                // base text, so the message keeps the detail of the last mismatch found.
                // hasPageMismatch records that at least one happened. Both values are compared
                // with the same fixed string.
                if (!TextOption.TextEquals(sigPage, StringTable.zd(1595470632)))
                {
                    feedback = StringTable.zd(1595470783) + title + StringTable.zd(1595432681);
                    hasPageMismatch = true;
                    feedback = feedback + StringTable.zd(1595460826) + sigPage + StringTable.zd(1595460855);
                }

                if (!TextOption.TextEquals(pageCount, StringTable.zd(1595470632)))
                {
                    feedback = StringTable.zd(1595470783) + title + StringTable.zd(1595432681);
                    hasPageMismatch = true;
                    feedback = feedback + StringTable.zd(1595460743) + pageCount + StringTable.zd(1595460793);
                }

                // One pageMismatchNode message is written per document at most, whether one or
                // both checks differ.
                if (hasPageMismatch)
                {
                    // Leading commas are removed first, then the whitespace around the text, and
                    // after that the title suffix is appended.
                    feedback = feedback.TrimStart(',').Trim();
                    feedback = feedback + StringTable.zd(1595460678) + title + StringTable.zd(1595432681);
                    AppendMessageIfNotNull(pageMismatchNode, feedback, MessageSeverity.Shown, title);
                }
            }

            // For parse results, a header message is written once per document, followed by one
            // numbered entry per result. Each entry takes the result's attribute value, which has
            // the same name as the result element.
            if (parseResults.Count > 0)
            {
                string feedback = StringTable.zd(1595470783) + title + StringTable.zd(1595432681);
                AppendMessageIfNotNull(parseResultNode, feedback, MessageSeverity.Shown, title);

                for (int x = 0; x < parseResults.Count; x++)
                {
                    feedback = XMLQuery.GetOriginalAttribute(parseResults[x], StringTable.zd(1595453704));
                    AppendNumberedEntry(parseResultNode, feedback);
                }
            }

            // Items follow the same pattern as parse results, with a header and then one numbered
            // entry per item, read from a different attribute.
            if (items.Count > 0)
            {
                string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                AppendMessageIfNotNull(itemNode, feedback, MessageSeverity.Shown, title);

                for (int x = 0; x < items.Count; x++)
                {
                    feedback = XMLQuery.GetOriginalAttribute(items[x], StringTable.zd(1595446822));
                    AppendNumberedEntry(itemNode, feedback);
                }
            }

            // Each field is routed by its type attribute to one report node. The per-group flags
            // let a header be written only before a group's first entry for this document. The
            // last branch has no flag, so it writes a header for every matching field.
            if (fields.Count > 0)
            {
                bool groupAReported = false;
                bool groupCReported = false;
                bool groupBReported = false;
                bool groupDReported = false;
                bool groupEReported = false;
                bool groupFReported = false;
                bool groupGReported = false;

                for (int x = 0; x < fields.Count; x++)
                {
                    XmlNode field = fields[x];
                    // Type, value and index are read with GetAttribute, while the document-level
                    // reads above use GetOriginalAttribute.
                    string fieldType = XMLQuery.GetAttribute(field, StringTable.zd(1595455385));
                    string fieldValue = XMLQuery.GetAttribute(field, StringTable.zd(1595455366));
                    string fieldIndex = XMLQuery.GetAttribute(field, StringTable.zd(1595455372));

                    if (TextOption.TextEquals(fieldType, StringTable.zd(1595455418)))
                    {
                        // An empty index is replaced by a fixed default before parsing. The parsed
                        // value must be 0, 1 or 2, because it indexes both err1 and numberedNodes;
                        // for example, "2" selects err1[2] and numberedNode2.
                        if (TextOption.IsEmpty(fieldIndex))
                        {
                            fieldIndex = StringTable.zd(1595419227);
                        }
                        int index = int.Parse(fieldIndex);
                        if (!err1[index])
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(numberedNodes[index], feedback, MessageSeverity.Shown, title);
                            err1[index] = true;
                        }
                        AppendNumberedEntry(numberedNodes[index], fieldValue);
                    }
                    else if (TextOption.TextEquals(fieldType, StringTable.zd(1595455313)))
                    {
                        if (!groupBReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(fieldGroupBNode, feedback, MessageSeverity.Shown, title);
                            groupBReported = true;
                        }
                        AppendNumberedEntry(fieldGroupBNode, fieldValue);
                    }
                    else if (TextOption.TextEquals(fieldType, StringTable.zd(1595455399)))
                    {
                        if (!groupAReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(fieldGroupANode, feedback, MessageSeverity.Shown, title);
                            groupAReported = true;
                        }
                        AppendNumberedEntry(fieldGroupANode, fieldValue);
                    }
                    else if (TextOption.TextEquals(fieldType, StringTable.zd(1595455345)))
                    {
                        if (!groupCReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(fieldGroupCNode, feedback, MessageSeverity.Shown, title);
                            groupCReported = true;
                        }
                        AppendNumberedEntry(fieldGroupCNode, fieldValue);
                    }
                    else if (TextOption.TextEquals(fieldType, StringTable.zd(1595455262)))
                    {
                        if (!groupDReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(fieldGroupDNode, feedback, MessageSeverity.Shown, title);
                            groupDReported = true;
                        }
                        AppendNumberedEntry(fieldGroupDNode, fieldValue);
                    }
                    else if (TextOption.TextEquals(fieldType, StringTable.zd(1595460704)))
                    {
                        if (!groupEReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(fieldGroupENode, feedback, MessageSeverity.Shown, title);
                            groupEReported = true;
                        }
                        AppendNumberedEntry(fieldGroupENode, fieldValue);
                    }
                    else if (TextOption.TextEquals(fieldType, StringTable.zd(1595455241)))
                    {
                        if (!groupFReported)
                        {
                            // Groups F, G and H here use a different header text from groups A to
                            // E. In the mds loop, F and G share the A to E header and only H uses
                            // this one.
                            string feedback = StringTable.zd(1595464009) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(sharedGroupFNode, feedback, MessageSeverity.Shown, title);
                            groupFReported = true;
                        }
                        AppendNumberedEntry(sharedGroupFNode, fieldValue);
                    }
                    else if (TextOption.TextEquals(fieldType, StringTable.zd(1595455269)))
                    {
                        if (!groupGReported)
                        {
                            string feedback = StringTable.zd(1595464009) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(sharedGroupGNode, feedback, MessageSeverity.Shown, title);
                            groupGReported = true;
                        }
                        AppendNumberedEntry(sharedGroupGNode, fieldValue);
                    }
                    else if (TextOption.TextEquals(fieldType, StringTable.zd(1595453681)))
                    {
                        string feedback = StringTable.zd(1595464009) + title + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(sharedGroupHNode, feedback, MessageSeverity.Shown, title);
                        AppendNumberedEntry(sharedGroupHNode, fieldValue);
                    }
                }
            }

            // This loop mirrors the fields loop but sends groups A to E to the content group
            // nodes. The numbered nodes and the F, G and H nodes are shared with the fields loop.
            // The group flags are new, so a document with fields and mds of the same shared type
            // gets a second header on that node.
            if (mds.Count > 0)
            {
                bool groupAReported = false;
                bool groupCReported = false;
                bool groupBReported = false;
                bool groupDReported = false;
                bool groupEReported = false;
                bool groupFReported = false;
                bool groupGReported = false;

                for (int x = 0; x < mds.Count; x++)
                {
                    XmlNode md = mds[x];
                    string mdValue = XMLQuery.GetAttribute(md, StringTable.zd(1595455366));
                    string mdType = XMLQuery.GetAttribute(md, StringTable.zd(1595455385));
                    string mdIndex = XMLQuery.GetAttribute(md, StringTable.zd(1595455372));

                    // This branch uses the err1 array already filled by the fields loop, so a
                    // numbered node that got a header from fields gets no second one here.
                    if (TextOption.TextEquals(mdType, StringTable.zd(1595455418)))
                    {
                        if (TextOption.IsEmpty(mdIndex))
                        {
                            mdIndex = StringTable.zd(1595419227);
                        }
                        int index = int.Parse(mdIndex);
                        if (!err1[index])
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(numberedNodes[index], feedback, MessageSeverity.Shown, title);
                            err1[index] = true;
                        }
                        AppendNumberedEntry(numberedNodes[index], mdValue);
                    }
                    else if (TextOption.TextEquals(mdType, StringTable.zd(1595455313)))
                    {
                        if (!groupBReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(contentGroupBNode, feedback, MessageSeverity.Shown, title);
                            groupBReported = true;
                        }
                        AppendNumberedEntry(contentGroupBNode, mdValue);
                    }
                    else if (TextOption.TextEquals(mdType, StringTable.zd(1595455399)))
                    {
                        if (!groupAReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(contentGroupANode, feedback, MessageSeverity.Shown, title);
                            groupAReported = true;
                        }
                        AppendNumberedEntry(contentGroupANode, mdValue);
                    }
                    else if (TextOption.TextEquals(mdType, StringTable.zd(1595455345)))
                    {
                        if (!groupCReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(contentGroupCNode, feedback, MessageSeverity.Shown, title);
                            groupCReported = true;
                        }
                        AppendNumberedEntry(contentGroupCNode, mdValue);
                    }
                    else if (TextOption.TextEquals(mdType, StringTable.zd(1595455262)))
                    {
                        if (!groupDReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(contentGroupDNode, feedback, MessageSeverity.Shown, title);
                            groupDReported = true;
                        }
                        AppendNumberedEntry(contentGroupDNode, mdValue);
                    }
                    else if (TextOption.TextEquals(mdType, StringTable.zd(1595455339)))
                    {
                        if (!groupEReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(contentGroupENode, feedback, MessageSeverity.Shown, title);
                            groupEReported = true;
                        }
                        AppendNumberedEntry(contentGroupENode, mdValue);
                    }
                    else if (TextOption.TextEquals(mdType, StringTable.zd(1595455241)))
                    {
                        if (!groupFReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(sharedGroupFNode, feedback, MessageSeverity.Shown, title);
                            groupFReported = true;
                        }
                        AppendNumberedEntry(sharedGroupFNode, mdValue);
                    }
                    else if (TextOption.TextEquals(mdType, StringTable.zd(1595455269)))
                    {
                        if (!groupGReported)
                        {
                            string feedback = StringTable.zd(1595460727) + title + StringTable.zd(1595432681);
                            AppendMessageIfNotNull(sharedGroupGNode, feedback, MessageSeverity.Shown, title);
                            groupGReported = true;
                        }
                        AppendNumberedEntry(sharedGroupGNode, mdValue);
                    }
                    else if (TextOption.TextEquals(mdType, StringTable.zd(1595453681)))
                    {
                        string feedback = StringTable.zd(1595464009) + title + StringTable.zd(1595432681);
                        AppendMessageIfNotNull(sharedGroupHNode, feedback, MessageSeverity.Shown, title);
                        AppendNumberedEntry(sharedGroupHNode, mdValue);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks the sequence checksum and per-leaf checksums and reports mismatches under parent. A
    /// skip flag on the owner document's root makes the method return -100, a value that no child
    /// count can take. Otherwise it returns parent's total child count, including any children it
    /// held before the call.
    /// </summary>
    private int GetErrors_Seq_14(XmlNode parent)
    {
        string skipValue = XMLQuery.GetAttribute(parent.OwnerDocument.DocumentElement, StringTable.zd(1595460632));
        bool isSkipped = TextOption.GetBoolFromString(skipValue);
        int feedbackErr;

        if (isSkipped)
        {
            feedbackErr = -100;
        }
        else
        {
            ((XmlElement)parent).SetAttribute(StringTable.zd(1595419618), StringTable.zd(1595460622));
            this.GetContext().SaveDocument();

            ConsoleInvoker validator = new ConsoleInvoker(this.GetContext());
            validator.ValidateMD5AsConsole(this.GetSubmissionFrame().Leaves, this.GetSubmissionFrame().fileList);

            // The checksum file is expected in the sequence folder. If it is missing, one error is
            // appended and the checksum comparison is skipped, but the leaf checks still run.
            string checksumPath = PathOptions.Combine(this.GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595418686));

            if (!FileSystemOptions.VerifyFileExists(checksumPath))
            {
                string feedback = StringTable.zd(1595460668);
                AppendMessageElement(parent, feedback, MessageSeverity.Error, null);
            }
            else
            {
                // md2 holds the checksum file's whole contents. It is compared with the MD5 that
                // ChecksumOptions computes for a second file in the same folder.
                string md2 = FileSystemOptions.GetFileContents(checksumPath);
                string pathMgrFile = PathOptions.Combine(this.GetSubmissionFrame().sequenceFolderPath, StringTable.zd(1595419090));

                ChecksumOptions md5Checksum = new ChecksumOptions();
                string mgrMd5Checksum = md5Checksum.GetMD5OfFile(pathMgrFile);

                // The ignoreCase argument is true, so "ABC1" and "abc1" count as equal and only
                // differing characters raise an error.
                if (string.Compare(md2, mgrMd5Checksum, true) != 0)
                {
                    string feedback = StringTable.zd(1595461060) + md2 + StringTable.zd(1595461016) + mgrMd5Checksum + StringTable.zd(1595443591);
                    AppendMessageElement(parent, feedback, MessageSeverity.Error, null);
                }
            }

            // Only leaves whose Doc.exists is true are checked. For each one, the checksum
            // recorded on the leaf node is compared case-insensitively with the one held in its
            // metadata, and a mismatch is reported through AppendLeafMetadataElement.
            for (int j = 0; j < this.GetSubmissionFrame().Leaves.Count; j++)
            {
                ValLeafFileMetadata leafMetadata = this.GetSubmissionFrame().Leaves[j];

                if (leafMetadata.Doc.exists)
                {
                    XmlNode leaf = leafMetadata.Leaf;
                    string leafChecksum = XMLQuery.GetOriginalAttribute(leaf, StringTable.zd(1595419074));

                    if (string.Compare(leafChecksum, leafMetadata.Checksum, true) != 0)
                    {
                        string feedback = StringTable.zd(1595461047) + leafChecksum + StringTable.zd(1595461016) + leafMetadata.Checksum + StringTable.zd(1595443591);
                        AppendLeafMetadataElement(parent, leafMetadata, feedback);
                    }
                }
            }

            feedbackErr = parent.ChildNodes.Count;
        }

        return feedbackErr;
    }

    /// <summary>
    /// Reports hidden files first and then hidden folders, one message each, using the path
    /// relative to the submission. Each message carries the item's containing folder. Hidden files
    /// share their message prefix with the no-extension and password checks, and hidden folders
    /// share theirs with the empty-folder check.
    /// </summary>
    private int GetErrors_Seq_1(XmlNode parent)
    {
        for (int i = 0; i < this.GetSubmissionFrame().lstFSFilesHidden.Count; i++)
        {
            string fp = this.GetSubmissionFrame().lstFSFilesHidden[i];
            string rp = this.GetSubmissionFrame().GetRelativePath(fp);

            string feed = StringTable.zd(1595460946) + rp + StringTable.zd(1595443591);

            AppendMessageElement(parent, feed, MessageSeverity.None, PathOptions.GetFolderPath(fp));
        }

        for (int i = 0; i < this.GetSubmissionFrame().lstFSFoldersHidden.Count; i++)
        {
            string fp = this.GetSubmissionFrame().lstFSFoldersHidden[i];
            string rp = this.GetSubmissionFrame().GetRelativePath(fp);

            string feed = StringTable.zd(1595460959) + rp + StringTable.zd(1595443591);

            AppendMessageElement(parent, feed, MessageSeverity.None, PathOptions.GetFolderPath(fp));
        }

        int feedbackErr = parent.ChildNodes.Count;
        return feedbackErr;
    }

    /// <summary>
    /// Reports each empty folder. Unlike the hidden-folder messages, each message carries the
    /// folder path itself rather than the folder that contains it.
    /// </summary>
    private int GetErrors_Seq_3(XmlNode parent)
    {
        for (int i = 0; i < this.GetSubmissionFrame().lstFSEmptyFolder.Count; i++)
        {
            string fp = this.GetSubmissionFrame().lstFSEmptyFolder[i];
            string rp = this.GetSubmissionFrame().GetRelativePath(fp);

            string feed = StringTable.zd(1595460959) + rp + StringTable.zd(1595443591);

            AppendMessageElement(parent, feed, MessageSeverity.None, fp);
        }

        int feedbackErr = parent.ChildNodes.Count;
        return feedbackErr;
    }

    /// <summary>
    /// Reports each file without an extension, attaching the file's containing folder and the same
    /// prefix used for hidden files.
    /// </summary>
    private int GetErrors_FileNoExtension(XmlNode parent)
    {
        for (int i = 0; i < this.GetSubmissionFrame().lstFSFileNoExtension.Count; i++)
        {
            string fp = this.GetSubmissionFrame().lstFSFileNoExtension[i];
            string rp = this.GetSubmissionFrame().GetRelativePath(fp);

            string feed = StringTable.zd(1595460946) + rp + StringTable.zd(1595443591);

            AppendMessageElement(parent, feed, MessageSeverity.None, PathOptions.GetFolderPath(fp));
        }

        int feedbackErr = parent.ChildNodes.Count;
        return feedbackErr;
    }

    /// <summary>
    /// Reports each folder whose name is too long, passing the folder path itself. The list comes
    /// ready-made from the submission frame; no length is measured here.
    /// </summary>
    private int GetErrors_FolderNameLength(XmlNode parent)
    {
        for (int i = 0; i < this.GetSubmissionFrame().lstFSFolderNameLengthExceeds.Count; i++)
        {
            string fp = this.GetSubmissionFrame().lstFSFolderNameLengthExceeds[i];
            string rp = this.GetSubmissionFrame().GetRelativePath(fp);

            string feed = StringTable.zd(1595460883) + rp + StringTable.zd(1595443591);

            AppendMessageElement(parent, feed, MessageSeverity.None, fp);
        }

        int feedbackErr = parent.ChildNodes.Count;
        return feedbackErr;
    }

    /// <summary>
    /// Compares each file's size in MB with the integer limit that the settings frame gives for its
    /// extension. The comparison is strict, so a file exactly at the limit passes. For example,
    /// with a limit of 100, a file of 100.04 MB is reported and shown as "100" after Math.Round to
    /// one decimal.
    /// </summary>
    private int GetErrors_FileSize(XmlNode parent)
    {
        for (int i = 0; i < this.GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string fp = this.GetSubmissionFrame().lstFSFiles[i];
            double fileSize = FileSystemOptions.GetFileSizeInMB(fp);
            string fileExtension = PathOptions.GetExtension(fp);
            int ext = this.GetSettingsFrame().GetMaxFileSizeLimit(fileExtension);

            if (fileSize > ext)
            {
                string rp = this.GetSubmissionFrame().GetRelativePath(fp);

                string feed = StringTable.zd(1595486573) + Math.Round(fileSize, 1).ToString() + StringTable.zd(1595486467) + rp + StringTable.zd(1595443591);

                AppendMessageElement(parent, feed, MessageSeverity.None, PathOptions.GetFolderPath(fp));
            }
        }

        int feedbackErr = parent.ChildNodes.Count;
        return feedbackErr;
    }

    /// <summary>
    /// Checks each file whose extension matches one of five fixed values, creating a new
    /// MsOfficeHelper for each one. Only files it finds password protected are reported, using the
    /// hidden-file message prefix and the containing folder.
    /// </summary>
    private int GetErrors_Seq_5(XmlNode parent)
    {
        for (int i = 0; i < this.GetSubmissionFrame().lstFSFiles.Count; i++)
        {
            string fp = this.GetSubmissionFrame().lstFSFiles[i];
            string fileExtension = PathOptions.GetExtension(fp);
            bool officeExtensions =
                TextOption.TextEquals(fileExtension, StringTable.zd(1595461335)) ||
                TextOption.TextEquals(fileExtension, StringTable.zd(1595461314)) ||
                TextOption.TextEquals(fileExtension, StringTable.zd(1595461320)) ||
                TextOption.TextEquals(fileExtension, StringTable.zd(1595461366)) ||
                TextOption.TextEquals(fileExtension, StringTable.zd(1595461373));

            if (officeExtensions)
            {
                MsOfficeHelper validate = new MsOfficeHelper();

                bool isPasswordProtected = validate.IsPasswordProtected(fp);
                if (isPasswordProtected)
                {
                    string rp = this.GetSubmissionFrame().GetRelativePath(fp);

                    string feed = StringTable.zd(1595460946) + rp + StringTable.zd(1595443591);

                    AppendMessageElement(parent, feed, MessageSeverity.None, PathOptions.GetFolderPath(fp));
                }
            }
        }

        int feedbackErr = parent.ChildNodes.Count;
        return feedbackErr;
    }

    /// <summary>
    /// Runs an XPath selection on the submission's region document. A null or empty result appends
    /// one error message; otherwise nothing is added.
    /// </summary>
    private int GetErrors_Seq_19(XmlNode parent)
    {
        XmlDocument docRegion = this.GetSubmissionFrame().Submission.docRegion;

        XmlNodeList licNames = XMLQuery.XSelectNodes(docRegion, StringTable.zd(1595482559));
        if (licNames == null || licNames.Count <= 0)
        {
            string feedback = StringTable.zd(1595458337);
            AppendMessageElement(parent, feedback, MessageSeverity.Error, null);
        }

        // As in the other GetErrors_* methods, the count includes every child of parent, not only
        // the ones added here.
        int feedbackErr = parent.ChildNodes.Count;
        return feedbackErr;
    }
}
