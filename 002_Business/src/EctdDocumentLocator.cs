/*
 * Sorts the other numbered sequence folders of one eCTD application into those below and above the
 * current sequence number, then answers lookups against their XML documents. Documents are loaded
 * on demand by LoadDocument and cached by path key, with failures cached as null, so each file is
 * parsed at most once per instance. Per-document ID and href maps are built by BuildDocumentMaps
 * on first use. Hrefs are split into a sequence folder and an ID by GetSequenceAndIDFromHref
 * before any node lookup. The loadEncoded flag picks either the sequence's index.xml or its
 * regional document.
 */
using System.Collections.Generic;
using System.Xml;

using Prototype.Business.Model.Lib;

/// <summary>
/// Locates the sequence documents of an eCTD application and the entries they contain.
/// </summary>
internal sealed class EctdDocumentLocator
{
    /// <summary>
    /// Runner that supplies sequenceInfo (application folder, sequence folder, sequence number,
    /// application region) and the submission frame used to find the regional file path.
    /// </summary>
    SequenceRunner context;
    /// <summary>
    /// Helper used to list the four-digit sequence folders and to test whether a string is a
    /// four-digit sequence.
    /// </summary>
    private Prototype.Business.Model.Lib.eCTDQuery eCTDQuery = null;
    private bool loadEncodedDocuments = false;
    /// <summary>
    /// Trimmed application folder, used as a prefix in ClassifyPath.
    /// </summary>
    private string appFolder;
    /// <summary>
    /// Trimmed current sequence folder, tested before appFolder in ClassifyPath.
    /// </summary>
    private string sequenceFolder;
    /// <summary>
    /// Parsed documents keyed by PathOptions.GetPathKey of the full file path; a null value records
    /// a missing or unparsable file so it is not read again.
    /// </summary>
    private Dictionary<string, System.Xml.XmlDocument> xmlCache = null;
    /// <summary>
    /// Folder names, not full paths, of sequences numbered below the current one, kept in the order
    /// the folder listing returned them; several searches treat the last entry as the latest
    /// earlier sequence.
    /// </summary>
    private List<string> lowSequenceXMLs = null;
    /// <summary>
    /// Folder names of sequences numbered above the current one; GetFirstHigherDocument takes the
    /// first entry.
    /// </summary>
    private List<string> highSequenceXMLs = null;
    /// <summary>
    /// Keyed by the document object itself, which XmlDocument compares by reference, so it only
    /// works with documents taken from xmlCache; maps each ID attribute to the first node carrying
    /// it.
    /// </summary>
    private Dictionary<System.Xml.XmlDocument, Dictionary<string, XmlNode>> xmlToIDMap = null;
    /// <summary>
    /// Per document, maps each lowercased and trimmed href to the type attribute value of the first
    /// node that carried it.
    /// </summary>
    private Dictionary<System.Xml.XmlDocument, Dictionary<string, string>> xmlToHrefMap = null;
    /// <summary>
    /// Tail of the current submission's regional file path, computed once and then reused for every
    /// sequence.
    /// </summary>
    private string defaultRegionalPath = null;

    /// <summary>
    /// Builds all maps empty and sorts the sequence folders at once, so the low and high lists are
    /// ready before any query.
    /// </summary>
    public EctdDocumentLocator(SequenceRunner _context)
    {
        context = _context;

        eCTDQuery = new Prototype.Business.Model.Lib.eCTDQuery();

        xmlCache = new Dictionary<string, XmlDocument>();
        lowSequenceXMLs = new List<string>();
        highSequenceXMLs = new List<string>();

        xmlToIDMap = new Dictionary<System.Xml.XmlDocument, Dictionary<string, XmlNode>>();
        xmlToHrefMap = new Dictionary<System.Xml.XmlDocument, Dictionary<string, string>>();

        // Both folders are trimmed the same way ClassifyPath trims its input, so the StartsWith
        // prefix tests compare like with like.
        appFolder = Prototype.Business.Model.Lib.PathOptions.PathTrim(context.sequenceInfo.applicationFolder);
        this.sequenceFolder = Prototype.Business.Model.Lib.PathOptions.PathTrim(context.sequenceInfo.sequenceFolder);

        ProcessSequenceXMLforLeafs();
    }

    /// <summary>
    /// Verify and sort XML files in the application folder
    /// </summary>   
    private void ProcessSequenceXMLforLeafs()
    {
        // int.Parse throws FormatException when the current sequence number is not numeric, so the
        // constructor fails instead of producing empty lists.
        int sequenceNum = int.Parse(context.sequenceInfo.sequenceNum);

        List<string> folders = eCTDQuery.Get4DigitSequenceFolders(context.sequenceInfo.applicationFolder);

        for (int i = 0; i < folders.Count; i++)
        {
            string folder = folders[i];

            // Each folder name is read as a number, e.g. "0003" becomes 3. With current 3 and
            // folders 0000 to 0005, the low list gets 0000, 0001 and 0002 and the high list 0004
            // and 0005; the folder equal to the current number goes into neither.
            int n = int.Parse(folder);

            if (n < sequenceNum)
            {
                lowSequenceXMLs.Add(folder);
            }
            else if (n > sequenceNum)
            {
                highSequenceXMLs.Add(folder);
            }
        }

    }//End method

    /// <summary>
    /// Get the node referenced by a href from the application folder
    /// </summary> 
    public int FindRegionalNode(bool loadEncoded, string href, ref System.Xml.XmlNode leaf, ref string xmlLocation)
    {
        // Returns -1 when the href cannot be resolved, 0 when it resolves but the document is
        // missing or has no node with that ID, and 1 when found; xmlLocation then holds the
        // sequence folder name, not a full path.
        leaf = null;
        xmlLocation = null;

        string XMLPath = null;
        string id = null;

        if (GetSequenceAndIDFromHref(href, loadEncoded, out XMLPath, out id))
        {
            System.Xml.XmlDocument doc = LoadDocument(XMLPath, loadEncoded);

            if (doc != null)
            {
                // Both maps are built together, so checking the ID map alone is enough to know the
                // href map exists too.
                if (!xmlToIDMap.ContainsKey(doc))
                {
                    BuildDocumentMaps(doc);
                }

                Dictionary<string, System.Xml.XmlNode> idMapforDoc = xmlToIDMap[doc];

                if (idMapforDoc.ContainsKey(id))
                {
                    leaf = idMapforDoc[id];
                    xmlLocation = XMLPath;
                    return 1;
                }
            }
        }
        else
        {
            // Could not proceed to process this leaf! 

            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Checks if a href is already used in the earlier sequence XMLs
    /// </summary> 
    public bool HasEntryInSequence(bool loadEncoded, string href, out string message)
    {
        // Stays true unless an earlier sequence already lists the href; only the first matching
        // sequence in list order is reported.
        bool isValid = true;

        // Normalised the same way BuildDocumentMaps stores its keys (lowercased, trimmed), so
        // lookups in the href map match.
        href = href.Trim().ToLower();

        message = string.Empty;

        for (int i = 0; i < lowSequenceXMLs.Count; i++)
        {
            string XMLPath = lowSequenceXMLs[i];

            System.Xml.XmlDocument doc = LoadDocument(XMLPath, loadEncoded);

            if (doc != null)
            {
                if (!xmlToHrefMap.ContainsKey(doc))
                {
                    BuildDocumentMaps(doc);
                }

                Dictionary<string, string> hrefMapForDoc = xmlToHrefMap[doc];

                if (hrefMapForDoc.ContainsKey(href))
                {
                    string nodeType = hrefMapForDoc[href];

                    // The message wording depends on whether the stored node type is "file" or the
                    // other accepted type; both name the sequence folder where the href was found.
                    if (TextOption.TextEquals(nodeType, "file"))
                    {
                        message = StringTable.zd(1595443684) + XMLPath + StringTable.zd(1595443591);
                    }
                    else
                    {
                        message = StringTable.zd(1595443599) + XMLPath + StringTable.zd(1595443591);
                    }

                    isValid = false;

                    break;
                }
            }

        }//end for            

        return isValid;

    }//End method

    /// <summary>
    /// Accepts the href only if rebuilding it from the extracted sequence folder and ID gives back
    /// exactly the same string. Any exception, for instance from a short or null href, is swallowed
    /// and yields false, which callers report as -1.
    /// </summary>
    private bool GetSequenceAndIDFromHref(string href, bool loadEncoded, out string xmlSequence, out string id)
    {
        bool check = false;

        xmlSequence = null;
        id = null;

        try
        {
            // The ID is the text after the last separator; a separator at position 0 or none at
            // all leaves check false.
            int index = href.LastIndexOf(StringTable.zd(1595425152));

            if (index > 0)
            {
                string idTemp = href.Substring(index + 1);

                string buffer = href.Replace('\\', '/');

                // Leading "../" segments are removed, then dots and slashes are trimmed from both
                // ends so the first four characters should be the sequence folder, e.g.
                // "../0002/..." gives "0002/...". Substring throws when fewer than four characters
                // remain, and the catch below turns that into false.
                buffer = href.Replace("../", string.Empty);

                buffer = buffer.Trim(new char[] { '.' });

                buffer = buffer.Trim(new char[] { '/' });

                string processedXMLSequence = buffer.Substring(0, 4);

                bool isSequenceFolder = eCTDQuery.Is4DigitSequence(processedXMLSequence);

                if (isSequenceFolder)
                {
                    // Expected form of an index-document href for this sequence and ID.
                    string actualRegion = "../" + processedXMLSequence + StringTable.zd(1595417236) + idTemp;

                    if (loadEncoded)
                    {
                        // For the regional document the expected href also contains the
                        // application region in lowercase, and the file name is
                        // "<region>-regional.xml".
                        string region = context.sequenceInfo.appRecord.Region.ToLower();

                        // Build the regional file name
                        string correctRegion = region + "-regional.xml";

                        actualRegion = StringTable.zd(1595431694) + processedXMLSequence + StringTable.zd(1595443625) + region + StringTable.zd(1595420113) + correctRegion + StringTable.zd(1595425152) + idTemp;
                    }

                    // The comparison is case-sensitive, so an href that differs from the rebuilt
                    // form only in letter case is rejected.
                    if (TextOption.TextEqualsWithCase(actualRegion, href))
                    {
                        id = idTemp;

                        xmlSequence = processedXMLSequence;

                        check = true;
                    }
                }

            }//end if

        }//end try
        catch (System.Exception)
        {

        }

        return check;
    }//End method

    /// <summary>
    /// Get XMLDocument from a location
    /// </summary>
    public System.Xml.XmlDocument LoadDocument(string pathOrSequence, bool loadEncoded)
    {
        // pathOrSequence is normally a sequence folder name; GetCompletePath prefixes the
        // application folder and appends either index.xml or the regional file tail.
        string XMLPath = GetCompletePath(pathOrSequence, loadEncoded);

        string XMLKey = Prototype.Business.Model.Lib.PathOptions.GetPathKey(XMLPath);

        if (!xmlCache.ContainsKey(XMLKey))
        {
            if (Prototype.Business.Model.Lib.FileSystemOptions.VerifyFileExists(XMLPath))
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

                try
                {
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched while loading.
                    doc.XmlResolver = null;
                    doc.Load(XMLPath);
                }
                catch (System.Exception)
                {
                    // A file that exists but fails to parse is cached as null, just like a missing
                    // file, so callers must handle a null document.
                    doc = null;
                }

                xmlCache.Add(XMLKey, doc);
            }
            else
            {
                xmlCache.Add(XMLKey, null);
            }

        }

        // After the block above the key is always present, so this lookup cannot fail.
        System.Xml.XmlDocument docTemp = xmlCache[XMLKey];

        return docTemp;
    }//End method

    /// <summary>
    /// Get complete Path from sequence or path
    /// </summary>
    private string GetCompletePath(string pathOrSequence, bool loadEncoded)
    {
        string computedPath = string.Empty;

        string ipath = Prototype.Business.Model.Lib.PathOptions.Combine(context.sequenceInfo.applicationFolder, pathOrSequence);

        if (loadEncoded)
        {

            // Computed on the first encoded call only; every sequence then uses the same relative
            // regional path as the current submission.
            if (TextOption.IsEmpty(defaultRegionalPath))
            {
                string regionalFile = context.GetSubmissionFrame().Submission.GetRegionalFilePath();

                // The tail starts at the last occurrence of the table marker; if the marker is
                // absent LastIndexOf gives -1 and Substring throws ArgumentOutOfRangeException.
                int index = regionalFile.LastIndexOf(StringTable.zd(1595443540));

                defaultRegionalPath = regionalFile.Substring(index);
            }

            computedPath = Prototype.Business.Model.Lib.PathOptions.Combine(ipath, defaultRegionalPath);
        }
        else
        {
            computedPath = Prototype.Business.Model.Lib.PathOptions.Combine(ipath, "index.xml");
        }


        return computedPath;
    }


    /// <summary>
    /// Build documents map
    /// </summary>
    private void BuildDocumentMaps(System.Xml.XmlDocument doc)
    {
        // Fills both maps for one document in a single pass over its leaf-like nodes.
        Dictionary<string, System.Xml.XmlNode> idMap = new Dictionary<string, System.Xml.XmlNode>();

        Dictionary<string, string> hrefMap = new Dictionary<string, string>();

        // Dictionary.Add throws on a document that is already mapped, which is why every caller
        // checks ContainsKey first.
        xmlToIDMap.Add(doc, idMap);

        xmlToHrefMap.Add(doc, hrefMap);

        // Selects ectd leaf, to-be-determined and placeholder elements anywhere in the document.
        System.Xml.XmlNodeList nodes = Prototype.Business.Model.Lib.XMLQuery.XSelectNodes(doc, "//ectd:leaf|//ectd:to-be-determined|//ectd:placeholder");

        for (int i = 0; i < nodes.Count; i++)
        {
            XmlNode theNode = nodes[i];

            string id = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(theNode, "ID");

            string theNodeType = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(theNode, StringTable.zd(1595419064));

            // Only nodes whose type is "file" or the second accepted type get an href entry; every
            // selected node can still get an ID entry.
            bool isValidType = TextOption.TextEquals(theNodeType, "file") || TextOption.TextEquals(theNodeType, StringTable.zd(1595418969));

            if (isValidType)
            {
                string href = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(theNode, "href");

                if (!TextOption.IsEmpty(href))
                {
                    href = href.ToLower().Trim();

                    // For a duplicated href the first node's type is kept and later ones are
                    // ignored.
                    if (!hrefMap.ContainsKey(href))
                    {
                        hrefMap.Add(href, theNodeType);
                    }

                }//End if 
            }

            // The first node with a given ID wins, matching what FindRegionalNode and
            // GetLeafNodeFromHref return.
            if (!idMap.ContainsKey(id))
            {
                idMap.Add(id, theNode);
            }

        }//end for
    }//End method  

    /// <summary>
    /// Gets the document from the latest earlier sequence, plus the sequence of the document
    /// </summary>
    public System.Xml.XmlDocument GetLatestLowerDocument(bool loadEncoded, out string sequence)
    {
        System.Xml.XmlDocument doc = null;

        sequence = null;

        // With no earlier sequences both the document and the sequence stay null; otherwise the
        // last low entry is taken as the latest earlier sequence.
        bool hasMoreXMLFiles = (lowSequenceXMLs.Count > 0);

        if (hasMoreXMLFiles)
        {
            sequence = lowSequenceXMLs[lowSequenceXMLs.Count - 1];

            doc = LoadDocument(sequence, loadEncoded);
        }

        return doc;
    }//End method

    /// <summary>
    /// Gets the document from the first later sequence, plus the sequence of the document
    /// </summary>
    public System.Xml.XmlDocument GetFirstHigherDocument(bool loadEncoded, out string sequence)
    {
        System.Xml.XmlDocument doc = null;

        sequence = null;

        // With no later sequences both outputs stay null; otherwise the first high entry is used.
        bool hasMoreXMLFiles = (highSequenceXMLs.Count > 0);

        if (hasMoreXMLFiles)
        {
            sequence = highSequenceXMLs[0];

            doc = LoadDocument(sequence, loadEncoded);
        }

        return doc;
    }//End method

    /// <summary>
    /// Finds the earlier sequence whose document holds the given text
    /// </summary>
    public bool FindSequenceByLeafTitle(string leafTitle, out string sequence)
    {
        bool isValid = false;

        // Always reads the regional document of each earlier sequence.
        bool loadEncodedXML = true;

        sequence = null;

        for (int i = 0; i < lowSequenceXMLs.Count; ++i)
        {
            string XMLPath = lowSequenceXMLs[i];

            System.Xml.XmlDocument doc = LoadDocument(XMLPath, loadEncodedXML);

            if (doc != null)
            {
                // Descends four single children from the root to reach the title node; a missing
                // title leaves leafText null for the comparison below.
                System.Xml.XmlNode np = XMLQuery.GetSingleChild(doc.DocumentElement, StringTable.zd(1595433251));

                System.Xml.XmlNode npx = XMLQuery.GetSingleChild(np, StringTable.zd(1595443523));

                System.Xml.XmlNode npDetails = XMLQuery.GetSingleChild(npx, StringTable.zd(1595427118));

                System.Xml.XmlNode npTitle = XMLQuery.GetSingleChild(npDetails, StringTable.zd(1595437704));

                string leafText = null;

                if (npTitle != null)
                {
                    leafText = npTitle.InnerText;
                }

                // Sequences are tried in list order and the first whose title text matches wins.
                bool textsEqual = TextOption.TextEquals(leafTitle, leafText);

                if (textsEqual)
                {
                    sequence = XMLPath;

                    isValid = true;

                    break;
                }
            }

        }//end for

        return isValid;
    }//End method

    /// <summary>
    /// Searches the earlier sequences, latest first, for an entry with the given value and context
    /// </summary>
    public bool FindLatestMatchingEntry(string expectedValue, string expectedContext, out string sequence, out string contextRef)
    {
        bool found = false;

        bool loadEncodedXML = true;

        sequence = null;

        contextRef = null;

        // Walks earlier sequences from the last entry back to the first.
        for (int i = lowSequenceXMLs.Count - 1; i >= 0; --i)
        {
            string XMLPath = lowSequenceXMLs[i];

            // Set on every pass, so when nothing matches the out value holds the last sequence
            // visited (the first list entry), or null if the list is empty.
            sequence = XMLPath;

            XmlDocument doc = LoadDocument(XMLPath, loadEncodedXML);

            string XMLType = (doc != null) ? XMLQuery.GetAttribute(doc.DocumentElement, StringTable.zd(1595437837)) : null;

            // Documents whose type attribute equals one table value, and missing documents, are
            // skipped.
            bool isSearchable = doc != null && XMLType != StringTable.zd(1595452192);

            if (isSearchable)
            {
                XmlNodeList nodes = doc.SelectNodes(StringTable.zd(1595428006));

                string contentValue = string.Empty;

                string contentContext = string.Empty;

                // Only the first node whose flag attribute reads as true is used; its value comes
                // from one child path and its context from an attribute on a sibling child. If no
                // node is flagged both stay empty strings.
                for (int j = 0; j < nodes.Count; j++)
                {
                    XmlNode node = nodes[j];

                    string flagText = XMLQuery.GetAttribute(node, StringTable.zd(1595427914));

                    bool isFlagged = TextOption.GetBoolFromString(flagText);

                    if (isFlagged)
                    {
                        node = XMLQuery.GetSingleChild(node, StringTable.zd(1595443581));

                        node = XMLQuery.GetSingleChild(node, StringTable.zd(1595443486));

                        contentValue = node.InnerText;

                        node = nodes[j];

                        node = XMLQuery.GetSingleChild(node, StringTable.zd(1595443581));

                        node = XMLQuery.GetSingleChild(node, StringTable.zd(1595437704));

                        contentContext = XMLQuery.GetAttribute(node, StringTable.zd(1595428232));

                        break;

                    }//end if

                }//end for

                // Ordinal string equality; empty expected values match a document with no flagged
                // node.
                bool valuesMatch = expectedValue == contentValue && expectedContext == contentContext;

                if (valuesMatch)
                {
                    // A value match only counts when the expected context is one of three fixed
                    // table values; for any other context the loop runs on and the method returns
                    // false.
                    bool isKnownContext = expectedContext == StringTable.zd(1595443506) || expectedContext == StringTable.zd(1595443516) || expectedContext == StringTable.zd(1595443502);

                    if (isKnownContext)
                    {
                        sequence = XMLPath;

                        contextRef = contentContext;

                        found = true;

                        break;
                    }
                }

            }

        }//end for

        return found;
    }//End method

    /// <summary>
    /// Searches the earlier sequences, latest first, for an entry with the given value and another version
    /// </summary>
    public bool FindOtherVersionEntry(string expectedValue, string version, out string sequence, out string foundVersion)
    {
        bool found = false;

        bool loadEncodedXML = true;

        sequence = null;

        foundVersion = null;

        for (int i = lowSequenceXMLs.Count - 1; i >= 0; --i)
        {
            string XMLPath = lowSequenceXMLs[i];

            // As in FindLatestMatchingEntry, this holds the last sequence visited when nothing
            // matches.
            sequence = XMLPath;

            XmlDocument doc = LoadDocument(XMLPath, loadEncodedXML);

            string XMLType = (doc != null) ? XMLQuery.GetAttribute(doc.DocumentElement, StringTable.zd(1595437837)) : null;

            bool isSearchable = doc != null && XMLType != StringTable.zd(1595452192);

            if (isSearchable)
            {
                XmlNodeList nodes = doc.SelectNodes(StringTable.zd(1595428006));

                string contentValue = string.Empty;

                string contentVersion = string.Empty;

                for (int j = 0; j < nodes.Count; j++)
                {
                    XmlNode node = nodes[j];

                    string flagText = XMLQuery.GetAttribute(node, StringTable.zd(1595427914));

                    bool isFlagged = TextOption.GetBoolFromString(flagText);

                    if (isFlagged)
                    {
                        node = XMLQuery.GetSingleChild(node, StringTable.zd(1595443581));

                        node = XMLQuery.GetSingleChild(node, StringTable.zd(1595443486));

                        contentValue = node.InnerText;

                        // The version is read from the same node as the value.
                        contentVersion = XMLQuery.GetAttribute(node, StringTable.zd(1595428246));

                        break;

                    }//end if

                }//end for

                // A hit needs an equal value but a different version, e.g. value "X" with version
                // "2" found while "1" was expected.
                bool isOtherVersion = expectedValue == contentValue && version != contentVersion;

                if (isOtherVersion)
                {
                    sequence = XMLPath;

                    foundVersion = contentVersion;

                    found = true;

                    break;
                }

            }

        }//end for

        return found;
    }//End method

    /// <summary>
    /// Searches the earlier sequences for the lowest one holding an entry with the given value
    /// </summary>
    public bool FindHighestSequenceMatch(string expectedValue, string defaultSequence, string reference, out string sequence, out string version)
    {
        bool found = false;

        bool loadEncodedXML = true;

        sequence = null;

        version = null;

        // With no earlier sequences the loop runs once over defaultSequence.
        int sequenceToProcess = lowSequenceXMLs.Count > 0 ? lowSequenceXMLs.Count : 1;

        // Starts at the latest candidate so the comparison below has a base value.
        sequence = (lowSequenceXMLs.Count > 0) ? lowSequenceXMLs[sequenceToProcess - 1] : defaultSequence;

        for (int i = sequenceToProcess - 1; i >= 0; --i)
        {
            string XMLPath = (lowSequenceXMLs.Count > 0) ? lowSequenceXMLs[i] : defaultSequence;

            XmlDocument doc = LoadDocument(XMLPath, loadEncodedXML);

            string XMLType = (doc != null) ? XMLQuery.GetAttribute(doc.DocumentElement, StringTable.zd(1595437837)) : null;

            bool isSearchable = doc != null && XMLType != StringTable.zd(1595452192);

            if (isSearchable)
            {
                XmlNodeList nodes = doc.SelectNodes(StringTable.zd(1595428006));

                string contentValue = string.Empty;

                string contentVersion = string.Empty;

                for (int j = 0; j < nodes.Count; j++)
                {
                    XmlNode node = nodes[j];

                    string flagText = XMLQuery.GetAttribute(node, StringTable.zd(1595427914));

                    bool isFlagged = TextOption.GetBoolFromString(flagText);

                    if (isFlagged)
                    {
                        node = XMLQuery.GetSingleChild(node, StringTable.zd(1595443581));

                        node = XMLQuery.GetSingleChild(node, StringTable.zd(1595443486));

                        contentValue = node.InnerText;

                        contentVersion = XMLQuery.GetAttribute(node, StringTable.zd(1595428246));

                        break;

                    }//end if

                }//end for

                if (expectedValue == contentValue)
                {
                    // The loop moves downward and sequence only ever takes the visited folder, so
                    // every match passes and the last match wins. With low 0000, 0001, 0002 and
                    // matches in 0002 and 0001, sequence becomes 0002 and then 0001. If nothing
                    // matches, sequence keeps its starting value and found stays false.
                    if (System.Convert.ToInt32(sequence) >= System.Convert.ToInt32(XMLPath))
                    {
                        sequence = XMLPath;

                        version = contentVersion;

                        found = true;
                    }
                }

            }

        }//end for

        return found;
    }//End method

    /// <summary>
    /// Validates the file referenced by a href and reads its value
    /// </summary>
    public int ValidateSequenceFile(string fileName, string href, out string message, out string sequence, out string value)
    {
        System.Xml.XmlNode leaf = null;

        string leafSequence = null;

        value = null;

        sequence = null;

        message = string.Empty;

        string relativePath = string.Empty;

        // Result codes: -1 href not resolvable, 0 no node with that ID, 2 node has no file
        // attribute or the file is missing, 3 loading or reading the file threw, 4 unrecognised
        // document type, 1 value read.
        int result = GetLeafNodeFromHref(href, ref leaf, out leafSequence);

        if (result == 1)
        {
            // Preset to 2 so that any early exit below reports a missing file.
            result = 2;

            string leafFile = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));

            if (!TextOption.IsEmpty(leafFile))
            {
                // The leaf's file attribute is taken relative to the leaf's own sequence folder,
                // not the current one.
                string fullPath = PathOptions.Combine(context.sequenceInfo.applicationFolder, leafSequence, leafFile);

                relativePath = PathOptions.Combine(leafSequence, leafFile);

                sequence = leafSequence;

                if (FileSystemOptions.VerifyFileExists(fullPath))
                {
                    try
                    {
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

                        doc.XmlResolver = null;
                        doc.Load(fullPath);

                        string docType = XMLQuery.GetAttribute(doc.DocumentElement, StringTable.zd(1595437837));

                        // Each of the two accepted document types keeps its value under a
                        // different pair of nested elements; the value is the trimmed inner text.
                        if (TextOption.TextEquals(docType, StringTable.zd(1595431558)))
                        {
                            XmlNode parentNode = XMLQuery.GetSingleChild(doc.DocumentElement, StringTable.zd(1595427831));

                            XmlNode valueNode = XMLQuery.GetSingleChild(parentNode, StringTable.zd(1595427821));

                            value = valueNode.InnerText.Trim();

                            result = 1;
                        }
                        else if (TextOption.TextEquals(docType, StringTable.zd(1595431564)))
                        {
                            XmlNode parentNode = XMLQuery.GetSingleChild(doc.DocumentElement, StringTable.zd(1595431524));

                            XmlNode valueNode = XMLQuery.GetSingleChild(parentNode, StringTable.zd(1595443928));

                            value = valueNode.InnerText.Trim();

                            result = 1;
                        }
                        else
                        {
                            result = 4;
                        }
                    }
                    catch
                    {
                        result = 3;
                    }
                }
            }
        }

        // Result 1 leaves the message empty; codes -1, 0 and 2 name the href, while 3 and 4 name
        // the relative file path.
        if (result == -1)
        {
            message = StringTable.zd(1595443915) + href + StringTable.zd(1595443591);
        }
        else if (result == 0)
        {
            message = StringTable.zd(1595443875) + href + StringTable.zd(1595443591);
        }
        else if (result == 2)
        {
            message = StringTable.zd(1595443721) + href + StringTable.zd(1595443591);
        }
        else if (result == 3)
        {
            message = StringTable.zd(1595444116) + relativePath + StringTable.zd(1595443591);
        }
        else if (result == 4)
        {
            message = StringTable.zd(1595444084) + relativePath + StringTable.zd(1595443591);
        }

        return result;
    }//End method

    /// <summary>
    /// Checks that the file referenced by a href does not also exist in a sequence in between
    /// </summary>
    public int CheckSequenceGap(string fileName, string href, out string message)
    {
        System.Xml.XmlNode leaf = null;

        string leafSequence = null;

        message = string.Empty;

        // Shares the result codes -1, 0 and 2 with ValidateSequenceFile; 1 means no gap conflict
        // and 3 means the file also appears in an intermediate sequence.
        int result = GetLeafNodeFromHref(href, ref leaf, out leafSequence);

        if (result == 1)
        {
            result = 2;

            string leafFile = XMLQuery.GetAttribute(leaf, StringTable.zd(1595419048));

            if (!TextOption.IsEmpty(leafFile))
            {
                string fullPath = PathOptions.Combine(context.sequenceInfo.applicationFolder, leafSequence, leafFile);

                if (FileSystemOptions.VerifyFileExists(fullPath))
                {
                    int foundSequence = TextOption.GetIntFromText(leafSequence);

                    int currentSequence = TextOption.GetIntFromText(context.sequenceInfo.sequenceNum);

                    // Once the file exists the result is 1; when the leaf's sequence is above the
                    // current one no further check is made.
                    result = 1;

                    if (foundSequence <= currentSequence)
                    {
                        // Checks every sequence number strictly between the two, highest first;
                        // with current 5 and found 2 it tries 4 and then 3. The number is
                        // formatted with a table format string to form the folder name.
                        for (int k = currentSequence - 1; k >= foundSequence + 1; k--)
                        {
                            string sequenceName = k.ToString(StringTable.zd(1595442380));

                            string leafPath = PathOptions.Combine(context.sequenceInfo.applicationFolder, sequenceName, leafFile);

                            string namedPath = PathOptions.Combine(context.sequenceInfo.applicationFolder, sequenceName, fileName);

                            // A hit under either the leaf's relative path or the given file name
                            // counts, and only the first (highest) such sequence is reported.
                            if (FileSystemOptions.VerifyFileExists(leafPath) || FileSystemOptions.VerifyFileExists(namedPath))
                            {
                                message = StringTable.zd(1595442427) + sequenceName + StringTable.zd(1595442367) + href + StringTable.zd(1595443591);

                                result = 3;

                                break;
                            }
                        }//end for
                    }
                }
            }
        }

        if (result == -1)
        {
            message = StringTable.zd(1595442262) + href + StringTable.zd(1595443591);
        }
        else if (result == 0)
        {
            message = StringTable.zd(1595442302) + href + StringTable.zd(1595443591);
        }
        else if (result == 2)
        {
            message = StringTable.zd(1595442228) + href + StringTable.zd(1595443591);
        }

        return result;
    }//End method

    /// <summary>
    /// Get the node referenced by a href from the index documents
    /// </summary>
    private int GetLeafNodeFromHref(string href, ref System.Xml.XmlNode leaf, out string sequence)
    {
        // Always resolves against the index document, not the regional one.
        bool loadEncoded = false;

        leaf = null;

        sequence = null;

        string XMLPath = null;
        string id = null;

        if (!GetSequenceAndIDFromHref(href, loadEncoded, out XMLPath, out id))
        {
            return -1;
        }

        // Set before loading, so callers get the sequence folder even when the result is 0.
        sequence = XMLPath;

        System.Xml.XmlDocument doc = LoadDocument(XMLPath, loadEncoded);

        int result = 0;

        if (doc != null)
        {
            if (!xmlToIDMap.ContainsKey(doc))
            {
                BuildDocumentMaps(doc);
            }

            Dictionary<string, System.Xml.XmlNode> idMapforDoc = xmlToIDMap[doc];

            if (idMapforDoc.ContainsKey(id))
            {
                leaf = idMapforDoc[id];
                result = 1;
            }
        }

        return result;
    }//End method

    /// <summary>
    /// Tells whether a path lies in the sequence folder (0), the application folder (1) or elsewhere (2)
    /// </summary>
    public int ClassifyPath(string path)
    {
        int pathKind = 0;

        // Paths containing a certain table marker are made canonical first so the prefix tests see
        // a resolved path.
        if (path.Contains(StringTable.zd(1595454227)))
        {
            path = PathOptions.GetCanonicalPath(path);
        }

        path = PathOptions.PathTrim(path);

        // The sequence folder test comes first, so a path under both prefixes is classified 0.
        // StartsWith here is case-sensitive.
        if (!path.StartsWith(sequenceFolder))
        {
            if (path.StartsWith(appFolder))
            {
                pathKind = 1;
            }
            else
            {
                pathKind = 2;
            }
        }

        return pathKind;
    }//End method

    /// <summary>
    /// Looks in each earlier sequence's regional document for the node found by the table query
    /// plus leafId, and returns true when one of its named children has an href containing the
    /// given href, comparing in lowercase. A null or empty href matches any non-empty child href.
    /// The search stops at the first hit.
    /// </summary>
    public bool ContainsLeafHref(string leafId, string href)
    {
        bool hrefExists = false;

        bool loadEncodedXML = true;

        if (href != null)
        {
            href = href.ToLower().Trim();
        }

        for (int i = 0; i < lowSequenceXMLs.Count; ++i)
        {
            string XMLPath = lowSequenceXMLs[i];

            XmlDocument doc = LoadDocument(XMLPath, loadEncodedXML);

            if (doc != null)
            {
                // leafId is appended directly to the query string, so it must already be in a form
                // the query accepts.
                XmlNode node = XMLQuery.XSelectSingleNode(doc, StringTable.zd(1595423997) + leafId);

                List<XmlNode> bundleHrefNodes = XMLQuery.GetMultipleChildren(node, StringTable.zd(1595418675));

                for (int j = 0; j < bundleHrefNodes.Count; ++j)
                {
                    XmlNode theNode = bundleHrefNodes[j];

                    string localHref = XMLQuery.GetEctdLeafHref(theNode);

                    if (!TextOption.IsEmpty(localHref))
                    {
                        if (!TextOption.IsEmpty(href))
                        {
                            if (localHref.ToLower().Contains(href))
                            {
                                hrefExists = true;
                                break;
                            }
                        }
                        else
                        {
                            hrefExists = true;
                            break;
                        }//End if

                    }//End if

                }//end for

            }//End if

            if (hrefExists)
            {
                break;
            }

        }//end for

        return hrefExists;

    }//End method

    public string ReadRegionAttribute(string path)
    {
        string result = null;

        // path is passed to LoadDocument, so it is a sequence folder relative to the application
        // folder and the regional document is read.
        System.Xml.XmlDocument doc = LoadDocument(path, true);

        if (doc != null)
        {
            System.Xml.XmlNode node = XMLQuery.XSelectSingleNode(doc, StringTable.zd(1595442675));

            if (node != null)
            {
                // Stays null when the document or the selected node is missing.
                result = XMLQuery.GetAttribute(node, StringTable.zd(1595437661));
            }
        }

        return result;

    }
}
