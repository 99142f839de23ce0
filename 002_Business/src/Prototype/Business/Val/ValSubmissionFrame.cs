/*
 * Builds an in-memory inventory of one eCTD sequence folder so validation rules can compare the
 * XML backbones with what is on disk. The constructor normalises the folder path, loads the
 * backbones into Submission and creates every collection empty. NaviageSectionsLeaves then walks
 * the ICH backbone, and the regional backbone for m1, recursively filling Leaves and the section
 * lists and picking up the STF version from an AppInfo leaf. ReadFileList must come after it: it
 * drops AppInfo-related leaves, rescans the folder tree into the lstFS lists, resolves each leaf's
 * href to a file and builds the size-sorted fileList and pdfList.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using System.Xml.Schema;
using System.IO;
using Prototype.Business.CV;

namespace Prototype.Business.Val
{
    public class ValSubmissionFrame
	{
		#region Fields

		/// <summary>
		/// Trimmed sequence folder; ICH leaf hrefs, the file-system scan and GetRelativePath are
		/// all resolved against it.
		/// </summary>
		public string sequenceFolderPath = null;
		public string indexXMLPath = null;

		#endregion

		#region Constructor

		/// <summary>
		/// The string fields start empty on purpose: NaviageLeaves treats an empty
		/// STFVersionFromXML as "no STF version found yet", and ReadInitializeMetadata leaves every
		/// list non-null before any walk runs.
		/// </summary>
		public ValSubmissionFrame(string sequenceFolderPath)
		{
			this.envelopeAppNumber = string.Empty;
			this.envelopSubDate = string.Empty;
			this.STFVersionFromXML = string.Empty;

            // PathTrim runs first so the index.xml path and the prefix arithmetic in
            // GetRelativePath use the same form of the folder path.
            this.sequenceFolderPath = PathOptions.PathTrim(sequenceFolderPath);

            this.indexXMLPath = PathOptions.Combine(this.sequenceFolderPath, "index.xml");

			this.Submission = new eCTDBackbone(sequenceFolderPath, false);

			this.ReadInitializeMetadata();
		}

		#endregion

		#region Properties

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private eCTDBackbone _submission;
		public eCTDBackbone Submission
		{
			get { return _submission; }
			set { _submission = value; }
		}

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _sTFVersion;
		public string STFVersionFromXML
		{
			get { return _sTFVersion; }
			set { _sTFVersion = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<ValLeafFileMetadata> _leaves;
		public List<ValLeafFileMetadata> Leaves
		{
			get { return _leaves; }
			set { _leaves = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<ValSectionMetadata> _sectionList;
		public List<ValSectionMetadata> SectionList
		{
			get { return _sectionList; }
			set { _sectionList = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<ValSectionMetadata> _neList;
		public List<ValSectionMetadata> NEList
		{
			get { return _neList; }
			set { _neList = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<ValSectionMetadata> _sectionWithNoLeaf;
		public List<ValSectionMetadata> SectionWithNoLeaf
		{
			get { return _sectionWithNoLeaf; }
			set { _sectionWithNoLeaf = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<ValSectionMetadata> _iCHSpecialSections;
		public List<ValSectionMetadata> ICHSpecialSections
		{
			get { return _iCHSpecialSections; }
			set { _iCHSpecialSections = value; }
		}
		/// <summary>
		/// Running ordinal given to each leaf in visit order, shared across the ICH and regional
		/// backbones; reset to 0 at the start of NaviageSectionsLeaves.
		/// </summary>
		private int ectdElement = 0;
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private IchVersionInfo ichInfo;
		internal IchVersionInfo GetIchInfo()
		{
			return ichInfo;
		}
		internal void SetIchInfo(IchVersionInfo value)
		{
			ichInfo = value;
		}

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<FileLite> _fileList;
		public List<FileLite> fileList
		{
			get { return _fileList; }
			set { _fileList = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<FileLite> _pdfList;
		public List<FileLite> pdfList
		{
			get { return _pdfList; }
			set { _pdfList = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<string> _lstFSFiles;
		/// <summary>
		/// Holds GetPathKey forms of every file reached by the scan; this list, lstFSFolders and
		/// the two hidden lists are cleared before each rescan in ReadFileList.
		/// </summary>
		public List<string> lstFSFiles
		{
			get { return _lstFSFiles; }
			set { _lstFSFiles = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<string> _lstFSFolders;
		public List<string> lstFSFolders
		{
			get { return _lstFSFolders; }
			set { _lstFSFolders = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<string> _lstFSFoldersHidden;
		/// <summary>
		/// The hidden lists hold full names rather than path keys.
		/// </summary>
		public List<string> lstFSFoldersHidden
		{
			get { return _lstFSFoldersHidden; }
			set { _lstFSFoldersHidden = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<string> _lstFSFilesHidden;
		public List<string> lstFSFilesHidden
		{
			get { return _lstFSFilesHidden; }
			set { _lstFSFilesHidden = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<string> _lstFSEmptyFolder;
		public List<string> lstFSEmptyFolder
		{
			get { return _lstFSEmptyFolder; }
			set { _lstFSEmptyFolder = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<string> _lstFSFileNoExtension;
		public List<string> lstFSFileNoExtension
		{
			get { return _lstFSFileNoExtension; }
			set { _lstFSFileNoExtension = value; }
		}
		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private List<string> _lstFSFolderNameLengthExceeds;
		public List<string> lstFSFolderNameLengthExceeds
		{
			get { return _lstFSFolderNameLengthExceeds; }
			set { _lstFSFolderNameLengthExceeds = value; }
		}

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _envelopeAppNumber;
		public string envelopeAppNumber
		{
			get { return _envelopeAppNumber; }
			set { _envelopeAppNumber = value; }
		}

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _envelopSubDate;
		public string envelopSubDate
		{
			get { return _envelopSubDate; }
			set { _envelopSubDate = value; }
		}

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _envelopeApplicationType;
		public string envelopeApplicationType
		{
			get { return _envelopeApplicationType; }
			set { _envelopeApplicationType = value; }
		}

		[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
		private string _envelopeSubmissionType;
		public string envelopeSubmissionType
		{
			get { return _envelopeSubmissionType; }
			set { _envelopeSubmissionType = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates every collection empty so later Add and Clear calls never meet null; calling it
		/// again discards everything gathered so far.
		/// </summary>
		private void ReadInitializeMetadata()
		{
			this.Leaves = new List<ValLeafFileMetadata>();
			this.SectionList = new List<ValSectionMetadata>();
			this.fileList = new List<FileLite>();
			this.pdfList = new List<FileLite>();
			this.lstFSFiles = new List<string>();
			this.lstFSFolders = new List<string>();
			this.lstFSFilesHidden = new List<string>();
			this.lstFSFoldersHidden = new List<string>();
			this.lstFSEmptyFolder = new List<string>();
			this.lstFSFileNoExtension = new List<string>();
			this.lstFSFolderNameLengthExceeds = new List<string>();
			this.NEList = new List<ValSectionMetadata>();
			this.SectionWithNoLeaf = new List<ValSectionMetadata>();
			this.ICHSpecialSections = new List<ValSectionMetadata>();
		}
		/// <summary>
		/// Must run before ReadFileList, which reads Leaves. It resets the leaf counter but not the
		/// lists, so calling it twice appends a second copy of every leaf and section.
		/// </summary>
		public void NaviageSectionsLeaves()
		{
			this.ectdElement = 0;

			// Each child of the ICH root that is not text or a comment is treated as a module
			// element.
			XmlNode root = this.Submission.docICH.DocumentElement;

			for (int c = 0; c < root.ChildNodes.Count; c++)
			{
				XmlNode m1Section = root.ChildNodes[c];
				//exclude text and comment nodes
				if (m1Section.NodeType == XmlNodeType.Text || m1Section.NodeType == XmlNodeType.Comment)
					continue;
				else
				{
					// The module code is the first two characters of the element name, so a name
					// starting m2 gives m2; a name shorter than two characters makes Substring
					// throw.
					string module = m1Section.Name.Trim().Substring(0, 2);
					module = module.Trim().ToLower();

                    NaviageLeaves(m1Section, module, true);

					//Save additional Information
					if (TextOption.TextEquals(module, "m1"))
					{
						// Only m1 has a regional backbone to walk; its leaves are tagged m1 and
						// continue the same counter, so regional leaves are numbered after the ICH
						// m1 leaves and before those of later modules.
						SaveM1LeafInfo(module);
					}
				}
			}

            // Recorded after the walk so GetIchInfo stays null until the backbones have been
            // traversed.
            this.SetIchInfo(new IchVersionInfo(this.Submission.ICHVersion, this.Submission.RegionCode, this.Submission.RegVersion));
		}
		
		/// <summary>
		/// Walks every non-text, non-comment child of the regional backbone's root with
		/// isIchBackbone false, so each leaf found there is marked as regional.
		/// </summary>
		private void SaveM1LeafInfo(string module)
		{
			XmlNode m1ICHSection = this.Submission.docRegion.DocumentElement;
			for (int c = 0; c < m1ICHSection.ChildNodes.Count; c++)
			{
				XmlNode m1Section = m1ICHSection.ChildNodes[c];
				//exclude text and comment nodes
				if (m1Section.NodeType == XmlNodeType.Text || m1Section.NodeType == XmlNodeType.Comment)
					continue;
				else
				{
                    NaviageLeaves(m1Section, module, false /*regional leaf*/);
				}
			}
		}

        /// <summary>
        /// Recursive depth-first walk: an element named leaf becomes a ValLeafFileMetadata and is
        /// not descended into; any other node is recorded as a section and its children are visited
        /// in document order, so Leaves ends up in backbone order.
        /// </summary>
        private void NaviageLeaves(XmlNode nodeToNavigate, string module, bool isIchBackbone)
		{
			if (TextOption.TextEquals(nodeToNavigate.Name, "leaf"))
			{
				ValLeafFileMetadata leafMetadata = new ValLeafFileMetadata(nodeToNavigate, module, isIchBackbone, this.ectdElement);
				this.ectdElement++;
				this.Leaves.Add(leafMetadata);
				// Only m1 leaves are checked for an AppInfo STF version, and only until one is
				// found; once STFVersionFromXML is non-empty no further AppInfo files are loaded.
				if (this.STFVersionFromXML.Length == 0 && TextOption.TextEquals(module, "m1"))
					FindSTFVersionFromAppInfo(leafMetadata);
			}
			else
			{
				// Every non-leaf node is added here, including the module element itself; regional
				// sections are additionally copied to NEList.
				this.SectionList.Add(new ValSectionMetadata(nodeToNavigate, module));
                
				if (TextOption.TextEquals(nodeToNavigate.Name, "ectd:regional-section"))
				{
					this.NEList.Add(new ValSectionMetadata(nodeToNavigate, module));
				}
				// ChildNodes counts text nodes too, so a section holding only text is not treated
				// as empty.
				if (nodeToNavigate.ChildNodes.Count <= 0)
					this.AddSectionWithNoLeaf(nodeToNavigate, module);

				this.AddICHSpecialSections(nodeToNavigate, module);

				for (int c = 0; c < nodeToNavigate.ChildNodes.Count; c++)
				{
					XmlNode childNode = nodeToNavigate.ChildNodes[c];
					//exclude text and comment nodes
					if (childNode.NodeType == XmlNodeType.Text || childNode.NodeType == XmlNodeType.Comment)
						continue;
					else
                        NaviageLeaves(childNode, module, isIchBackbone);
				}
			}
		}
		/// <summary>
		/// find sections that may not have leaf
		/// </summary>
		/// <param name="sectionNode"></param>
		/// <param name="module"></param>
		private void AddSectionWithNoLeaf(XmlNode sectionNode, string module)
		{
			bool include = true;
			// Outside m1 every empty section is reported. Inside m1 the loop climbs to the
			// ancestor that is a direct child of the document element: if the root's children are
			// A then B, an empty section under A is left out and one under B is kept. If no such
			// ancestor is found it is left out, and if the root's FirstChild is a text or comment
			// node, nothing matches it and every section is kept.
			if (TextOption.TextEquals(module, "m1"))
			{
				include = false;
				XmlNode tempNode = sectionNode;
				XmlDocument owner = tempNode.OwnerDocument;
				XmlNode firstChild = null;

				while (tempNode != null)
				{
					if (owner.DocumentElement.Equals(tempNode.ParentNode) == true)
					{
						firstChild = tempNode;
						break;
					}
					else
						tempNode = tempNode.ParentNode;
				}

				if (firstChild != null)
				{
					bool exception = owner.DocumentElement.FirstChild.Equals(firstChild);

					if (exception == false)
						include = true;
				}
			}

			if (include == true)
				this.SectionWithNoLeaf.Add(new ValSectionMetadata(sectionNode, module));
		}
		private void AddICHSpecialSections(XmlNode sectionNode, string module)
		{
			// Matches only when the module is m1ai, pi or m1ca and the element name is one of
			// those listed; matches feed the GetICHSpecialSections lookups below.
			if (TextOption.TextEquals(module, "m1ai") ||
				 TextOption.TextEquals(module, "pi") || TextOption.TextEquals(module, "m1ca"))
			{
				if (TextOption.TextEquals(sectionNode.Name, "ectd:instance-id") ||
					TextOption.TextEquals(sectionNode.Name, "ectd:saving-context") ||
					TextOption.TextEquals(sectionNode.Name, "emea-ct-3d-scan") ||
					TextOption.TextEquals(sectionNode.Name, "emea-ct-leaf-cluster") ||
					TextOption.TextEquals(sectionNode.Name, "emea-ct-module-part") ||
					TextOption.TextEquals(sectionNode.Name, "emea-ct-supporting-document") ||
					TextOption.TextEquals(sectionNode.Name, "emea-exemption-abeta") ||
					TextOption.TextEquals(sectionNode.Name, "ml-dosage-units-tabid") ||
					TextOption.TextEquals(sectionNode.Name, "emea-synchronized-module-part"))
				{
					this.ICHSpecialSections.Add(new ValSectionMetadata(sectionNode, module));
				}

			}
		}
		private void FindSTFVersionFromAppInfo(XmlDocument docCriteria)
		{
			// The root xlink:href of docCriteria is taken as the AppInfo reference; an empty value
			// skips leaf removal.
			string appInfoXMLFile = XMLQuery.GetAttribute(docCriteria.DocumentElement, "xlink:href");

			bool IsAppInfoExists = TextOption.IsEmpty(appInfoXMLFile) == false;

			if (IsAppInfoExists == true)
			{
				// Walks backwards so RemoveAt never shifts an index not yet visited. A leaf is
				// dropped when its Module text occurs anywhere in the lowercased reference, so a
				// reference containing m1 removes every m1 leaf.
				int leafIndx = this.Leaves.Count - 1;
				appInfoXMLFile = appInfoXMLFile.ToLower().Trim();
				for (int c = leafIndx; c >= 0; c--)
				{
					ValLeafFileMetadata validationLeaf = this.Leaves[c];
					bool isAppInfo = appInfoXMLFile.Contains(validationLeaf.Module);
					if (isAppInfo == true)
						this.Leaves.RemoveAt(c);
				}
			}

			// Only these four lists are emptied; the scan always runs from the sequence folder at
			// depth 0, whether or not an AppInfo reference was found.
			this.lstFSFiles.Clear();
			this.lstFSFolders.Clear();
			this.lstFSFilesHidden.Clear();
			this.lstFSFoldersHidden.Clear();

			CreateFileDirListExceptAppInfo(sequenceFolderPath, 0, appInfoXMLFile);
		}

		/// <summary>
		/// Precondition: NaviageSectionsLeaves has already filled Leaves. Both file lists are
		/// rebuilt from scratch on each call.
		/// </summary>
		public void ReadFileList(XmlDocument docCriteria)
		{
			this.fileList = new List<FileLite>();
			this.pdfList.Clear();

			this.FindSTFVersionFromAppInfo(docCriteria);

			List<ValLeafFileMetadata> uniqueFiles = new List<ValLeafFileMetadata>();
			Dictionary<string, string> dic = new Dictionary<string, string>();

			int totLeavesCount = this.Leaves.Count;
			for (int c = 0; c < totLeavesCount; c++)
			{
				ValLeafFileMetadata leafMetadata = this.Leaves[c];
				if (leafMetadata.Module == "m1ai")
				{
				}
				XmlNode node = leafMetadata.Leaf;
				// The href is stored on the leaf and Doc.exists reset to false, so a leaf with no
				// href or a missing file ends marked as not existing.
				string xLinkRef = XMLQuery.GetAttribute(node, "xlink:href");
				leafMetadata.Href = xLinkRef;
				leafMetadata.Doc.exists = false;

				if (TextOption.IsEmpty(xLinkRef) == false)
				{
					string filePath = string.Empty;
					// ICH leaves and ICH special regional leaves resolve from the sequence folder;
					// all others resolve from the regional backbone folder.
					bool IsICH_RegionalLeaf = leafMetadata.IsICHLeaf() || leafMetadata.IsICHSpecialRegionalLeaf();
					if (IsICH_RegionalLeaf == true)
						filePath = PathOptions.Combine(this.sequenceFolderPath, xLinkRef);
					else
						filePath = PathOptions.Combine(this.Submission.RegionalBackboneFolder, xLinkRef);

					leafMetadata.Doc.FilePath = filePath;
					leafMetadata.FileExists = FileSystemOptions.VerifyFileExists(filePath);
					leafMetadata.Doc.exists = leafMetadata.FileExists;
					if (leafMetadata.FileExists == true)
					{
						// The stored path becomes canonical, while the size is read through the
						// path as originally combined.
						leafMetadata.Doc.FilePath = PathOptions.GetCanonicalPath(leafMetadata.Doc.FilePath);
						leafMetadata.Doc.FileLength = FileSystemOptions.GetFileSizeInBytes(filePath);

						// The lowercased canonical path keys a first-seen lookup, but fileList
						// still receives every existing leaf's Doc, so a file referenced by two
						// leaves appears in it twice.
						string key = leafMetadata.Doc.FilePath.ToLower().Trim();
						bool lookUpExists = dic.ContainsKey(key);
						if (lookUpExists == false)
						{
							dic.Add(key, leafMetadata.Guid);
							uniqueFiles.Add(leafMetadata);
						}

						this.fileList.Add(leafMetadata.Doc);
					}
				}
			}

			// Sorting happens before PDFs are split out, so pdfList is also in ascending size
			// order.
			this.fileList = SortFileList(this.fileList);

			for (int c = 0; c < fileList.Count; c++)
			{
				FileLite file = this.fileList[c];
				string fp = file.FilePath;
				// The extension test lowercases first, so A.PDF counts as a PDF.
				bool isPDF = fp.ToLower().EndsWith(".pdf");

				if (isPDF == true)
				{
					this.pdfList.Add(file);
				}
			}
		}

		private void FindSTFVersionFromAppInfo(ValLeafFileMetadata leafData)
		{
			// Any exception, such as malformed XML, is caught and ignored, leaving
			// STFVersionFromXML as it was. The file is loaded only if the last path entry starts
			// with appinfo, ends with .xml and exists under the sequence folder; the version is
			// kept, trimmed, only when it is 1.2 or 2.1.
			try
			{
				string href = XMLQuery.GetEctdLeafHref(leafData.Leaf);
				bool hrefExists = href.Length > 0;
				if (hrefExists == true)
				{
					string fileName = PathOptions.GetLowestPathEntry(href);
					bool isAppInfo = fileName.StartsWith("appinfo") && fileName.EndsWith(".xml");
					if (isAppInfo == true)
					{
						string filePath = PathOptions.Combine(this.sequenceFolderPath, href);
						bool exists = FileSystemOptions.VerifyFileExists(filePath);
						if (exists == true)
						{
							XmlDocument doc = new XmlDocument();
							// With no XmlResolver, Load does not fetch external DTDs or entities.
							doc.XmlResolver = null;
							doc.Load(filePath);

							string ctdVersion = XMLQuery.GetAttribute(doc.DocumentElement, "STFVersion");
							bool IsSTF = TextOption.TextEquals(ctdVersion, "1.2") ||
											TextOption.TextEquals(ctdVersion, "2.1");

							if (IsSTF == true)
							{
								this.STFVersionFromXML = ctdVersion.Trim();
							}
						}
					}
				}
			}
			catch (Exception ex) { }
		}

		/// <summary>
		/// Stable bucket sort by FileLength: one list per distinct length, keys sorted ascending,
		/// buckets concatenated. Lengths 30, 10, 30, 20 give 10, 20, then the two 30s in their
		/// input order; empty input gives an empty list.
		/// </summary>
		private List<FileLite> SortFileList(List<FileLite> currentFileList)
		{
			Dictionary<long, List<FileLite>> sortedDic = new Dictionary<long, List<FileLite>>();
			List<long> sortingKeyList = new List<long>();

			for (int c = 0; c < currentFileList.Count; c++)
			{
				string path = currentFileList[c].FilePath;
				long len = currentFileList[c].FileLength;

				System.Collections.Generic.List<FileLite> listGroup = null;
                bool lenKeyExists = sortedDic.ContainsKey(len);

                if (lenKeyExists == true)
				{
					listGroup = sortedDic[len];
				}
				else
				{
					listGroup = new List<FileLite>();
					sortedDic.Add(len,listGroup);
					sortingKeyList.Add(len);
				}

				listGroup.Add(currentFileList[c]);
			}

			sortingKeyList.Sort();

			List<FileLite> list = new List<FileLite>();

			for (int c = 0; c < sortingKeyList.Count; c++)
			{
				long key = sortingKeyList[c];
				System.Collections.Generic.List<FileLite> listGroup = sortedDic[key];

				for (int d = 0; d < listGroup.Count; d++)
				{
					FileLite info = listGroup[d];

					list.Add(info);
				}
			}

			return list;
		}
		/// <summary>
		/// call this environment in order to retrive files using a recursion function
		/// </summary>
		/// <param name="rootPath">Root directory path</param>
		/// <param name="dirLevel">Depth of the directory below the sequence folder</param>
		/// <param name="appInfoXMLFile">Reference of the app info file whose qualifier folders are skipped at the top level</param>
		private void CreateFileDirListExceptAppInfo(string rootPath, int dirLevel, string appInfoXMLFile)
		{
			// Records this folder, then its files, then recurses into each subfolder with dirLevel
			// + 1, so the sequence folder itself is checked like any other.
			DirectoryInfo drcInfo = new DirectoryInfo(rootPath);

			// OR-ing in Hidden leaves Attributes unchanged only when the Hidden bit is already
			// set, so this tests for a hidden folder; the same test is used for files below.
			if ((drcInfo.Attributes | FileAttributes.Hidden) == drcInfo.Attributes)
			{
				this.lstFSFoldersHidden.Add(drcInfo.FullName);
			}

			//System Files and Folders list
			lstFSFolders.Add(PathOptions.GetPathKey(rootPath));
			FileInfo[] files = drcInfo.GetFiles();
			DirectoryInfo[] dirs = drcInfo.GetDirectories();

			bool IsEmptyDirectory = (dirs == null || dirs.Length == 0) && (files == null || files.Length == 0);
			if (IsEmptyDirectory == true)
				this.lstFSEmptyFolder.Add(rootPath);

			// Folder names over 64 characters are reported; exactly 64 passes.
			bool exceedNameLength = drcInfo.Name.Length > 64;
			if (exceedNameLength == true)
			{
				this.lstFSFolderNameLengthExceeds.Add(rootPath);
			}

			if (files != null)
			{
				for (int c = 0; c < files.Length; c++)
				{
					FileInfo fi = files[c];
					if ((fi.Attributes | FileAttributes.Hidden) == fi.Attributes)
					{
						this.lstFSFilesHidden.Add(fi.FullName);
					}

                    // Files with no extension and files whose name has more than one dot, such as
                    // a.b.pdf (three parts), both land in lstFSFileNoExtension; a.pdf splits into
                    // two parts and is not added.
                    if (TextOption.IsEmpty(fi.Extension) == true)
						this.lstFSFileNoExtension.Add(PathOptions.GetPathKey(fi.FullName));
                    if (fi != null && fi.Name.Split('.').Length > 2)
                        this.lstFSFileNoExtension.Add(PathOptions.GetPathKey(fi.FullName));

					this.lstFSFiles.Add(PathOptions.GetPathKey(fi.FullName));
				}
			}

			if (dirs != null)
			{
				for (int c = 0; c < dirs.Length; c++)
				{
					DirectoryInfo dir = dirs[c];
					// Only subfolders of the sequence folder are tested: one whose lowercased name
					// occurs in the AppInfo reference is skipped with all its contents, so with
					// reference m1/x.xml the top-level m1 folder is not scanned. An empty
					// reference skips nothing.
					if (dirLevel == 0)
					{
						bool excludeAdditionalM5Folders = appInfoXMLFile.Contains(dir.Name.ToLower());
						if (excludeAdditionalM5Folders == true) //then we have to exclude those folders because they are used as file name qualifier
							continue;
					}
					CreateFileDirListExceptAppInfo(dir.FullName, dirLevel + 1, appInfoXMLFile);
				}
			}
		}

		#endregion

		#region General Methods

		/// <summary>
		/// Assumes fullPath starts with sequenceFolderPath: the prefix is cut by length and leading
		/// slashes dropped, so with folder /s and path /s/m1/a.pdf the result is m1/a.pdf, if
		/// trimming leaves both unchanged. A shorter path makes Substring throw.
		/// </summary>
		public string GetRelativePath(string fullPath)
		{
			fullPath = HrefOptions.PathTrim(fullPath);
			string subPath = fullPath.Substring(this.sequenceFolderPath.Length);
			subPath = subPath.TrimStart(new char[] { '/' });
			return subPath;
		}

		/// <summary>
		/// Returns the special sections whose element name matches via TextOption.TextEquals; a new
		/// list each call, empty if none match.
		/// </summary>
		public List<ValSectionMetadata> GetICHSpecialSections(string sectionName)
		{
			List<ValSectionMetadata> list = new List<ValSectionMetadata>();
			for (int c = 0; c < this.ICHSpecialSections.Count; c++)
			{
				ValSectionMetadata asl = this.ICHSpecialSections[c];
				if (TextOption.TextEquals(asl.Secion.Name, sectionName) == true)
				{
					list.Add(asl);
				}
			}
			return list;
		}
		/// <summary>
		/// Matches by exact attribute name through GetNamedItem; the attribute value is not
		/// checked.
		/// </summary>
		public List<ValSectionMetadata> GetICHSpecialSectionsWithAttribute(string attribute)
		{
			List<ValSectionMetadata> list = new List<ValSectionMetadata>();
			for (int c = 0; c < this.ICHSpecialSections.Count; c++)
			{
				ValSectionMetadata asl = this.ICHSpecialSections[c];
				if (asl.Secion.Attributes.GetNamedItem(attribute) != null)
				{
					list.Add(asl);
				}
			}
			return list;
		}
		/// <summary>
		/// Maps each attribute kind to the fixed element names that can carry it and returns the
		/// special sections with those names. The lookup uses List.Contains, which is exact and
		/// case-sensitive, and any other enum value yields an empty list.
		/// </summary>
		public List<ValSectionMetadata> GetICHSpecialSectionsRelatedToAttribute(enmICHMetadataAttribute attributeType)
		{
			List<string> sectionNameList = new List<string>();

			if (attributeType == enmICHMetadataAttribute.toc_number)
			{
				sectionNameList.Add("ectd:instance-id");
				sectionNameList.Add("emea-ct-module-part");
				sectionNameList.Add("ml-dosage-units-tabid");
				sectionNameList.Add("emea-synchronized-module-part");
			}
			else if (attributeType == enmICHMetadataAttribute.leaf_id)
			{
				sectionNameList.Add("ectd:instance-id");
				sectionNameList.Add("emea-ct-module-part");
				sectionNameList.Add("emea-ct-3d-scan");
				sectionNameList.Add("emea-ct-leaf-cluster");
				sectionNameList.Add("ml-dosage-units-tabid");
				sectionNameList.Add("emea-synchronized-module-part");
			}
			else if (attributeType == enmICHMetadataAttribute.designator)
			{
				sectionNameList.Add("ectd:instance-id");
				sectionNameList.Add("emea-ct-module-part");
				sectionNameList.Add("ml-dosage-units-tabid");
				sectionNameList.Add("emea-synchronized-module-part");
			}
			else if (attributeType == enmICHMetadataAttribute.mime_type)
			{
				sectionNameList.Add("emea-ct-3d-scan");
				sectionNameList.Add("emea-ct-leaf-cluster");
				sectionNameList.Add("ml-dosage-units-tabid");
				sectionNameList.Add("emea-synchronized-module-part");
			}
			else if (attributeType == enmICHMetadataAttribute.m1file_id)
			{
				sectionNameList.Add("emea-exemption-abeta");
			}
			else if (attributeType == enmICHMetadataAttribute.NUMBER_2011)
			{
				sectionNameList.Add("ectd:saving-context");
				sectionNameList.Add("emea-ct-supporting-document");
			}

			List<ValSectionMetadata> list = new List<ValSectionMetadata>();
			for (int c = 0; c < this.ICHSpecialSections.Count; c++)
			{
				ValSectionMetadata asl = this.ICHSpecialSections[c];
				string name = asl.Secion.Name;
				bool include = sectionNameList.Contains(name);
				if (include == true)
				{
					list.Add(asl);
				}
			}
			return list;
		}
		#endregion
	}
}
