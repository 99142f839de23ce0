/*
 * Turns one application folder's backbone XML, and the registration XML it points to, into
 * annotated trees for a shared DatastoreManager. The constructor runs everything. It hangs three
 * containers tagged with the sequence name under the datastore's header, items and summary nodes,
 * loads and validates both files, and adds ids, types and labels to their nodes. Registration
 * content is copied into the backbone's module node, and backbone leaves that point at linked
 * documents are replaced by sections that gather the leaves those documents reference. Most
 * failures end as a last-error value rather than an exception, so callers check HasError before
 * using CloneBackboneDocument or GetBackboneXml.
 */
using System;
using System.Xml;
using Prototype.Business;
using Prototype.Business.CV;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Lib;

/// <summary>
/// Holds all state for one sequence. Dispose only drops references by setting fields to null; it
/// does not detach the nodes already appended to the datastore documents.
/// </summary>
sealed class BackboneProcessor: IDisposable
{
    #region class properties

    /// <summary>
    /// Created in the constructor and written to only by the catch-all handler in ProcessBackbone,
    /// together with the user name and request id taken from prepVal.
    /// </summary>
    private AuditLogger log = null;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string backbonePath;               // The absolute file path to the consumer's backbone file.

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string registrationBackbonePath;   // The absolute file path to the submitted registration backbone file. 

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string backboneFolderPath;         // The absolute folder path to the registration backbone file.

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string absoluteBackboneFolderPath; // The absolute folder path to the application files in the application.

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string applicationFolder;          // The folder name of the application.

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string operationType;
        
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private XmlDocument xmlDocument;
        
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private XmlDocument xmlRegistrationDocument;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private eCTDBasicErrors eCTDErrorStatus;

    /// <summary>
    /// Clone of the container template, appended under the datastore header node and passed to
    /// XmlTransformer.Transform as the target for the registration document.
    /// </summary>
    private XmlNode Module1Container;
    /// <summary>
    /// Clone appended under the datastore items node; AddIndexEntry appends one entry per imported
    /// linked document here.
    /// </summary>
    private XmlNode ModuleContainer;
    /// <summary>
    /// Clone appended under the datastore summary node.
    /// </summary>
    private XmlNode SDTMContainer;

    /// <summary>
    /// Supplies leaf titles and the sequence-format test used by BelongsToCurrentSequence.
    /// </summary>
    private eCTDQuery ectdQuery = null;

    /// <summary>
    /// Backbone leaves whose href names a linked document inside one of two module codes.
    /// ProcessNode fills it, and ProcessLinkedDocuments consumes it after everything else in
    /// PrepareThisLeaf has run.
    /// </summary>
    private System.Collections.Generic.List<XmlNode> operationCandidates = null;
    /// <summary>
    /// Maps the lowercased, trimmed leaf id attribute to the backbone leaf, filled only by the
    /// backbone pass of ProcessNode. Dictionary.Add throws on a repeated id, and the catch-all in
    /// ProcessBackbone turns that into RUNTIME_ERROR_PROCESS_BACKBONE.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, XmlNode> operationMap = null;
    /// <summary>
    /// Root of the section tree that BuildSection builds from the registration document; it stays
    /// detached until PrepareThisLeaf appends it to the module node.
    /// </summary>
    private XmlNode operationContainer = null;

    /// <summary>
    /// Shared datastore. It supplies the index document, the header, items and summary nodes and
    /// the lookup tables, and it receives entries in PathIndex, which later leaves and later
    /// sequences using the same instance read back.
    /// </summary>
    private DatastoreManager prepVal = null;

    /// <summary>
    /// Registration leaves that are moved into a common container.
    /// </summary>
    private System.Collections.Generic.List<XmlNode> errorUndefinedCandidates = null;

    /// <summary>
    /// Backbone leaves that are grouped by their alias.
    /// </summary>
    private System.Collections.Generic.List<XmlNode> errorNameCaseCandidates = null;

    #endregion

    #region constructor

    /// <summary>
    /// The steps run in a fixed order: the source folder and sequence name must be set before
    /// CreateOperationContainer tags the containers, and the collections must exist before
    /// ProcessBackbone fills them. CreateOperationContainer dereferences preparationValidation
    /// outside any try block, so a null value fails construction with an exception instead of
    /// setting an error status.
    /// </summary>
    public BackboneProcessor(string absoluteApplicationFolderPath, DatastoreManager preparationValidation)
    {
        this.log = new AuditLogger(StringTable.Get(1595432011));

        // Resets the status so that HasError reports false unless a later step records a failure.
        SetLastError(eCTDBasicErrors.NO_ERRORS);

        SetSourceFolder(absoluteApplicationFolderPath);

        this.prepVal = preparationValidation;

        // The backbone must sit directly in the application folder under a fixed file name.
        SetBackbonePath(PathOptions.Combine(absoluteApplicationFolderPath, StringTable.Get(1595419090)));
        // The sequence name is the last entry of the application folder path.
        SetSequenceName(PathOptions.GetLowestPathEntry(absoluteApplicationFolderPath));
        this.ectdQuery = new eCTDQuery();

        this.operationCandidates = new System.Collections.Generic.List<XmlNode>();
        this.operationMap = new System.Collections.Generic.Dictionary<string, XmlNode>();

        // Must run before ProcessBackbone, because the transformer receives Module1Container and
        // AddIndexEntry appends to ModuleContainer during processing.
        CreateOperationContainer();

        // All loading and processing happens inside the constructor. Once it returns, processing
        // has either finished or stopped, and GetLastError reports the last failure recorded.
        ProcessBackbone(true, true);
    }

    #endregion
    #region properties

    public string GetBackbonePath()
    {
        return backbonePath;
    }

    public void SetBackbonePath(string input)
    {
        backbonePath = input;
    }

    /// <summary>
    /// Null until ProcessBackbone has read the registration href.
    /// </summary>
    public string GetLeafPath()
    {
        return registrationBackbonePath;
    }

    public void SetLeafPath(string input)
    {
        registrationBackbonePath = input;
    }

    public string GetLeafFolder()
    {
        return backboneFolderPath;
    }

    public void SetLeafFolder(string input)
    {
        backboneFolderPath = input;
    }

    public string GetSourceFolder()
    {
        return absoluteBackboneFolderPath;
    }

    public void SetSourceFolder(string input)
    {
        absoluteBackboneFolderPath = input;
    }

    public string GetSequenceName()
    {
        return applicationFolder;
    }

    public void SetSequenceName(string input)
    {
        applicationFolder = input;
    }

    /// <summary>
    /// Returns the operation type computed in ProcessBackbone; it is null until the registration
    /// href has been read.
    /// </summary>
    public string GetContentKind()
    {
        return operationType;
    }

    public void SetContentKind(string input)
    {
        operationType = input;
    }

    public XmlDocument GetBackboneDocument()
    {
        return xmlDocument;
    }

    public void SetBackboneDocument(XmlDocument input)
    {
        xmlDocument = input;
    }

    public XmlDocument GetRegistryDocument()
    {
        return xmlRegistrationDocument;
    }

    public void SetRegistryDocument(XmlDocument input)
    {
        xmlRegistrationDocument = input;
    }

    /// <summary>
    /// Any status other than NO_ERRORS counts as an error, including failures that did not stop
    /// processing, such as a failed registration validation.
    /// </summary>
    public bool HasError()
    {
        bool hasError = true;

        if (GetLastError() == eCTDBasicErrors.NO_ERRORS)
        {
            hasError = false;
        }

        return hasError;
    }

    public eCTDBasicErrors GetLastError()
    {
        return eCTDErrorStatus;
    }

    public void SetLastError(eCTDBasicErrors input)
    {
        eCTDErrorStatus = input;
    }

    #endregion

    #region methods

    /// <summary>
    /// Creates the containers of this sequence in the datastore documents.
    /// </summary>
    private void CreateOperationContainer()
    {
        // Both candidate lists are created here, so each instance starts with empty lists before
        // ProcessNode adds to them.
        this.errorNameCaseCandidates = new System.Collections.Generic.List<XmlNode>();
        this.errorUndefinedCandidates = new System.Collections.Generic.List<XmlNode>();

        // The template is created by the index document, and AppendChild requires a node from the
        // same document, so the header, items and summary nodes must belong to that document too.
        // Its one attribute carries the sequence name.
        XmlElement operationTemplate = prepVal.GetIndexDocument().CreateElement(StringTable.Get(1595427502));
        operationTemplate.SetAttribute(StringTable.Get(1595417269), GetSequenceName());

        // Three separate copies are needed because a node can have only one parent; each clone
        // keeps the template's attribute.
        this.Module1Container = operationTemplate.Clone();
        this.ModuleContainer = operationTemplate.Clone();
        this.SDTMContainer = operationTemplate.Clone();

        prepVal.GetHeaderNode().AppendChild(Module1Container);
        prepVal.GetItemsNode().AppendChild(ModuleContainer);
        prepVal.GetSummaryNode().AppendChild(SDTMContainer);                
    }

    /// <summary>
    /// Load and process an xmlbackbone document.
    /// </summary>
    /// <param name="loadSchemaConstraints">Not used.</param>
    /// <param name="verifyDocumentStructure">Not used.</param>
    private void ProcessBackbone(bool loadSchemaConstraints, bool verifyDocumentStructure)
    {
        try
        {
            // A missing backbone file skips all processing and records ICH_BACKBONE_NOT_EXISTS in
            // the else branch.
            if (FileSystemOptions.VerifyFileExists(GetBackbonePath()))
            {
                try
                {
                    // The new document is stored before Load is called, so after a parse error the
                    // getter returns this new document and not an earlier one.
                    SetBackboneDocument(new XmlDocument());
                    GetBackboneDocument().Load(GetBackbonePath());
                }
                catch (Exception)
                {
                    SetLastError(eCTDBasicErrors.ICH_BACKBONE_INVALIDXML);
                    return;
                }

                // Perform DTD validation
                XMLValidator dtdCheck = new XMLValidator();
                // DTD validation reads the file again by path. It is separate from the load above,
                // so a well-formed file can still fail here.
                bool success = dtdCheck.ValidateXMLConfirmsToDTD(GetBackbonePath());
                if (!success)
                {
                    SetLastError(eCTDBasicErrors.ICH_BACKBONE_DTDFAILURES);
                    return;
                }

                // Walks from the backbone root to one named module child and then to its single
                // leaf; that leaf's href names the registration file.
                XmlNode moduleLeaf = XMLQuery.GetSingleChild(GetBackboneDocument().DocumentElement, StringTable.Get(1595419085));
                XmlNode m1Leaf = XMLQuery.GetSingleChild(moduleLeaf, StringTable.Get(1595418675));
                string regXMLHref = XMLQuery.GetAttribute(m1Leaf, StringTable.Get(1595419048));

                // A missing leaf and an empty href both end processing with
                // ICH_BACKBONE_NO_M1_LEAF.
                if (m1Leaf == null || TextOption.IsEmpty(regXMLHref))
                {
                    SetLastError(eCTDBasicErrors.ICH_BACKBONE_NO_M1_LEAF);
                    return;
                }

                // The href is treated as relative to the application folder.
                string fullPathToInnerXmlDoc = PathOptions.Combine(GetSourceFolder(), regXMLHref);
                SetLeafPath(fullPathToInnerXmlDoc);
                string folderPath = PathOptions.GetFolderPath(fullPathToInnerXmlDoc);
                SetLeafFolder(folderPath);

                // The registration path and folder are already stored when this check fails, so
                // the getters report the missing path.
                if (!FileSystemOptions.VerifyFileExists(fullPathToInnerXmlDoc))
                {
                    SetLastError(eCTDBasicErrors.REG_BACKBONE_NOT_EXISTS);
                    return;
                }

                // String.Replace compares ordinally after the upper-casing, so the substring is
                // removed only where the upper-cased folder name contains it exactly as stored.
                string lowestEntry = PathOptions.GetLowestFolderEntryFromFilePath(regXMLHref);
                this.operationType = lowestEntry.ToUpper().Trim();
                operationType = operationType.Replace(StringTable.Get(1595432034), String.Empty);

                // Set only when the normal load fails for one operation type and the exception
                // message contains a fixed marker; it triggers the second load below.
                bool documentExpected = false;

                try
                {
                    SetRegistryDocument(new XmlDocument());
                    GetRegistryDocument().Load(GetLeafPath());
                }
                catch (Exception ex)
                {
                    if (TextOption.TextEquals(operationType, StringTable.Get(1595417162)))
                    {
                        // The marker is tested against the lowercased exception message, so the
                        // match depends on the wording of the XML parser's message.
                        Boolean isEmpty = ex.Message.ToLower().Contains(StringTable.Get(1595432040));
                        if (isEmpty)
                        {
                            documentExpected = true;
                        }
                    }
                    // Any other load failure, or the same failure for a different operation type,
                    // ends processing with REG_BACKBONE_INVALIDXML.
                    if (!documentExpected)
                    {
                        SetLastError(eCTDBasicErrors.REG_BACKBONE_INVALIDXML);
                        return;
                    }
                }

                if (documentExpected)
                {
                    try
                    {
                        // A fresh document replaces the one used by the failed load. The raw text
                        // is rewritten by fixXmlString and parsed from memory, and a second
                        // failure also ends with REG_BACKBONE_INVALIDXML.
                        SetRegistryDocument(new XmlDocument());
                        string xmlContents = FileSystemOptions.GetFileContents(GetLeafPath());
                        xmlContents = fixXmlString(xmlContents);
                        GetRegistryDocument().LoadXml(xmlContents);
                    }
                    catch (Exception)
                    {
                        SetLastError(eCTDBasicErrors.REG_BACKBONE_INVALIDXML);
                        return;
                    }
                }
                // A failed validation sets REG_BACKBONE_DTDFAILURES, but processing continues into
                // PrepareThisLeaf, and a later failure can overwrite that status.
                ValidateRegistrationXml();

                // The module node found above is cleared and refilled there.
                PrepareThisLeaf(moduleLeaf);
            }
            else
            {
                SetLastError(eCTDBasicErrors.ICH_BACKBONE_NOT_EXISTS);
            }
        }
        catch (Exception exception)
        {
            // Any exception not handled above, including those thrown from PrepareThisLeaf and the
            // linked-document loads, is logged with the request's user name and id and recorded as
            // RUNTIME_ERROR_PROCESS_BACKBONE. Both trees may be left partly modified.
            log.Error(StringTable.Get(1595431959), StringTable.Get(1595418888) + prepVal.GetRequest().session.UserName + StringTable.Get(1595420113) + prepVal.GetRequest().RequestID + StringTable.Get(1595422298), exception.ToString());
            SetLastError(eCTDBasicErrors.RUNTIME_ERROR_PROCESS_BACKBONE);
        }
    }
            

    /// <summary>
    /// Replaces everything before a fixed marker with a fixed prefix. A marker at index 0, or one
    /// not found (-1), leaves the text unchanged; a marker at index 40 drops the first 40
    /// characters and puts the prefix in their place.
    /// </summary>
    private string fixXmlString(string xmlString)
    {
        int start_pos = xmlString.IndexOf(StringTable.Get(1595431984));
        if (start_pos > 0)
        {
            string prefix = StringTable.Get(1595432401);
            xmlString = prefix + xmlString.Substring(start_pos);
        }
        string validXmlString = xmlString;
        return validXmlString;
    }

    /// <summary>
    /// Perform validation on the Registration prior to continuing on to the backbone.
    /// </summary>
    /// <returns>True if the validation failed, False otherwise.</returns>
    private bool ValidateRegistrationXml()
    {
        bool errorOccurred = false;

        XMLValidator dtdCheck = new XMLValidator();

        bool success = false;

        // Documents that use a schema are checked against it, and all others against their DTD.
        // Both checks read the file at registrationBackbonePath, not the parsed document.
        bool isSchemaUsed = XMLQuery.IsSchemaUsed(GetRegistryDocument());
        if (isSchemaUsed)
        {
            success = dtdCheck.ValidateXMLConfirmsToSchema(this.registrationBackbonePath);
        }
        else
        {
            success = dtdCheck.ValidateXMLConfirmsToDTD(this.registrationBackbonePath);
        }

        if (!success)
        {
            SetLastError(eCTDBasicErrors.REG_BACKBONE_DTDFAILURES);
            errorOccurred = true;
        }

        return errorOccurred;
    }

    /// <summary>
    /// Prepares the module node of the backbone and imports the registration content into it.
    /// </summary>
    /// <param name="moduleNode">The module node of the backbone.</param>
    private void PrepareThisLeaf(XmlNode moduleNode)
    {
        // For this one operation type, the registration's section tree is built first and backbone
        // leaves of other sequences are removed before ProcessNode runs, so pruned leaves never
        // reach operationMap or operationCandidates.
        if (TextOption.TextEquals(operationType, StringTable.Get(1595437349)))
        {
            BuildSectionTree();
            PruneLeavesOfOtherSequences();
        }

        // Runs before ProcessNode, so the transformer sees the registration document before ids,
        // types and labels are added and before leaf children are removed.
        XmlTransformer transformer = new XmlTransformer(prepVal);
        transformer.Transform(GetRegistryDocument(), GetContentKind(), Module1Container);

        // The backbone pass must come first: only it fills operationMap and operationCandidates,
        // while the registration pass only annotates.
        ProcessNode(GetBackboneDocument().DocumentElement, true);
        ProcessNode(GetRegistryDocument().DocumentElement, false);
                     
        // Regrouping waits until both passes are done, because the candidate lists are complete
        // only after ProcessNode has walked both documents.
        if (this.errorUndefinedCandidates.Count > 0)
        {
            HandleCaseMismatchedReferencesInLeaf();
        }
        if (this.errorNameCaseCandidates.Count > 0)
        {
            HandleNameCaseMismatchedReferencesInLeaf();
        }

        // The module node loses its former children, including the leaf that pointed to the
        // registration file, and is refilled with registration content chosen by operation type.
        XMLQuery.RemoveAllChildNodes(moduleNode);

        // Stays null when no branch matches or the expected container element is absent; the
        // module node is then left empty.
        System.Xml.XmlNodeList genericNodes = null;

        if (TextOption.TextEquals(operationType, StringTable.Get(1595417162)))
        {
            // Each operation type reads the children of its own named child of the registration
            // root.
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595423858));
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595437326)))
        {
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595432418));
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595437367)))
        {
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595432343));
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595437372))) 
        {
            // This type accepts two container names and tries the second only when the first is
            // absent.
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595419085));
            if (formatNode == null)
            {
                formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595432323));
            }
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }           
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595437349)))
        {
            // CreateSectionNode created the section tree through the backbone document, so it is
            // appended without import. It is null when no root section was found.
            if (operationContainer != null)
            {
                moduleNode.AppendChild(operationContainer);
            }
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595437778)))
        {
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595432275));
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595437787)))
        {
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595432287));
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595437760)))
        {
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595432267));
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595437769)))
        {
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595432311));
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }
        }
        else if (TextOption.TextEquals(operationType, StringTable.Get(1595419890)))
        {
            XmlNode formatNode = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595432291));
            if (formatNode != null)
            {
                genericNodes = formatNode.ChildNodes;
            }
        }

        // The section-tree type is excluded because its content was appended above;
        // ImportAndAppendNodeList copies nodes from the registration document into the backbone.
        if (!TextOption.TextEquals(operationType, StringTable.Get(1595437349)))
        {
            if (genericNodes != null)
            {
                XMLQuery.ImportAndAppendNodeList(moduleNode, genericNodes);
            }
        }

        // Cross references are resolved only when the backbone root's schema-location attribute
        // contains a fixed marker.
        string schemaLocation = XMLQuery.GetAttribute(GetBackboneDocument().DocumentElement, StringTable.Get(1595437837));
        bool isSchemaSetToV2 = schemaLocation.Contains(StringTable.Get(1595432208));
        if (isSchemaSetToV2)
        {
            ResolveCrossReferences();
        }

        // Runs last, so that operationMap holds every backbone leaf and any cross references are
        // already set before linked documents regroup leaves into sections.
        ProcessLinkedDocuments();
    }

    /// <summary>
    /// Prepares a given node as a backbone node or a registration document node.
    /// Leaf nodes are annotated directly, all other nodes are processed together with their children.
    /// </summary>
    /// <param name="xNode">The current node.</param>
    /// <param name="isBackboneDoc">True, if this is the backbone document, False otherwise.</param>
    private void ProcessNode(XmlNode xNode, bool isBackboneDoc)
    {
        // A leaf is recognised by element name alone; everything else is handled as a container
        // and recursed into.
        bool isLeaf = TextOption.TextEquals(xNode.Name, StringTable.Get(1595418675));
        if (isLeaf)
        {
            // The title is copied to an attribute, and the sequence name is stored on the leaf.
            string title = ectdQuery.GetLeafTitle(xNode);
            XMLQuery.SetAttribute(xNode, StringTable.Get(1595419933), title);
            XMLQuery.SetAttribute(xNode, StringTable.Get(1595432222), GetSequenceName());

            // The id is the sequence name, a separator, an extra segment for registration leaves
            // only, and the leaf's own id attribute, lowercased and trimmed. For sequence 0002 and
            // leaf id AB12, a backbone leaf gets 0002, the separator and ab12.
            string fullPath = GetSequenceName() + StringTable.Get(1595422447);
            if (!isBackboneDoc)
            {
                fullPath += StringTable.Get(1595426416);
            }
            string leafId = XMLQuery.GetAttribute(xNode, StringTable.Get(1595418605));
            fullPath += leafId;
            XMLQuery.SetAttribute(xNode, StringTable.Get(1595423835), fullPath.ToLower().Trim());
            XMLQuery.SetAttribute(xNode, StringTable.Get(1595426430), StringTable.Get(1595432202));

            if (!isBackboneDoc)
            {
                XMLQuery.SetAttribute(xNode, StringTable.Get(1595432242), StringTable.Get(1595419531));
            }

            // Only the first child is removed; any further children of the leaf remain.
            if (xNode.FirstChild != null)
            {
                xNode.RemoveChild(xNode.FirstChild);
            }

            // Both collectors run while the leaf is still in its original place, because they
            // inspect its href and its parent's name.
            CollectLinkedDocument(xNode, isBackboneDoc);
            CollectUndefinedLinksInCurrentLeaf(xNode, isBackboneDoc);

            // Only backbone leaves are indexed, under the lowercased, trimmed raw id attribute
            // rather than the composed id set above.
            if (isBackboneDoc)
            {
                leafId = leafId.ToLower().Trim();
                operationMap.Add(leafId, xNode);
            }
        }
        else
        {
            // We must process this node, as well as its children.
            ProcessContainerNode(xNode, isBackboneDoc);
                                               
            // The count is read on every pass, and comment and text nodes are skipped rather than
            // recursed into.
            int i = 0;
            while (i < xNode.ChildNodes.Count)
            {
                XmlNode childNode = xNode.ChildNodes[i];
                if (!XMLQuery.IsCommentOrTextNode(childNode))
                {
                    ProcessNode(childNode, isBackboneDoc);
                }
                ++i;
            }
        }
    }

    /// <summary>
    /// Processes markup for the actual xml document element nodes.
    /// </summary> 
    /// <param name="xNode">The xml node</param>
    /// <param name="isBackboneDoc">True, if this is the backbone document, False otherwise.</param>
    private void ProcessContainerNode(XmlNode xNode, bool isBackboneDoc)
    {
        // The default type is kept unless a branch below replaces it. The finally block passes
        // whichever value was reached to ApplySectionAttributes, even after an early return or an
        // exception.
        string nodeType = StringTable.Get(1595419531);

        try
        {
            string name = xNode.Name;
            // Link elements get their title as an attribute, and the child element named like the
            // title attribute is removed, so only the attribute remains.
            bool isLink = TextOption.TextEquals(name, StringTable.Get(1595418453));
            if (isLink)
            {
                string title = ectdQuery.GetLeafTitle(xNode);
                XMLQuery.SetAttribute(xNode, StringTable.Get(1595419933), title);
                bool isChildContainerNodePresent = xNode != null && xNode.ChildNodes.Count > 0;
                if (isChildContainerNodePresent)
                {
                    XmlNode childNode = XMLQuery.GetSingleChild(xNode, StringTable.Get(1595419933));
                    if (childNode != null)
                    {
                        xNode.RemoveChild(childNode);
                    }
                }
            }

            // In backbone containers, each recognised element name builds an id from fixed text
            // and attribute values, and most also build a label from the same values.
            if (isBackboneDoc)
            {
                string nodeId = string.Empty;
                string label = string.Empty;

                // Two element names share one pattern that combines three attributes; the label
                // joins the same three values with a separator.
                if (TextOption.TextEquals(name, StringTable.Get(1595426711)) || TextOption.TextEquals(name, StringTable.Get(1595425023)))
                {
                    nodeId = StringTable.Get(1595432249) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595427213)) + StringTable.Get(1595432235) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432666)) + StringTable.Get(1595432651) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432698)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595427213)) + StringTable.Get(1595420121) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432666)) + StringTable.Get(1595420121) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432698)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595426777)) || TextOption.TextEquals(name, StringTable.Get(1595426593)))
                {
                    nodeId = StringTable.Get(1595432582) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432627)) + StringTable.Get(1595432651) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432698)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432627)) + StringTable.Get(1595420121) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432698)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595432611)) || TextOption.TextEquals(name, StringTable.Get(1595432521)))
                {
                    nodeId = StringTable.Get(1595432477) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432462)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432462)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595432511)) || TextOption.TextEquals(name, StringTable.Get(1595432903)))
                {
                    nodeId = StringTable.Get(1595432856) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432698)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432698)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595432837)))
                {
                    nodeId = StringTable.Get(1595432878) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432795)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595432795)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595418453)))
                {
                    // Link elements get their own type and an id from the title attribute set
                    // above; they get no label.
                    nodeType = StringTable.Get(1595435801);
                    nodeId = StringTable.Get(1595432779) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595419933)) + StringTable.Get(1595432681);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595423931)))
                {
                    // Elements with this name are the sections that ImportPrimaryDocument and
                    // ImportSecondaryDocument create. The id is built from their name attribute,
                    // which those methods set before calling here.
                    nodeType = StringTable.Get(1595420589);
                    nodeId = StringTable.Get(1595432821) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595417269)) + StringTable.Get(1595432681);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595423905)))
                {
                    // Group elements take their id from the code attribute, which
                    // ApplyGroupAttributes must set before the import methods call here.
                    nodeType = StringTable.Get(1595426404);
                    nodeId = StringTable.Get(1595432806) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595437661)) + StringTable.Get(1595432681);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595423916)))
                {
                    // Subgroup elements take their id from the name attribute that the import
                    // methods set just before calling here.
                    nodeType = StringTable.Get(1595432720);
                    nodeId = StringTable.Get(1595432728) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595417269)) + StringTable.Get(1595432681);
                }
                else
                {
                    // Unrecognised elements get no id or label. Two names get their own type: one
                    // of them is the alias group made by HandleNameCaseMismatchedReferencesInLeaf.
                    // All other elements keep the default type.
                    if (TextOption.TextEquals(name, StringTable.Get(1595423978)))
                    {
                        nodeType = StringTable.Get(1595419227);
                        XMLQuery.SetAttribute(xNode, StringTable.Get(1595426430), nodeType);
                        return;
                    }
                    if (TextOption.TextEquals(name, StringTable.Get(1595432714)))
                    {
                        nodeType = StringTable.Get(1595420232);
                        XMLQuery.SetAttribute(xNode, StringTable.Get(1595426430), nodeType);
                        return;
                    }
                    XMLQuery.SetAttribute(xNode, StringTable.Get(1595426430), nodeType);
                    return;
                }

                // Every composed id is trimmed, lowercased and wrapped in the same fixed prefix
                // and suffix, so ids differ only in the inner part.
                nodeId = StringTable.Get(1595418888) + nodeId.Trim().ToLower() + StringTable.Get(1595422298);
                XMLQuery.SetAttribute(xNode, StringTable.Get(1595423835), nodeId);
                XMLQuery.SetAttribute(xNode, StringTable.Get(1595426430), nodeType);

                if (!TextOption.IsEmpty(label))
                {
                    XMLQuery.SetAttribute(xNode, StringTable.Get(1595432746), label);
                }
            }
            else // is registration document
            {
                string nodeId = string.Empty;
                string label = string.Empty;

                // Language codes are lowercased, and a fixed substring is replaced before they are
                // used in the id. The label built here is replaced in the finally block, where
                // ApplySectionAttributes rebuilds it from the language and country names looked up
                // in prepVal.
                if (TextOption.TextEquals(name, StringTable.Get(1595431125)))
                {
                    string language = XMLQuery.GetAttribute(xNode, StringTable.Get(1595413167));
                    language = language.Trim().ToLower().Replace(StringTable.Get(1595431110), StringTable.Get(1595431116));
                    nodeId = StringTable.Get(1595431163) + language + StringTable.Get(1595431144) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431064)) + StringTable.Get(1595431051) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595413216)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595418880) + language + StringTable.Get(1595420121) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431064)) + StringTable.Get(1595420121) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595413216)) + StringTable.Get(1595432606);
                    nodeType = StringTable.Get(1595431099);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595431072)))
                {
                    // The display language comes from prepVal.EuCountryLanguages by lowercased,
                    // trimmed code, falling back to the raw attribute; ApplySectionAttributes
                    // repeats this lookup for the type set below.
                    string language = XMLQuery.GetAttribute(xNode, StringTable.Get(1595413167));
                    string languageKey = language.ToLower().Trim();
                    string languageName = language;
                    if (prepVal.EuCountryLanguages.ContainsKey(languageKey))
                    {
                        languageName = prepVal.EuCountryLanguages[languageKey];
                    }
                    XMLQuery.SetAttribute(xNode, StringTable.Get(1595430995), languageName);
                    language = language.Trim().ToLower().Replace(StringTable.Get(1595431110), StringTable.Get(1595431116));
                    nodeId = StringTable.Get(1595431163) + language + StringTable.Get(1595432681);
                    nodeType = StringTable.Get(1595431005);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595430986)))
                {
                    nodeId = StringTable.Get(1595432779) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595417269)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595417269)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595431036)))
                {
                    nodeId = StringTable.Get(1595431019) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595430933)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595430933)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595430917)))
                {
                    // The id is built whether or not the attribute exists, but the label only when
                    // it does.
                    nodeId = StringTable.Get(1595430954) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431381)) + StringTable.Get(1595432681);
                    if (xNode.Attributes.GetNamedItem(StringTable.Get(1595431381)) != null)
                    {
                        label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431381)) + StringTable.Get(1595432606);
                    }
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595431394)))
                {
                    nodeId = StringTable.Get(1595431322) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431301)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431301)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595431337)))
                {
                    // The id combines three attributes, while the label uses only the first.
                    nodeId = StringTable.Get(1595431238) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431281)) + StringTable.Get(1595431185) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431173)) + StringTable.Get(1595431227) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431215)) + StringTable.Get(1595432681);
                    label = StringTable.Get(1595432593) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595431281)) + StringTable.Get(1595432606);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595418453)))
                {
                    nodeId = StringTable.Get(1595432779) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595419933)) + StringTable.Get(1595432681);
                    nodeType = StringTable.Get(1595435801);
                }
                else if (TextOption.TextEquals(name, StringTable.Get(1595431644)))
                {
                    // Elements with this name are the sections created by CreateSectionNode; the
                    // id uses the name attribute copied there.
                    nodeId = StringTable.Get(1595432779) + XMLQuery.GetAttribute(xNode, StringTable.Get(1595427773)) + StringTable.Get(1595432681);
                    nodeType = StringTable.Get(1595431665);
                }
                else
                {
                    // The common container made by HandleCaseMismatchedReferencesInLeaf gets its
                    // own type and no id. Any other unrecognised registration element keeps the
                    // default type and may get an id from ApplyRegionalDtd.
                    if (TextOption.TextEquals(name, StringTable.Get(1595431673)))
                    {
                        nodeType = StringTable.Get(1595420643);
                        XMLQuery.SetAttribute(xNode, StringTable.Get(1595426430), nodeType);
                        return;
                    }
                    XMLQuery.SetAttribute(xNode, StringTable.Get(1595426430), nodeType);
                    ApplyRegionalDtd(xNode);
                    return;
                }

                // Same wrapping as for backbone ids, so registration and backbone container ids
                // share one format.
                nodeId = StringTable.Get(1595418888) + nodeId.Trim().ToLower() + StringTable.Get(1595422298);
                XMLQuery.SetAttribute(xNode, StringTable.Get(1595423835), nodeId);
                XMLQuery.SetAttribute(xNode, StringTable.Get(1595426430), nodeType);

                if (!TextOption.IsEmpty(label))
                {
                    XMLQuery.SetAttribute(xNode, StringTable.Get(1595432746), label);
                }
            }
        }
        finally
        {
            ApplySectionAttributes(xNode, nodeType);
        }
    }

    /// <summary>
    /// Registers backbone leaves that point to a linked document of a supported module.
    /// </summary>
    /// <param name="xNode">The leaf node.</param>
    /// <param name="isBackboneDoc">True, if this is the backbone document, False otherwise.</param>
    private void CollectLinkedDocument(XmlNode xNode, bool isBackboneDoc)
    {
        // Only backbone leaves qualify; registration leaves pass through without effect.
        if (isBackboneDoc)
        {
            string xlink_href = GetXlinkHrefContainedInSchemaPath(xNode);
            bool isValidXlinkHref = HasValidIntraMsgXLink(xlink_href);
            if (isValidXlinkHref)
            {
                string moduleCode = GetModuleCode(xNode);
                // The module code is the first two characters of an ancestor's name, compared with
                // two fixed codes.
                bool isSupportedModule = TextOption.TextEquals(moduleCode, StringTable.Get(1595431653)) || TextOption.TextEquals(moduleCode, StringTable.Get(1595431570));
                if (isSupportedModule)
                {
                    operationCandidates.Add(xNode);
                }
            }
        }
    }

    /// <summary>
    /// Extract the HREF from the current leaf node.
    /// </summary>
    /// <param name="xNode">The leaf node.</param>
    /// <returns>The Href string or an empty string otherwise.</returns>
    private string GetXlinkHrefContainedInSchemaPath(System.Xml.XmlNode xNode)
    {
        string xlink_href = XMLQuery.GetAttribute(xNode, StringTable.Get(1595419048));

        // Fall back to the alternative reference attribute when the first one is empty.
        if (TextOption.IsEmpty(xlink_href))
        {
            xlink_href = XMLQuery.GetAttribute(xNode, StringTable.Get(1595418993));
        }

        string valueToBeRetured = xlink_href;
        return valueToBeRetured;
    }

    /// <summary>
    /// Determines whether the reference points to a linked document.
    /// </summary>
    /// <param name="xlinkHref">A reference string</param>
    /// <returns>True if the reference is valid, False otherwise</returns>
    private bool HasValidIntraMsgXLink(string xlinkHref)
    {
        bool success = false;
        if (!TextOption.IsEmpty(xlinkHref))
        {
            // Only the last path entry is tested, after lowercasing and trimming: it must start
            // with one fixed marker and end with another. An empty href returns false without
            // parsing.
            string possibleBackbonePointer = PathOptions.GetLowestPathEntry(xlinkHref);
            possibleBackbonePointer = possibleBackbonePointer.ToLower().Trim();
            bool isValidOperation = possibleBackbonePointer.StartsWith(StringTable.Get(1595431579)) && possibleBackbonePointer.EndsWith(StringTable.Get(1595419021));
            if (isValidOperation)
            {
                success = true;
            }
        }
        bool returnValue = success;
        return returnValue;
    }

    /// <summary>
    /// Determines the two letter module code of the node from its ancestors.
    /// </summary>
    /// <param name="xNode">The node.</param>
    /// <returns>The module code or an empty string.</returns>
    private string GetModuleCode(XmlNode xNode)
    {
        // Walks upward and stops at the first node that is a direct child of the document element
        // or whose name starts with one of two fixed prefixes, then returns that node's first two
        // characters; a node named abcd at that point gives ab.
        string moduleCode = string.Empty;
        XmlNode currentNode = xNode;
        while (currentNode != null)
        {
            XmlNode parentNode = currentNode.ParentNode;
            // The document-element test comes first, so a top-level node is used even when its
            // name has neither prefix.
            if (currentNode.OwnerDocument.DocumentElement.Equals(parentNode))
            {
                moduleCode = currentNode.Name.Substring(0, 2);
                break;
            }
            if (currentNode.Name.StartsWith(StringTable.Get(1595419346)) || currentNode.Name.StartsWith(StringTable.Get(1595419352)))
            {
                moduleCode = currentNode.Name.Substring(0, 2);
                break;
            }
            currentNode = parentNode;
        }
        string returnValue = moduleCode;
        return returnValue;
    }

    /// <summary>
    /// Processes all registered leaves that point to linked documents.
    /// </summary>
    private void ProcessLinkedDocuments()
    {
        // The import methods never add to operationCandidates, so the list stays stable while it
        // is walked by index.
        int i = 0;
        while (i < operationCandidates.Count)
        {
            XmlNode leaf = operationCandidates[i];
            ProcessLinkedDocument(leaf);
            ++i;
        }
    }

    /// <summary>
    /// Loads the document a leaf points to and imports it according to its schema.
    /// </summary>
    /// <param name="leaf">The leaf node.</param>
    private void ProcessLinkedDocument(XmlNode leaf)
    {
        // A missing file is skipped without any error status; a load failure propagates to the
        // catch-all in ProcessBackbone.
        string xlink_href = GetXlinkHrefContainedInSchemaPath(leaf);
        string fullPath = PathOptions.Combine(GetSourceFolder(), xlink_href);
        if (FileSystemOptions.VerifyFileExists(fullPath))
        {
            XmlDocument linkedDocument = new XmlDocument();
            // With no resolver, the load does not fetch external DTDs or entities referenced by
            // the linked document.
            linkedDocument.XmlResolver = null;
            linkedDocument.Load(fullPath);

            // The exact schema-location value decides the import; documents with any other value
            // are loaded but ignored.
            string schemaLocation = XMLQuery.GetAttribute(linkedDocument.DocumentElement, StringTable.Get(1595437837));
            if (TextOption.TextEquals(schemaLocation, StringTable.Get(1595431558)))
            {
                ImportSecondaryDocument(leaf, linkedDocument);
            }
            else if (TextOption.TextEquals(schemaLocation, StringTable.Get(1595431564)))
            {
                ImportPrimaryDocument(leaf, linkedDocument);
            }
        }
    }

    /// <summary>
    /// Replaces the leaf with a section built from the linked document and moves the referenced leaves into it.
    /// </summary>
    /// <param name="leaf">The leaf node.</param>
    /// <param name="linkedDocument">The linked document.</param>
    private void ImportPrimaryDocument(XmlNode leaf, XmlDocument linkedDocument)
    {
        // Title and name come from fixed XPath queries on the linked document. The schema path is
        // taken while the leaf is still attached, because GetSchemaPath walks its ancestors.
        string title = linkedDocument.SelectSingleNode(StringTable.Get(1595431610)).InnerText.Trim();
        string name = linkedDocument.SelectSingleNode(StringTable.Get(1595431509)).InnerText.Trim();
        string schemaPath = GetSchemaPath(leaf);

        // The new section is appended as the last child of the leaf's parent, not at the leaf's
        // position.
        XmlElement section = leaf.OwnerDocument.CreateElement(StringTable.Get(1595423931));
        section.SetAttribute(StringTable.Get(1595419933), title);
        section.SetAttribute(StringTable.Get(1595417269), name);
        section.SetAttribute(StringTable.Get(1595418993), XMLQuery.GetEctdLeafHref(leaf));
        section.SetAttribute(StringTable.Get(1595431547), schemaPath);
        leaf.ParentNode.AppendChild(section);
        // Called after the name attribute is set, because the section id is built from it.
        ProcessContainerNode(section, true);

        XmlNode metadata = XMLQuery.GetSingleChild(linkedDocument.DocumentElement, StringTable.Get(1595431524));
        // The index entry is written while the leaf is still attached, and it stores its own copy
        // of the leaf.
        AddIndexEntry(leaf, name, title, metadata, schemaPath);
        leaf.ParentNode.RemoveChild(leaf);

        // The text of each entry's href after the last separator is taken as a leaf id, lowercased
        // and looked up in operationMap; entries with unknown ids are skipped.
        System.Xml.XmlNodeList entries = linkedDocument.SelectNodes(StringTable.Get(1595431455));
        int i = 0;
        while (i < entries.Count)
        {
            XmlNode entry = entries[i];
            string reference = XMLQuery.GetAttribute(entry, StringTable.Get(1595419048));
            int separator = reference.LastIndexOf(StringTable.Get(1595425152));
            if (separator >= 0)
            {
                string leafId = reference.Substring(separator + 1);
                leafId = leafId.Trim().ToLower();
                if (operationMap.ContainsKey(leafId))
                {
                    XmlNode referencedLeaf = operationMap[leafId];
                    XmlNode property = XMLQuery.GetSingleChild(entry, StringTable.Get(1595417203));
                    // The entry's property child names the group; an optional named property
                    // child, when present, supplies a subgroup name from its text.
                    string groupName = XMLQuery.GetAttribute(property, StringTable.Get(1595417269));
                    XmlNode subProperty = XMLQuery.GetSingleChildWithAttribute(entry, StringTable.Get(1595417226), StringTable.Get(1595417269), StringTable.Get(1595417248));
                    bool hasSubGroup = subProperty != null;

                    // Groups are reused by name, so entries that share a group name end up in one
                    // group. A new group gets display attributes keyed by the primary schema value
                    // before its id is built.
                    XmlNode group = XMLQuery.GetSingleChildWithAttribute(section, StringTable.Get(1595423905), StringTable.Get(1595417269), groupName);
                    if (group == null)
                    {
                        XmlElement newGroup = leaf.OwnerDocument.CreateElement(StringTable.Get(1595423905));
                        newGroup.SetAttribute(StringTable.Get(1595417269), groupName);
                        section.AppendChild(newGroup);
                        group = newGroup;
                        ApplyGroupAttributes(newGroup, StringTable.Get(1595431564), groupName);
                        ProcessContainerNode(newGroup, true);
                    }

                    XmlNode target = group;
                    if (hasSubGroup)
                    {
                        string subGroupName = subProperty.InnerText.Trim();
                        XmlNode subGroup = XMLQuery.GetSingleChildWithAttribute(group, StringTable.Get(1595423916), StringTable.Get(1595417269), subGroupName);
                        if (subGroup == null)
                        {
                            XmlElement newSubGroup = leaf.OwnerDocument.CreateElement(StringTable.Get(1595423916));
                            newSubGroup.SetAttribute(StringTable.Get(1595417269), subGroupName);
                            group.AppendChild(newSubGroup);
                            subGroup = newSubGroup;
                            ProcessContainerNode(newSubGroup, true);
                        }
                        target = subGroup;
                    }

                    // The referenced leaf is moved, not copied, and keeps the annotations
                    // ProcessNode gave it. A leaf named by two entries ends up under the one
                    // processed last.
                    referencedLeaf.ParentNode.RemoveChild(referencedLeaf);
                    target.AppendChild(referencedLeaf);
                }
            }
            ++i;
        }
    }

    /// <summary>
    /// Replaces the leaf with a section built from the linked document and moves the referenced leaves into it.
    /// </summary>
    /// <param name="leaf">The leaf node.</param>
    /// <param name="linkedDocument">The linked document.</param>
    private void ImportSecondaryDocument(XmlNode leaf, XmlDocument linkedDocument)
    {
        // Unlike ImportPrimaryDocument, the index entry is written before the section exists, and
        // each entry's reference is read from the text of a named property child instead of an
        // href attribute.
        string name = linkedDocument.SelectSingleNode(StringTable.Get(1595431458)).InnerText.Trim();
        string title = linkedDocument.SelectSingleNode(StringTable.Get(1595431873)).InnerText.Trim();
        string schemaPath = GetSchemaPath(leaf);

        XmlNode metadata = XMLQuery.GetSingleChild(linkedDocument.DocumentElement, StringTable.Get(1595427831));
        AddIndexEntry(leaf, name, title, metadata, schemaPath);

        XmlElement section = leaf.OwnerDocument.CreateElement(StringTable.Get(1595423931));
        section.SetAttribute(StringTable.Get(1595419933), title);
        section.SetAttribute(StringTable.Get(1595417269), name);
        section.SetAttribute(StringTable.Get(1595418993), XMLQuery.GetEctdLeafHref(leaf));
        section.SetAttribute(StringTable.Get(1595431547), schemaPath);
        leaf.ParentNode.AppendChild(section);
        ProcessContainerNode(section, true);
        leaf.ParentNode.RemoveChild(leaf);

        System.Xml.XmlNodeList entries = linkedDocument.SelectNodes(StringTable.Get(1595431911));
        int i = 0;
        while (i < entries.Count)
        {
            XmlNode entry = entries[i];
            XmlNode referenceNode = XMLQuery.GetSingleChildWithAttribute(entry, StringTable.Get(1595417226), StringTable.Get(1595417269), StringTable.Get(1595431808));
            string reference = referenceNode.InnerText.Trim();
            int separator = reference.LastIndexOf(StringTable.Get(1595425152));
            if (separator >= 0)
            {
                string leafId = reference.Substring(separator + 1);
                leafId = leafId.Trim().ToLower();
                if (operationMap.ContainsKey(leafId))
                {
                    XmlNode referencedLeaf = operationMap[leafId];
                    XmlNode property = XMLQuery.GetSingleChild(entry, StringTable.Get(1595417203));
                    string groupName = XMLQuery.GetAttribute(property, StringTable.Get(1595417269));
                    XmlNode subProperty = XMLQuery.GetSingleChildWithAttribute(entry, StringTable.Get(1595417226), StringTable.Get(1595417269), StringTable.Get(1595417248));
                    bool hasSubGroup = subProperty != null;

                    XmlNode group = XMLQuery.GetSingleChildWithAttribute(section, StringTable.Get(1595423905), StringTable.Get(1595417269), groupName);
                    if (group == null)
                    {
                        XmlElement newGroup = leaf.OwnerDocument.CreateElement(StringTable.Get(1595423905));
                        newGroup.SetAttribute(StringTable.Get(1595417269), groupName);
                        section.AppendChild(newGroup);
                        group = newGroup;
                        // Group display attributes are keyed with the secondary schema value that
                        // routed this document here.
                        ApplyGroupAttributes(newGroup, StringTable.Get(1595431558), groupName);
                        ProcessContainerNode(newGroup, true);
                    }

                    XmlNode target = group;
                    if (hasSubGroup)
                    {
                        string subGroupName = subProperty.InnerText.Trim();
                        XmlNode subGroup = XMLQuery.GetSingleChildWithAttribute(group, StringTable.Get(1595423916), StringTable.Get(1595417269), subGroupName);
                        if (subGroup == null)
                        {
                            XmlElement newSubGroup = leaf.OwnerDocument.CreateElement(StringTable.Get(1595423916));
                            newSubGroup.SetAttribute(StringTable.Get(1595417269), subGroupName);
                            group.AppendChild(newSubGroup);
                            subGroup = newSubGroup;
                            ProcessContainerNode(newSubGroup, true);
                        }
                        target = subGroup;
                    }

                    referencedLeaf.ParentNode.RemoveChild(referencedLeaf);
                    target.AppendChild(referencedLeaf);
                }
            }
            ++i;
        }
    }

    /// <summary>
    /// Adds an entry with the metadata of a linked document to the datastore index.
    /// </summary>
    private void AddIndexEntry(XmlNode leaf, string name, string title, XmlNode metadata, string schemaPath)
    {
        // Property names are trimmed and lowercased. Repeated names are joined into one value with
        // a separator, and the type of the first occurrence is kept. Two properties named Country
        // and country, with values A and B, give one attribute country holding A, the separator
        // and B.
        System.Collections.Generic.List<XmlNode> properties = XMLQuery.GetMultipleChildren(metadata, StringTable.Get(1595431858));
        XmlElement indexEntry = prepVal.GetIndexDocument().CreateElement(StringTable.Get(1595423931));
        indexEntry.SetAttribute(StringTable.Get(1595417269), name);
        indexEntry.SetAttribute(StringTable.Get(1595419933), title);
        indexEntry.SetAttribute(StringTable.Get(1595431547), schemaPath);

        System.Collections.Generic.List<string> propertyNames = new System.Collections.Generic.List<string>();
        System.Collections.Generic.Dictionary<string, string> propertyValues = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> propertyTypes = new System.Collections.Generic.Dictionary<string, string>();

        int i = 0;
        while (i < properties.Count)
        {
            XmlNode property = properties[i];
            string propertyName = XMLQuery.GetAttribute(property, StringTable.Get(1595417269));
            string propertyValue = property.InnerText.Trim();
            string propertyType = XMLQuery.GetAttribute(property, StringTable.Get(1595417178));
            propertyName = propertyName.Trim().ToLower();
            if (!propertyValues.ContainsKey(propertyName))
            {
                propertyValues.Add(propertyName, propertyValue);
                propertyTypes.Add(propertyName, propertyType);
                propertyNames.Add(propertyName);
            }
            else
            {
                string existingValue = propertyValues[propertyName];
                propertyValues[propertyName] = existingValue + StringTable.Get(1595420148) + propertyValue;
            }
            ++i;
        }

        i = 0;
        while (i < propertyNames.Count)
        {
            string propertyName = propertyNames[i];
            // Each property becomes an attribute plus a companion type attribute with a fixed
            // suffix; property names must be valid XML names, or SetAttribute throws.
            indexEntry.SetAttribute(propertyName, propertyValues[propertyName]);
            indexEntry.SetAttribute(propertyName + StringTable.Get(1595431869), propertyTypes[propertyName]);
            ++i;
        }

        // The leaf is cloned and imported into the index document, so the entry keeps a copy after
        // the caller removes the original leaf.
        XmlNode leafCopy = leaf.Clone();
        leafCopy = prepVal.GetIndexDocument().ImportNode(leafCopy, true);
        indexEntry.AppendChild(leafCopy);
        ModuleContainer.AppendChild(indexEntry);
    }

    /// <summary>
    /// Sets the display attributes of a new group from the known language nodes.
    /// </summary>
    private void ApplyGroupAttributes(XmlElement group, string documentKind, string groupName)
    {
        // The lookup key is the document kind, a separator and the group name, lowercased. A group
        // named Quality with no entry gets the code quality, the display name Quality and a fixed
        // default order.
        string key = documentKind.Trim() + StringTable.Get(1595422447) + groupName.Trim();
        key = key.ToLower();
        if (prepVal.LanguageNodes.ContainsKey(key))
        {
            XmlNode languageNode = prepVal.LanguageNodes[key];
            string code = XMLQuery.GetAttribute(languageNode, StringTable.Get(1595437661));
            string displayName = XMLQuery.GetAttribute(languageNode, StringTable.Get(1595423874));
            string order = XMLQuery.GetAttribute(languageNode, StringTable.Get(1595426412));
            group.SetAttribute(StringTable.Get(1595437661), code);
            group.SetAttribute(StringTable.Get(1595423874), displayName);
            group.SetAttribute(StringTable.Get(1595426412), order);
        }
        else
        {
            group.SetAttribute(StringTable.Get(1595437661), groupName.ToLower());
            group.SetAttribute(StringTable.Get(1595423874), groupName);
            group.SetAttribute(StringTable.Get(1595426412), StringTable.Get(1595431849));
        }
    }

    /// <summary>
    /// Returns a reparsed copy of the backbone with modifying leaves nested under the leaves they
    /// modify; changes to the copy do not reach this instance's document.
    /// </summary>
    public XmlDocument CloneBackboneDocument()
    {
        // Works on serialized text. The same kind of prefix rewrite as in fixXmlString is applied,
        // keyed on a separately looked-up marker, before the text is reparsed.
        string xml = GetBackboneDocument().OuterXml;
        int start_pos = xml.IndexOf(StringTable.Get(1595431767));
        if (start_pos > 0)
        {
            string prefix = StringTable.Get(1595432401);
            xml = prefix + xml.Substring(start_pos);
        }
        XmlDocument clone = new XmlDocument();
        clone.LoadXml(xml);
        // Nesting happens only in the copy, so the live backbone keeps its flat leaf layout.
        NestModifiedLeaves(clone);
        XmlDocument returnValue = clone;
        return returnValue;
    }

    /// <summary>
    /// Builds the same copy as CloneBackboneDocument and returns it as text, with the root also
    /// tagged with the sequence name.
    /// </summary>
    public string GetBackboneXml()
    {
        string xml = GetBackboneDocument().OuterXml;
        int start_pos = xml.IndexOf(StringTable.Get(1595431767));
        if (start_pos > 0)
        {
            string prefix = StringTable.Get(1595432401);
            xml = prefix + xml.Substring(start_pos);
        }
        XmlDocument clone = new XmlDocument();
        clone.LoadXml(xml);
        clone.DocumentElement.SetAttribute(StringTable.Get(1595427502), GetSequenceName());
        NestModifiedLeaves(clone);
        string returnValue = clone.OuterXml;
        return returnValue;
    }

    /// <summary>
    /// Moves leaves that modify a leaf of this sequence below the modified leaf.
    /// </summary>
    /// <param name="document">The backbone document copy.</param>
    private void NestModifiedLeaves(XmlDocument document)
    {
        // Every selected leaf is indexed by its id attribute first; Dictionary.Add throws if two
        // leaves share an id.
        System.Xml.XmlNodeList leaves = XMLQuery.XSelectNodes(document, StringTable.Get(1595423886));
        System.Collections.Generic.Dictionary<string, XmlNode> leavesById = new System.Collections.Generic.Dictionary<string, XmlNode>();

        int i = 0;
        while (i < leaves.Count)
        {
            XmlNode leaf = leaves[i];
            string leafId = XMLQuery.GetAttribute(leaf, StringTable.Get(1595423835));
            leavesById.Add(leafId, leaf);
            ++i;
        }

        i = 0;
        while (i < leaves.Count)
        {
            XmlNode leaf = leaves[i];
            string operation = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
            // Leaves whose operation differs from one fixed value and that have no modified-id
            // attribute get a key from NodeCleaner.SetNodeKey.
            if (!TextOption.TextEquals(operation, StringTable.Get(1595416781)))
            {
                if (leaf.Attributes.GetNamedItem(StringTable.Get(1595426441)) == null)
                {
                    NodeCleaner.SetNodeKey(leaf);
                }
            }

            // A modifying leaf is moved beneath the leaf it modifies only when its target id
            // starts with this sequence name and a separator and exists in this document; other
            // leaves stay in place.
            if (TextOption.TextEquals(operation, StringTable.Get(1595431748)))
            {
                string modifiedId = XMLQuery.GetAttribute(leaf, StringTable.Get(1595426441));
                if (modifiedId.StartsWith(GetSequenceName() + StringTable.Get(1595422447)))
                {
                    if (leavesById.ContainsKey(modifiedId))
                    {
                        XmlNode modifiedLeaf = leavesById[modifiedId];
                        leaf.ParentNode.RemoveChild(leaf);
                        modifiedLeaf.AppendChild(leaf);
                    }
                }
            }
            ++i;
        }
    }

    /// <summary>
    /// Builds the section tree of the registration document.
    /// </summary>
    private void BuildSectionTree()
    {
        // Starts from one named child of the registration root and the section whose name
        // attribute matches a fixed value. Without such a section nothing is built, and
        // operationContainer stays null.
        XmlNode body = XMLQuery.GetSingleChild(GetRegistryDocument().DocumentElement, StringTable.Get(1595427742));
        XmlNode rootSection = XMLQuery.GetSingleChildWithAttribute(body, StringTable.Get(1595427721), StringTable.Get(1595427773), StringTable.Get(1595418566));
        if (rootSection != null)
        {
            BuildSection(rootSection, null);
        }
    }

    private void BuildSection(XmlNode sourceNode, XmlNode parentSection)
    {
        // Section elements become backbone sections and recurse into their children, and leaf
        // elements become backbone leaves. Other elements and their subtrees are skipped.
        bool isSection = TextOption.TextEquals(sourceNode.Name, StringTable.Get(1595427721));
        bool isLeaf = TextOption.TextEquals(sourceNode.Name, StringTable.Get(1595417289));
        if (isSection)
        {
            XmlNode section = CreateSectionNode(sourceNode, parentSection);
            // The root section has no parent and is kept in operationContainer until
            // PrepareThisLeaf appends it to the module node.
            if (parentSection == null)
            {
                operationContainer = section;
            }

            int i = 0;
            while (i < sourceNode.ChildNodes.Count)
            {
                XmlNode childNode = sourceNode.ChildNodes[i];
                if (!XMLQuery.IsCommentOrTextNode(childNode))
                {
                    BuildSection(childNode, section);
                }
                ++i;
            }
        }
        else if (isLeaf)
        {
            AppendSectionLeaf(sourceNode, parentSection);
        }
    }

    private XmlNode CreateSectionNode(XmlNode sourceNode, XmlNode parentSection)
    {
        // Created by the backbone document, so it can later be appended there without import.
        XmlElement section = GetBackboneDocument().CreateElement(StringTable.Get(1595431644));
        string sectionName = XMLQuery.GetAttribute(sourceNode, StringTable.Get(1595427773));
        section.SetAttribute(StringTable.Get(1595427773), sectionName);

        string title = string.Empty;
        // The title is the trimmed text of a named child, or empty when that child is absent.
        XmlNode titleNode = XMLQuery.GetSingleChild(sourceNode, StringTable.Get(1595431793));
        if (titleNode != null)
        {
            title = titleNode.InnerText.Trim();
        }
        section.SetAttribute(StringTable.Get(1595419933), title);

        // The section is attached before ProcessContainerNode runs, and its name attribute is
        // already set, because the section id is built from it.
        if (parentSection != null)
        {
            parentSection.AppendChild(section);
        }
        ProcessContainerNode(section, false);

        XmlNode returnValue = section;
        return returnValue;
    }

    private void AppendSectionLeaf(XmlNode sourceNode, XmlNode parentSection)
    {
        // The element is created for every source leaf but appended only when its href belongs to
        // this sequence; other leaves are dropped.
        XmlElement leaf = GetBackboneDocument().CreateElement(StringTable.Get(1595418675));
        string xlink_href = GetXlinkHrefContainedInSchemaPath(sourceNode);
        bool isOwnSequence = BelongsToCurrentSequence(xlink_href);
        if (isOwnSequence)
        {
            string leafTitle = ectdQuery.GetLeafTitle(sourceNode);
            // A fresh id from TextOption.Get34BitGUID is used rather than one taken from the
            // source leaf.
            string leafId = TextOption.Get34BitGUID().ToLower();
            leaf.SetAttribute(StringTable.Get(1595422074), leafId);
            leaf.SetAttribute(StringTable.Get(1595419048), xlink_href);
            leaf.SetAttribute(StringTable.Get(1595419933), leafTitle);
            // This marker attribute makes ResolveCrossReferences skip these leaves; their modified
            // id is resolved below instead.
            leaf.SetAttribute(StringTable.Get(1595431783), StringTable.Get(1595419531));
            leaf.SetAttribute(StringTable.Get(1595426430), StringTable.Get(1595432202));
            leaf.SetAttribute(StringTable.Get(1595432222), GetSequenceName());

            string fullPath = GetSequenceName() + StringTable.Get(1595431696);
            fullPath += leafId;
            XMLQuery.SetAttribute(leaf, StringTable.Get(1595423835), fullPath.ToLower().Trim());

            // PathIndex maps trimmed, lowercased hrefs to leaf ids. The first leaf seen for a path
            // keeps the entry, and later duplicates are not recorded.
            string noDuplicateKey = HrefOptions.PathTrim(xlink_href).ToLower().Trim();
            if (!prepVal.PathIndex.ContainsKey(noDuplicateKey))
            {
                prepVal.PathIndex.Add(noDuplicateKey, fullPath);
            }

            System.Collections.Generic.List<XmlNode> properties = XMLQuery.GetMultipleChildren(sourceNode, StringTable.Get(1595417226));
            int i = 0;
            while (i < properties.Count)
            {
                XmlNode property = properties[i];
                string propertyName = XMLQuery.GetAttribute(property, StringTable.Get(1595417269));
                string propertyValue = property.InnerText.Trim();

                // One property name is stored under a different attribute name and also resolved
                // through PathIndex. The target is found only if a leaf with that path was indexed
                // earlier, either by an earlier leaf in document order or by an earlier sequence
                // sharing prepVal; otherwise the modified-id attribute is empty.
                if (TextOption.TextEquals(propertyName, StringTable.Get(1595431711)))
                {
                    propertyName = StringTable.Get(1595423956);
                    string linkKey = HrefOptions.PathTrim(propertyValue).ToLower().Trim();
                    string modifiedId = string.Empty;
                    if (prepVal.PathIndex.ContainsKey(linkKey))
                    {
                        modifiedId = prepVal.PathIndex[linkKey];
                    }
                    leaf.SetAttribute(StringTable.Get(1595426441), modifiedId);
                }
                leaf.SetAttribute(propertyName, propertyValue);
                ++i;
            }

            // Leaves are reached only through a section's children, so parentSection is that
            // section.
            parentSection.AppendChild(leaf);
        }
    }

    /// <summary>
    /// Determines whether a reference points into the current sequence.
    /// </summary>
    /// <param name="xlinkHref">A reference string</param>
    /// <returns>True if the reference is empty or belongs to the current sequence, False otherwise</returns>
    private bool BelongsToCurrentSequence(string xlinkHref)
    {
        // An empty href counts as belonging. Otherwise backslashes become forward slashes, and
        // fixed edge characters are trimmed. The href belongs when it starts with the sequence
        // name and a separator, or when its first segment is not accepted by
        // ectdQuery.Is4DigitSequence and its second segment equals the sequence name.
        bool belongs = false;
        if (!TextOption.IsEmpty(xlinkHref))
        {
            xlinkHref = xlinkHref.Trim().Replace('\\', '/');
            xlinkHref = xlinkHref.Trim(StringTable.Get(1595425160).ToCharArray());
            xlinkHref = xlinkHref.Trim();
            belongs = xlinkHref.StartsWith(GetSequenceName() + StringTable.Get(1595420113));
            if (!belongs)
            {
                System.Collections.Generic.List<string> pathParts = TextOption.ParseStringComponentsFromDelimeter(xlinkHref, StringTable.Get(1595420113), false);
                if (!ectdQuery.Is4DigitSequence(pathParts[0]))
                {
                    if (pathParts.Count >= 2)
                    {
                        belongs = TextOption.TextEquals(pathParts[1], GetSequenceName());
                    }
                }
            }
        }
        else
        {
            belongs = true;
        }
        bool returnValue = belongs;
        return returnValue;
    }

    /// <summary>
    /// Removes the backbone leaves that point outside of the current sequence.
    /// </summary>
    private void PruneLeavesOfOtherSequences()
    {
        // Foreign leaves are collected first and removed afterwards, so the tree is not changed
        // while the selected list is walked.
        System.Collections.Generic.List<XmlNode> foreignLeaves = new System.Collections.Generic.List<XmlNode>();
        // Only leaves attached to the backbone document are selected, so the still-detached
        // section tree from BuildSectionTree is not affected.
        System.Xml.XmlNodeList leaves = GetBackboneDocument().SelectNodes(StringTable.Get(1595423886));
        int i = 0;
        while (i < leaves.Count)
        {
            XmlNode leaf = leaves[i];
            string xlink_href = GetXlinkHrefContainedInSchemaPath(leaf);
            if (!BelongsToCurrentSequence(xlink_href))
            {
                foreignLeaves.Add(leaf);
            }
            ++i;
        }

        i = 0;
        while (i < foreignLeaves.Count)
        {
            XmlNode xremove = foreignLeaves[i];
            xremove.ParentNode.RemoveChild(xremove);
            ++i;
        }
    }

    /// <summary>
    /// Indexes the backbone leaves by path and links each modifying leaf to the leaf it modifies.
    /// </summary>
    private void ResolveCrossReferences()
    {
        // Each leaf without the marker attribute is first indexed under the sequence name, its
        // module code and its trimmed href; if it is a modifying leaf, it then looks up its
        // target. A target is found only if it was indexed earlier, either in this loop or by an
        // earlier sequence sharing PathIndex.
        System.Xml.XmlNodeList leaves = GetBackboneDocument().SelectNodes(StringTable.Get(1595423886));
        int i = 0;
        while (i < leaves.Count)
        {
            XmlNode leaf = leaves[i];
            if (!XMLQuery.IsCommentOrTextNode(leaf) && leaf.Attributes.GetNamedItem(StringTable.Get(1595431783)) == null)
            {
                string leafId = XMLQuery.GetAttribute(leaf, StringTable.Get(1595423835));
                string xlink_href = GetXlinkHrefContainedInSchemaPath(leaf);
                string pathKey = HrefOptions.PathTrim(xlink_href).ToLower().Trim();
                string moduleCode = GetModuleCode(leaf);
                // The key joins the sequence name, the module code and the lowercased path with a
                // separator; the first leaf seen for a key keeps it.
                pathKey = string.Concat(new string[] { GetSequenceName(), StringTable.Get(1595422447), moduleCode, StringTable.Get(1595422447), pathKey });
                if (!prepVal.PathIndex.ContainsKey(pathKey))
                {
                    prepVal.PathIndex.Add(pathKey, leafId);
                }

                string operation = XMLQuery.GetAttribute(leaf, StringTable.Get(1595419064));
                if (!TextOption.TextEquals(operation, StringTable.Get(1595416781)))
                {
                    // The modified-file path is lowercased, trimmed and split. Its first segment
                    // is taken as the target sequence and the rest as the path, skipping two more
                    // segments when it starts with a fixed prefix. Parts A, B, C, D give B, C and
                    // D joined, or just D with the prefix.
                    string modifiedFile = XMLQuery.GetAttribute(leaf, StringTable.Get(1595423956));
                    string modifiedPath = HrefOptions.PathTrim(modifiedFile).ToLower().Trim();
                    string trimmedPath = modifiedPath.Trim(StringTable.Get(1595425160).ToCharArray());
                    System.Collections.Generic.List<string> pathParts = TextOption.ParseStringComponentsFromDelimeter(trimmedPath, StringTable.Get(1595420113), false);
                    string sequence = pathParts[0];
                    int firstPart = 1;
                    if (modifiedPath.StartsWith(StringTable.Get(1595431694)))
                    {
                        firstPart = 3;
                    }

                    string relativePath = string.Empty;
                    int j = firstPart;
                    while (j < pathParts.Count)
                    {
                        relativePath = string.Concat(relativePath, StringTable.Get(1595420113), pathParts[j]);
                        ++j;
                    }
                    relativePath = relativePath.Trim(new char[] { '/' });

                    // The target key reuses this leaf's module code, so only targets in the same
                    // module are found; a missing target leaves the modified-id attribute empty.
                    modifiedPath = string.Concat(new string[] { sequence, StringTable.Get(1595422447), moduleCode, StringTable.Get(1595422447), relativePath });
                    modifiedPath = modifiedPath.Trim().ToLower();

                    string modifiedId = string.Empty;
                    if (prepVal.PathIndex.ContainsKey(modifiedPath))
                    {
                        modifiedId = prepVal.PathIndex[modifiedPath];
                    }
                    XMLQuery.SetAttribute(leaf, StringTable.Get(1595426441), modifiedId);
                }
            }
            ++i;
        }
    }

    /// <summary>
    /// Registers leaves whose references need to be regrouped after the documents are processed.
    /// </summary>
    /// <param name="xNode">The leaf node.</param>
    /// <param name="isBackboneXml">True, if this is the backbone document, False otherwise.</param>
    private void CollectUndefinedLinksInCurrentLeaf(System.Xml.XmlNode xNode, bool isBackboneXml)
    {
        // Registration leaves count only for one operation type, only when their parent's name is
        // a key of prepVal.EmptyKeys, and only when their href, wrapped in separators and
        // lowercased, contains a fixed marker.
        if (!isBackboneXml && TextOption.TextEquals(operationType, StringTable.Get(1595417162)))
        {
            if (prepVal.EmptyKeys.ContainsKey(xNode.ParentNode.Name))
            {
                string xlink_href = GetXlinkHrefContainedInSchemaPath(xNode);
                xlink_href = StringTable.Get(1595420113) + HrefOptions.PathTrim(xlink_href) + StringTable.Get(1595420113);
                string absRef = StringTable.Get(1595431742);

                bool isFileRef = xlink_href.ToLower().Contains(absRef);
                if (isFileRef)
                {
                    errorUndefinedCandidates.Add(xNode);
                }
            }
        }
        else if (isBackboneXml && TextOption.TextEquals(operationType, StringTable.Get(1595437349)))
        { 
            // Backbone leaves count only for the section-tree operation type and one parent name.
            // Each alias framed by separators in the lowercased href tags the leaf with the alias
            // and its name, so alias keys with upper-case letters never match.
            if (TextOption.TextEquals(xNode.ParentNode.Name, StringTable.Get(1595431722)))
            {
                string xlink_href = GetXlinkHrefContainedInSchemaPath(xNode);
                xlink_href = HrefOptions.PathTrim(xlink_href);
                System.Collections.Generic.Dictionary<string, string>.KeyCollection aliasKeys = prepVal.Aliases.Keys;

                foreach (string alias in aliasKeys)
                {
                    string aliasPath = StringTable.Get(1595420113) + alias + StringTable.Get(1595420113);
                    bool containsAlias = xlink_href.ToLower().Contains(aliasPath);
                    if (containsAlias)
                    {
                        string aliasName = prepVal.Aliases[alias];
                        XMLQuery.SetAttribute(xNode, StringTable.Get(1595430117), aliasName);
                        XMLQuery.SetAttribute(xNode, StringTable.Get(1595430040), alias);
                        errorNameCaseCandidates.Add(xNode);
                    }
                }                   
            }
        }
    }

    /// <summary>
    /// Moves the registered registration leaves into a common container of their parent.
    /// </summary>
    private void HandleCaseMismatchedReferencesInLeaf()
    {
        // Each candidate moves into a container under its own parent. The container is created
        // once per parent with a fixed name attribute and is annotated as a registration
        // container.
        for (int i = 0; i < errorUndefinedCandidates.Count; i++)
        {
            XmlNode nodeWithFilenameRef = errorUndefinedCandidates[i];
            XmlNode parentNode = nodeWithFilenameRef.ParentNode;
            XmlNode container = XMLQuery.GetSingleChild(parentNode, StringTable.Get(1595431673));
            if (container == null)
            {
                XmlElement newContainer = nodeWithFilenameRef.OwnerDocument.CreateElement(StringTable.Get(1595431673));
                newContainer.SetAttribute(StringTable.Get(1595417269), StringTable.Get(1595430025));
                container = newContainer;
                parentNode.AppendChild(newContainer);
                // The new container is annotated here because ProcessNode has already finished its
                // walk.
                ProcessContainerNode(newContainer, false);
            }

            parentNode.RemoveChild(nodeWithFilenameRef);
            container.AppendChild(nodeWithFilenameRef);
        }
    }

    /// <summary>
    /// Moves the registered backbone leaves into a group per alias.
    /// </summary>
    private void HandleNameCaseMismatchedReferencesInLeaf()
    {
        for (int i = 0; i < errorNameCaseCandidates.Count; i++)
        {
            XmlNode linkWithSameName = errorNameCaseCandidates[i];
            // The temporary alias attributes set by CollectUndefinedLinksInCurrentLeaf are read
            // and then removed, so they do not appear in the output.
            string mindKey = XMLQuery.GetAttribute(linkWithSameName, StringTable.Get(1595430040));
            string caseFileName = XMLQuery.GetAttribute(linkWithSameName, StringTable.Get(1595430117));

            linkWithSameName.Attributes.RemoveNamedItem(StringTable.Get(1595430040));
            linkWithSameName.Attributes.RemoveNamedItem(StringTable.Get(1595430117));

            XmlNode correctiveQuery = linkWithSameName.ParentNode;
            // Alias groups are reused per parent by name, so leaves that share an alias are
            // gathered in one group whose display name is the alias value.
            XmlNode corrective = XMLQuery.GetSingleChildWithAttribute(correctiveQuery, StringTable.Get(1595432714), StringTable.Get(1595417269), mindKey);

            if (corrective == null)
            {
                XmlElement xcorrective = linkWithSameName.OwnerDocument.CreateElement(StringTable.Get(1595432714));
                xcorrective.SetAttribute(StringTable.Get(1595417269), mindKey);
                xcorrective.SetAttribute(StringTable.Get(1595423874), caseFileName);

                corrective = xcorrective;
                correctiveQuery.AppendChild(xcorrective);

                ProcessContainerNode(xcorrective, true);
            }

            correctiveQuery.RemoveChild(linkWithSameName);
            corrective.AppendChild(linkWithSameName);
        }
    }

    /// <summary>
    /// Sets the display name and language attributes of a node according to its type.
    /// </summary> 
    /// <param name="currentNode">The node.</param>
    /// <param name="nodeType">The type assigned to the node.</param>
    private void ApplySectionAttributes(System.Xml.XmlNode currentNode, string nodeType)
    {
        // The default type and one registration type get a display name from prepVal.SectionNames
        // by lowercased element name, falling back to the element name itself.
        if (TextOption.TextEquals(nodeType, StringTable.Get(1595419531)) || TextOption.TextEquals(nodeType, StringTable.Get(1595431099)))
        {
            string sectionName = currentNode.Name;
            string sectionKey = sectionName.ToLower().Trim();
            if (prepVal.SectionNames.ContainsKey(sectionKey))
            {
                sectionName = prepVal.SectionNames[sectionKey];
            }
            XMLQuery.SetAttribute(currentNode, StringTable.Get(1595423874), sectionName);
        }

        // For that registration type, the label is rebuilt from the looked-up language and country
        // names and the raw domain, replacing the label ProcessContainerNode built from codes;
        // unknown codes fall back to their raw values.
        if (TextOption.TextEquals(nodeType, StringTable.Get(1595431099)))
        {
            string sectionName = currentNode.Name;
            string sectionKey = sectionName.ToLower().Trim();
            if (prepVal.SectionNames.ContainsKey(sectionKey))
            {
                sectionName = prepVal.SectionNames[sectionKey];
            }
            XMLQuery.SetAttribute(currentNode, StringTable.Get(1595423874), sectionName);

            string language = XMLQuery.GetAttribute(currentNode, StringTable.Get(1595413167));
            string languageKey = language.ToLower().Trim();
            string languageName = language;
            if (prepVal.EuCountryLanguages.ContainsKey(languageKey))
            {
                languageName = prepVal.EuCountryLanguages[languageKey];
            }

            string country = XMLQuery.GetAttribute(currentNode, StringTable.Get(1595431064));
            string countryKey = country.ToLower().Trim();
            string countryName = country;
            if (prepVal.CountryNames.ContainsKey(countryKey))
            {
                countryName = prepVal.CountryNames[countryKey];
            }

            string domain = XMLQuery.GetAttribute(currentNode, StringTable.Get(1595413216));
            string label = StringTable.Get(1595418880) + languageName + StringTable.Get(1595420121) + countryName + StringTable.Get(1595420121) + domain + StringTable.Get(1595432606);
            XMLQuery.SetAttribute(currentNode, StringTable.Get(1595432746), label);
        }

        // Language elements get their display language from the same table, falling back to the
        // raw code.
        if (TextOption.TextEquals(nodeType, StringTable.Get(1595431005)))
        {
            string language = XMLQuery.GetAttribute(currentNode, StringTable.Get(1595413167));
            string languageKey = language.ToLower().Trim();
            string languageName = language;
            if (prepVal.EuCountryLanguages.ContainsKey(languageKey))
            {
                languageName = prepVal.EuCountryLanguages[languageKey];
            }
            XMLQuery.SetAttribute(currentNode, StringTable.Get(1595430995), languageName);
        }
    }

    /// <summary>
    /// Sets the identifier of a registration node that has a regional DTD entry.
    /// </summary>
    /// <param name="currentNode">The registration node.</param>
    private void ApplyRegionalDtd(System.Xml.XmlNode currentNode)
    {
        // Nothing happens unless the operation type itself is a key. Then the key made of the
        // type, a separator and the element name is looked up; when it is found, the node gets a
        // marker attribute and an id from the DTD name. That id is not wrapped in the prefix and
        // suffix used by ProcessContainerNode.
        string kindKey = operationType.ToLower().Trim();
        if (prepVal.RegionalDtds.ContainsKey(kindKey))
        {
            string nodeKey = kindKey + StringTable.Get(1595422447) + currentNode.Name.ToLower().Trim();
            if (prepVal.RegionalDtds.ContainsKey(nodeKey))
            {
                string dtdName = prepVal.RegionalDtds[nodeKey];
                dtdName = dtdName.Trim();
                XMLQuery.SetAttribute(currentNode, StringTable.Get(1595426328), StringTable.Get(1595419531));
                string nodeId = StringTable.Get(1595430071) + dtdName + StringTable.Get(1595432681);
                nodeId = nodeId.Trim().ToLower();
                XMLQuery.SetAttribute(currentNode, StringTable.Get(1595423835), nodeId);
            }
        }
    }

    /// <summary>
    /// Builds the path of a node from the document element down to the node.
    /// </summary>
    /// <param name="currentNode">The node.</param>
    /// <returns>The path of the node.</returns>
    private string GetSchemaPath(System.Xml.XmlNode currentNode)
    {
        // Collects the node and its ancestors up to the document element, then builds the path
        // from the root down, stopping at the first leaf element so that the leaf and anything
        // below it are left out. Each segment is the element name followed by its id attribute
        // when one is set. A root R with no id and a child S with id x give the prefix, R, the
        // separator and Sx.
        string schemaPath = string.Empty;
        System.Collections.Generic.List<XmlNode> ancestors = new System.Collections.Generic.List<XmlNode>();
        XmlNode walkNode = currentNode;
        while (walkNode != null)
        {
            ancestors.Add(walkNode);
            if (walkNode.Equals(walkNode.OwnerDocument.DocumentElement))
            {
                break;
            }
            walkNode = walkNode.ParentNode;
        }

        int segmentCount = 0;
        int i = ancestors.Count - 1;
        while (i >= 0)
        {
            walkNode = ancestors[i];
            if (TextOption.TextEquals(walkNode.Name, StringTable.Get(1595418675)))
            {
                break;
            }

            string segment = walkNode.Name;
            string nodeId = XMLQuery.GetAttribute(walkNode, StringTable.Get(1595423835));
            if (!TextOption.IsEmpty(nodeId))
            {
                segment = segment.Trim() + nodeId.Trim();
            }

            if (segmentCount == 0)
            {
                schemaPath = StringTable.Get(1595423997) + segment;
            }
            else
            {
                schemaPath = schemaPath + StringTable.Get(1595420113) + segment;
            }
            ++segmentCount;
            --i;
        }

        string returnValue = schemaPath;
        return returnValue;
    }

    /// <summary>
    /// Drops references only; the containers stay attached to the datastore documents.
    /// </summary>
    public void Dispose()
    {
        SetBackbonePath(null);
        SetLeafPath(null);
        SetLeafFolder(null);
        SetSourceFolder(null);
        SetSequenceName(null);
        SetContentKind(null);
        SetBackboneDocument(null);
        SetRegistryDocument(null);
        ectdQuery = null;
        operationCandidates = null;
        operationMap = null;
        prepVal = null;
        errorUndefinedCandidates = null;
        errorNameCaseCandidates = null;
        Module1Container = null;
        ModuleContainer = null;
        SDTMContainer = null;

        GC.SuppressFinalize(this);
    }
    #endregion
}
