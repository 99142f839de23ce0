/*
 * Builds the table-of-contents XML for an eCTD submission from its sequence folders and writes the
 * result into the request's response. A DatastoreManager made for each request holds the shared
 * state: the list of sequence keys still to read, the stored record document, the template
 * document that backbones are merged into, and the component node index. GetCVTOC lists the
 * sequence folders and lets ReadCVSubFolders reuse a stored TOC when the stored sequences match
 * the start of that list. It then reads and merges each remaining backbone in order before filling
 * the response. GetCVTOC and GetCVSequenceViewTOC both dispose the DatastoreManager when they
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.DirectoryServices;
using System.IO;
using System.Xml;
using Prototype.Business.Controller;
using Prototype.Business.GlobalSettings;
using Prototype.Business.Model;
using Prototype.Business.Model.Data;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Validate;
using Prototype.Business.Model.Transport;
using Prototype.Business.Util;

namespace Prototype.Business.CV
{
    public class CVManager : IDisposable
    {
        /// <summary>
        /// Backing field for the mData property, which every method uses to reach the request, the
        /// sequence info and the documents.
        /// </summary>
        private DatastoreManager _data                  = null;
        /// <summary>
        /// Holds the string returned by GetBackboneXml for the current sequence. It is filled while
        /// backbones are read or later in GetCVTOC, and an empty value means it has not been
        /// produced yet.
        /// </summary>
        private string _prevSeqFileName                 = string.Empty;
        
        /// <summary>
        /// Every later step reaches folders, the request and the response through the
        /// DatastoreManager built here from the request and the sequence info.
        /// </summary>
        public CVManager(RequestReader request, SequenceBasicDbInfo seqInfo)
        {
            mData                                       = new DatastoreManager(request, seqInfo);
        }

        private DatastoreManager mData
        {
            get{return _data;}
            set{_data                                   = value;}
        }

        /// <summary>
        /// Method to get XML TOC for whole submission.
        /// Reads the backbone of every sequence folder that is not yet known and merges it into the TOC.
        /// </summary>
        public void GetCVTOC(bool bPublisher, PBSubmissionRecord appInfo)
        {
            // The folder list feeds two places: its last entry becomes the datastore's last value,
            // and the whole list becomes the key list that ReadCVSubFolders may shorten.
            string currSequenceNodePath1             = null;
            List <string> eCTDSequenceFolders        = GetCVSeqFolderList(out currSequenceNodePath1);
            this.mData.SetLastValue(currSequenceNodePath1);
            this.mData.SetKeyList(eCTDSequenceFolders);
            // After this call the key list holds only the sequences whose backbones still need
            // reading. For example, with stored entries 0000 and 0001 and folders 0000, 0001 and
            // 0002, it becomes just 0002.
            ReadCVSubFolders(this.mData);

            // Sequences are read in key-list order. When no cached template was loaded, the first
            // backbone becomes the template and each later one is merged into it.
            if (this.mData.GetKeyList().Count > 0)
            {
                string lastSequence                  = string.Empty;
                for (int i = 0; i < this.mData.GetKeyList().Count; i++)
                {
                    string sequence                  = this.mData.GetKeyList()[i];
                    lastSequence                     = sequence;
                    if (!ReadXMLBackbone(sequence))
                    {
                        // A failed read has already put a failure status on the response, so the
                        // datastore is disposed and the success response below is skipped.
                        this.mData.Dispose();
                        return;
                    }
                }
                // Only the last sequence that was read is passed on, and this step is skipped when
                // nothing remained to read.
                this.mData.UpdateFilePath(lastSequence);
            }

            this.mData.GetRequest().Response.SetProperty(StringTable.zd(1595425206), this.mData.GetIndexDocument().OuterXml);

            // If the current sequence was not among those just read, for example because its TOC
            // came from the stored cache, its backbone XML is produced here from its own folder.
            if (TextOption.IsEmpty(this._prevSeqFileName))
            {
                string folder                        = PathOptions.Combine(this.mData.GetDbInfo().applicationFolder, this.mData.GetDbInfo().sequenceNum);
                BackboneProcessor CVBone             = new BackboneProcessor(folder, this.mData);
                this._prevSeqFileName                = CVBone.GetBackboneXml();
            }

            // Only publisher requests get the submission template and the ICH and regional
            // template XML added to the response.
            if (bPublisher)
            {
                ExistingSubmissionTemplate template  = new ExistingSubmissionTemplate();
                string submissionTemplate            = template.GetSubmissionTemplate(appInfo, this.mData.GetRequest());
                this.mData.GetRequest().Response.SetProperty(StringTable.zd(1595425189), submissionTemplate);
                this.mData.GetRequest().Response.SetProperty(StringTable.zd(1595425112), template.ichTemplateXMLForClient);
                this.mData.GetRequest().Response.SetProperty(StringTable.zd(1595425103), template.regTemplateXMLForClient);
            }

            // The success response carries the merged template XML, the current sequence's
            // backbone XML and the folder descriptor from GetXMLSearialize.
            this.mData.GetRequest().Response.SetStatusAsSuccess(this.mData.GetTemplateDocument().OuterXml, this._prevSeqFileName, GetXMLSearialize());
            this.mData.Dispose();
        }

        /// <summary>
        /// Method to get the backbone XML of the current sequence
        /// </summary>
        public void GetCVSequenceViewTOC()
        { 
            // Reads only the current sequence's folder, with no stored TOC and no merging, and
            // returns its backbone XML together with the folder descriptor.
            string sequenceNum              = this.mData.GetDbInfo().sequenceNum;
            string folder                   = PathOptions.Combine(this.mData.GetDbInfo().applicationFolder, sequenceNum);

            BackboneProcessor folderMgr     = new BackboneProcessor(folder, this.mData);
            string            directollers  = folderMgr.GetBackboneXml();

            this.mData.GetRequest().Response.SetStatusAsSuccess(directollers, GetXMLSearialize());
            this.mData.Dispose();
        }

        /// <summary>
        /// Lists the four-digit sequence folders under the application folder and returns the
        /// list's last entry through the out parameter. With no folders, the list is empty and the
        /// out value is null.
        /// </summary>
        private List <string> GetCVSeqFolderList(out string currSequenceNodePath1)
        {
            #region XML TOC initial settings - Complete Sequence TOC
            eCTDQuery eQuery                         = new eCTDQuery();
            List <string> eCTDSequenceFolders        = eQuery.Get4DigitSequenceFolders(this.mData.GetDbInfo().applicationFolder);
            currSequenceNodePath1                    = null;
            if (eCTDSequenceFolders.Count > 0)
            {
                currSequenceNodePath1               = eCTDSequenceFolders[eCTDSequenceFolders.Count-1];
            }
            return eCTDSequenceFolders;
            #endregion

        }

#region XML TOC -> eCTD SubFolders
        /// <summary>
        /// Compares the stored sequence entries with the sequence folders,
        /// reuses the stored TOC when they match and keeps only the sequences that still need reading.
        /// </summary>
        /// <param name="cvData"></param>
        private void ReadCVSubFolders(DatastoreManager cvData)
        {
            // With no application id the method returns before both the reset and SetLoaded, so
            // the key list stays the full folder list.
            if (cvData.IsAppIdEmpty())
            {
                return;
            }

            // Each child of the stored record document is compared by position with the folder
            // list through its name attribute.
            XmlNodeList CVFolderXMLNodes        = cvData.GetRecordsDocument().DocumentElement.ChildNodes;
            bool needReCreation                 = true;
            // An empty record document leaves needReCreation true, so storage is reset and every
            // folder in the key list is read.
            if (CVFolderXMLNodes.Count > 0)
            {
                needReCreation                  = false;

                List <string> _preveSequences   = cvData.GetKeyList();
                // Reuse needs at least as many folders as stored entries; three stored entries
                // against two folders, for example, forces a rebuild.
                if (CVFolderXMLNodes.Count <= _preveSequences.Count)
                {
                    bool bSameMD5 = true;

                    // Names are compared position by position and the loop stops at the first
                    // mismatch. Stored 0000, 0002 against folders 0000, 0001 fails at index 1.
                    for (int i=0; i <CVFolderXMLNodes.Count; i++)
                    {
                        string name                 = _preveSequences[i];
                        string xmlname              = XMLQuery.GetAttribute(CVFolderXMLNodes[i], _ECTDRequest.AttribName);
                        bSameMD5                    &= TextOption.TextEquals(name, xmlname);
                        if (!bSameMD5)
                        {
                            break;
                        }
                    }
                    if (bSameMD5 )
                    {
                        // The cached TOC file named on the last stored entry, resolved against the
                        // app folder, is loaded as the template document, and its component ids
                        // are indexed again.
                        string _tmpNodeCVFile       = XMLQuery.GetAttribute(CVFolderXMLNodes[CVFolderXMLNodes.Count-1], _ECTDRequest.AttribCachedURL);
                        string _tmpNodePath         = PathOptions.Combine(cvData.GetAppFolder(), _tmpNodeCVFile);
                        var newDoc                  = new XmlDocument();
                        newDoc.Load(_tmpNodePath);
                        this.mData.SetTemplateDocument(newDoc);
                        CreatedComponentIdCollection();
                    }
                    if (bSameMD5)
                    {
                        List <string> remainingSequences = new List <string>();
                        // Keeps only the folders beyond the stored ones. When the counts are equal
                        // the list ends up empty and GetCVTOC reads no backbone.
                        for (int j = CVFolderXMLNodes.Count; j < _preveSequences.Count; j++)
                        {
                            remainingSequences.Add(_preveSequences[j]);
                        }
                        cvData.SetKeyList(remainingSequences);
                    }
                    else
                    {
                        needReCreation          = true;
                    }
                }
                else
                {
                    needReCreation              = true;
                }
            }
            if (needReCreation)
            {
                cvData.ResetStorage();
            }
            // The datastore is marked loaded whether the stored TOC was reused or the storage was
            // reset.
            cvData.SetLoaded(true);
        }
        #endregion
        #region Read CV sequence nodes TOC   
        /// <summary>
        /// Reads one sequence's backbone and folds it into the template document, and returns false
        /// after writing a failure response.
        /// </summary>
        private bool ReadXMLBackbone(string sequence)
        {
            bool bSuccess                           = true;
            // Each backbone is read from the application folder combined with the sequence folder
            // name.
            string substitutionFile                 = PathOptions.Combine(this.mData.GetDbInfo().applicationFolder, sequence);
            BackboneProcessor CVBone                = new BackboneProcessor(substitutionFile, this.mData);
            // On error the response gets a file-system failure whose message names the sequence,
            // and the false result stops GetCVTOC's loop.
            if (CVBone.HasError())
            {
                bSuccess            = false;
                string msg          = GetCVErrorMessage(CVBone.GetLastError(), sequence);
                this.mData.GetRequest().Response.SetStatusAsFailure(_ECTDRequestErrors.REQUEST_FileSystemError, msg, sequence);
            }
            else
            {
                // AddFileEntry records the sequence in the datastore before its content goes into
                // the template.
                this.mData.AddFileEntry(CVBone);
                if (TextOption.TextEquals(sequence, this.mData.GetDbInfo().sequenceNum))
                    this._prevSeqFileName   = CVBone.GetBackboneXml();
                if (this.mData.GetTemplateDocument() == null)                   /// if theres no previous metadata, take the metadata file as it is
                {
                    this.mData.SetTemplateDocument(CVBone.CloneBackboneDocument());
                    // Component ids are indexed right after the template is set, the same as when
                    // a cached TOC is loaded.
                    CreatedComponentIdCollection();
                }
                else                                                            /// if theres previous metadata, merge the sequence backbone into it
                {
                    // NodeCleaner merges the backbone into the datastore's template and is
                    // disposed straight after the merge.
                    NodeCleaner cVBoneBuilder           = new NodeCleaner(this.mData);
                    cVBoneBuilder.Merge(CVBone);
                    cVBoneBuilder.Dispose();
                }
            }
            // The processor is disposed on both the error path and the success path before the
            // result is returned.
            CVBone.Dispose();
            return bSuccess;
        }
#endregion

#region XML TOC -> Functions
        /// <summary>
        /// Builds a small descriptor document: a root with the application folder path and its last
        /// path entry as name, one sequence element with the sequence folder and number, and an
        /// empty leaf element under it.
        /// </summary>
        private string GetXMLSearialize()
        {
            XmlDocument doc                                  = XMLQuery.GetInitXmlDoc();
            doc.DocumentElement.SetAttribute(_ECTDRequest.AttribPath, this.mData.GetDbInfo().applicationFolder);
            doc.DocumentElement.SetAttribute(_ECTDRequest.AttribName, PathOptions.GetLowestPathEntry(this.mData.GetDbInfo().applicationFolder));

            XmlElement seqElement                                   = doc.CreateElement(_ECTDRequest.NodeCVSequence);
            seqElement.SetAttribute(_ECTDRequest.AttribPath, this.mData.GetDbInfo().sequenceFolder);
            seqElement.SetAttribute(_ECTDRequest.AttribName, this.mData.GetDbInfo().sequenceNum);

		    doc.DocumentElement.AppendChild(seqElement);

            XmlElement LeafElement                                  = doc.CreateElement(_ECTDRequest.EntryLeaf);
            seqElement.AppendChild(LeafElement);

            return doc.OuterXml;
        }

        /// <summary>
        /// Describes a folder's contents as XML: a folder element for each immediate subfolder and
        /// a file element for each file, with its size in bytes. A missing folder yields only the
        /// root element with its path and name.
        /// </summary>
        public static string GetSubFolderXML(string inputFolder, bool recursive)
        {
            XmlDocument doc                             = XMLQuery.GetInitXmlDoc();
            doc.DocumentElement.SetAttribute(_ECTDRequest.AttribPath, inputFolder);
            doc.DocumentElement.SetAttribute(_ECTDRequest.AttribName, PathOptions.GetLowestPathEntry(inputFolder));

            bool folderExists                           = FileSystemOptions.VerifyFolderExists(inputFolder);
            if (folderExists)
            {
                DirectoryInfo dir                       = new DirectoryInfo(inputFolder);
                DirectoryInfo[] directories             = dir.GetDirectories();
                FileInfo[] files                        = dir.GetFiles();
                if (directories != null)
                {
                    for (int i = 0; i < directories.Length; i++)
                    {
                        DirectoryInfo di                = directories[i];

                        XmlElement folderElement        = doc.CreateElement(_ECTDRequest.NodeCVFolder);
                        folderElement.SetAttribute(_ECTDRequest.AttribPath, di.FullName);
                        folderElement.SetAttribute(_ECTDRequest.AttribName, di.Name);
		                doc.DocumentElement.AppendChild(folderElement);

                        // With recursive set, the private overload fills the whole subtree;
                        // otherwise a leaf element is added as the folder's only child.
                        if (recursive)
                        {
                            GetSubFolderXML(di.FullName, folderElement);
                        }
                        else
                        {
                            XmlElement LeafElement      = doc.CreateElement(_ECTDRequest.EntryLeaf);
                            folderElement.AppendChild(LeafElement);
                        }
                    }
                }

                if (files != null)
                {
                    for (int j = 0; j < files.Length; j++)
                    {
                        FileInfo fi                     = files[j];
                        XmlElement fileElement          = doc.CreateElement(_ECTDRequest.NodeCVFile);
                        fileElement.SetAttribute(_ECTDRequest.AttribPath, fi.FullName);
                        fileElement.SetAttribute(_ECTDRequest.AttribName, fi.Name);
                        fileElement.SetAttribute(_ECTDRequest.AttribSize, fi.Length.ToString());
                        doc.DocumentElement.AppendChild(fileElement);
                    }
                }
            }
            return doc.OuterXml;
        }

        /// <summary>
        /// Appends folder and file elements for inputFolder under node and recurses into every
        /// subfolder. File elements here get no size attribute and folders get no leaf element, so
        /// an empty folder ends up with no children.
        /// </summary>
        private static void GetSubFolderXML(string inputFolder, XmlNode node)
        {
            DirectoryInfo dir                       = new DirectoryInfo(inputFolder);
            DirectoryInfo[] directories             = dir.GetDirectories();
            FileInfo[] files                        = dir.GetFiles();
            if (directories != null)
            {
                for (int i = 0; i < directories.Length; i++)
                {
                    DirectoryInfo di                = directories[i];

                    XmlElement folderElement        = node.OwnerDocument.CreateElement(_ECTDRequest.NodeCVFolder);
                    folderElement.SetAttribute(_ECTDRequest.AttribPath, di.FullName);
                    folderElement.SetAttribute(_ECTDRequest.AttribName, di.Name);
		            node.AppendChild(folderElement);
                    GetSubFolderXML(di.FullName, folderElement);
                }
            }

            if (files != null)
            {
                for (int j = 0; j < files.Length; j++)
                {
                    FileInfo fi                     = files[j];
                    XmlElement fileElement          = node.OwnerDocument.CreateElement(_ECTDRequest.NodeCVFile);
                    fileElement.SetAttribute(_ECTDRequest.AttribPath, fi.FullName);
                    fileElement.SetAttribute(_ECTDRequest.AttribName, fi.Name);
                    node.AppendChild(fileElement);
                }
            }
        }
#endregion

#region General functions
        /// <summary>
        /// Maps a backbone error code to a message ending in the sequence name. Any code not listed
        /// keeps the general no-valid-backbone text, without the sequence.
        /// </summary>
        public string GetCVErrorMessage(eCTDBasicErrors error, string sequence)
        {
            string msg                          = _Prototype.eCTD_ErrorNoValidBackbone;
            if (error == eCTDBasicErrors.ICH_BACKBONE_NOT_EXISTS)
                msg                             = _Prototype.eCTD_ErrorNoValidBackboneM1 + sequence;
            else if (error == eCTDBasicErrors.ICH_BACKBONE_INVALIDXML)
                msg                             = _Prototype.eCTD_ErrorValidateICHNotMatch + sequence;
            else if (error == eCTDBasicErrors.ICH_BACKBONE_DTDFAILURES)
                msg                             = _Prototype.eCTD_ErrorValidateICHValidate_NotVal + sequence;
            else if (error == eCTDBasicErrors.ICH_BACKBONE_NO_M1_LEAF)
                msg                             = _Prototype.eCTD_ErrorValidateICHNoM1Leaf + sequence;
            else if (error == eCTDBasicErrors.REG_BACKBONE_NOT_EXISTS)
                msg                             = _Prototype.eCTD_ErrorValidateRegionalNotMatch + sequence;
            else if (error == eCTDBasicErrors.REG_BACKBONE_INVALIDXML)
                msg                             = _Prototype.eCTD_ErrorValidateRegionalFileCount + sequence;
            else if (error == eCTDBasicErrors.REG_BACKBONE_DTDFAILURES)
                msg                             = _Prototype.eCTD_ErrorValidateRegionalValidate_NotVal + sequence;
            else if (error == eCTDBasicErrors.RUNTIME_ERROR_PROCESS_BACKBONE)
            {
                // The runtime-error message also gets a period and, on a new line, the refresh
                // suggestion.
                msg                             = _Prototype.eCTD_ProcessBackBoneException + sequence;
                msg                             = msg + ".";         
                msg                             = msg + Environment.NewLine + _Prototype.RefreshToErrorSuggestion;
            }
            // Every message is prefixed with the missing-file line and the invalid-structure text.
            msg                                 = _Prototype.eCTD_MissingRequestedFile + Environment.NewLine + _Prototype.eCTD_InvalidFileStructure + msg;
            // Trailing periods are trimmed and exactly one is added, so "text.." becomes "text."
            // and "…0003" becomes "…0003.".
            msg                                 = msg.TrimEnd(new Char[] { '.' }) + ".";
            return msg;
        }

        /// <summary>
        /// Indexes every element with a fixed tag name in the template document into the
        /// datastore's NodeIndex, keyed by its ID attribute.
        /// </summary>
        private void CreatedComponentIdCollection()
        {
            XmlNodeList _nodeList   = this.mData.GetTemplateDocument().GetElementsByTagName(StringTable.zd(1595418675));
            for (int i = 0; i < _nodeList.Count; i++)
            {
                XmlNode xmlNode     = _nodeList[i];
                string attVal       = XMLQuery.GetAttribute(xmlNode, _ECTDRequest.AttribID);
                this.mData.NodeIndex.Add(attVal, xmlNode);
            }
        }
        #endregion

        #region IDisposable Methods
        /// <summary>
        /// Disposes the datastore, drops the reference and suppresses finalization for this object.
        /// </summary>
        public void Dispose()
        {
            this.mData.Dispose();
            this.mData                      = null;
            GC.SuppressFinalize(this);
        }
        #endregion
    }   
}
