/*
 * Cleans up a submission's sequence folder and its two XML backbones (ICH and regional), or only
 * reports what is inconsistent. UpdateSubmission reads option flags from the request and loads
 * both backbones. PrepareDataForUpdateSubmission then sorts every leaf into one of two groups:
 * leaves whose href resolves to an existing file, and placeholder leaves whose file is missing. It
 * also lists disk files that no leaf references. The enabled steps then remove placeholders and
 * leafless nodes, refresh checksums, save each backbone only when its change counter is above
 * zero, rewrite the checksum file, delete orphan files and prune empty folders. ReviewExceptions
 * changes nothing; it builds a ValSubmissionFrame and returns two XML reports through the
 * request's response.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;

using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Val;

namespace Prototype.Business.Builder
{
    /// <summary>
    /// Provides methods to clean up an Application in Seqence-Direcotry.
    /// All methods receive an Application Path as the base point of the
    /// file system seek
    /// </summary>
    public class CleanUpSubmissionUtil : IDisposable
    {
        /// <summary>
        /// Global references used by this class
        /// </summary>
        private Model.Logger.AuditLogger logger = null;
        /// <summary>
        /// Set only by ReviewExceptions; ReportExceptions reads it through GetSubmissionFrame, so
        /// the frame must be built and filled before reporting.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ValSubmissionFrame submissionFrame = null;
        /// <summary>
        /// Supplies the sequence and regional folder paths and loads and saves both backbones;
        /// created from the request in the constructor.
        /// </summary>
        private ManageSeqTocOutline seqTocOutline = null;
        /// <summary>
        /// Request given to the constructor; ReportExceptions writes its result into this request's
        /// Response, not into the one passed to ReviewExceptions.
        /// </summary>
        private RequestReader currentRequest = null;

        /// <summary>
        /// Option flags, reset from request attributes at the start of every UpdateSubmission; each
        /// one switches one cleanup step on or off.
        /// </summary>
        private Boolean removeEmptyFolders = false;
        private Boolean deleteOrphanFiles = false;
        private Boolean removePlaceholders = false;
        private Boolean removeUnwantedNodes = false;
        private Boolean updateHrefAndChecksums = false;
        private Boolean removeUnwantedAttributes = false;
        /// <summary>
        /// Number of edits made to the ICH backbone in the current update; SaveICHFile is called
        /// only when it is above zero.
        /// </summary>
        private int ichChangeCount = 0;
        /// <summary>
        /// Number of edits made to the regional backbone in the current update; SaveRegionalFile is
        /// called only when it is above zero.
        /// </summary>
        private int regionalChangeCount = 0;
        /// <summary>
        /// ICH leaf under a CTD node whose resolved path ends with AppParams.ItemToDelete,
        /// remembered so its checksum can be recomputed after the regional file has been saved.
        /// </summary>
        private XmlNode regionalLeaf = null;
        /// <summary>
        /// Resolved file path belonging to regionalLeaf; both fields must be set for
        /// UpdateRegionalLeafChecksum to act.
        /// </summary>
        private String regionalFilePath = null;

        /// <summary>
        /// Builds the audit logger under the runtime type name and the outline helper from the
        /// request, and keeps the request for later responses.
        /// </summary>
        public CleanUpSubmissionUtil( RequestReader request )
        {
            this.logger = new Model.Logger.AuditLogger( this.GetType().ToString() );
            this.seqTocOutline = new ManageSeqTocOutline( request );

            this.currentRequest = request;
        }

        private ValSubmissionFrame GetSubmissionFrame()
        {
            return this.submissionFrame;
        }
        private void SetSubmissionFrame( ValSubmissionFrame value )
        {
            this.submissionFrame = value;
        }

        /// <summary>
        /// Builds a fresh submission frame on the sequence folder, lets it walk sections and leaves
        /// and list the files, and then hands over to ReportExceptions.
        /// </summary>
        public void ReviewExceptions( RequestReader request )
        {
            this.SetSubmissionFrame( new ValSubmissionFrame( this.seqTocOutline.appInfo.SequenceFolderPath ) );
            this.GetSubmissionFrame().NaviageSectionsLeaves();
            this.GetSubmissionFrame().ReadFileList( XMLQuery.GetInitXmlDoc() );
            this.ReportExceptions();
        }

        /// <summary>
        /// The step order matters. Placeholders go before unwanted nodes, and the regional file is
        /// saved before its leaf checksum is hashed. That hash edits an ICH leaf, so the ICH file
        /// is saved afterwards, and only then is the checksum file rewritten. Files and folders are
        /// deleted last, after all XML edits.
        /// </summary>
        public void UpdateSubmission(RequestReader request)
        {
            /* Global Initilization of member variables */
            this.ichChangeCount = 0;
            this.regionalChangeCount = 0;
            this.regionalLeaf = null;
            this.regionalFilePath = null;

            // Each flag comes from the request attribute named on its line; a missing or false
            // value leaves that step disabled.
            this.removeEmptyFolders = TextOption.GetBoolFromString( request.GetAttributeValue(AppParams.UpdateAllChecksums) );
            this.deleteOrphanFiles = TextOption.GetBoolFromString( request.GetAttributeValue(AppParams.RemoveBackupFiles) );
            this.removePlaceholders = TextOption.GetBoolFromString( request.GetAttributeValue(AppParams.DeleteOrphanFiles) );
            this.removeUnwantedNodes = TextOption.GetBoolFromString( request.GetAttributeValue(AppParams.RemoveUnWantedNodes) );
            this.updateHrefAndChecksums = TextOption.GetBoolFromString( request.GetAttributeValue(AppParams.UpdateDocHRefAndChkSum) );
            this.removeUnwantedAttributes = TextOption.GetBoolFromString( request.GetAttributeValue(AppParams.RemoveUnWantedAttributes) );

            // Filled by PrepareDataForUpdateSubmission. lstLeafWithDocHref and
            // lstLeafWithDocObject are parallel: entry i of one is the file path of leaf i in the
            // other.
            List<XmlNode> lstPlaceholder = new List<XmlNode>();
            List<String> lstOrphanFiles = new List<String>();
            List<String> lstLeafWithDocHref = new List<String>();
            List<XmlNode> lstLeafWithDocObject = new List<XmlNode>();
            List<String> lstSequenceFiles = new List<String>();

            this.CollectFiles( this.seqTocOutline.appInfo.SequenceFolderPath, lstSequenceFiles );
            XmlNamespaceManager nmspc = null;
            List<XmlNode> lstAllSections = new List<XmlNode>();
            // Both backbones are loaded through the outline helper; the regional call also returns
            // its namespace manager.
            XmlDocument docICH = this.seqTocOutline.GetIchBackboneWithLock( request );
            XmlDocument docREG = this.seqTocOutline.GetRegionalBackboneWithLock( request, out nmspc );
            this.CollectLeafs( docICH.DocumentElement, true, lstAllSections );
            this.CollectLeafs( docREG.DocumentElement, false, lstAllSections );

            this.PrepareDataForUpdateSubmission(docICH, docREG, lstPlaceholder, lstOrphanFiles, lstLeafWithDocHref, lstLeafWithDocObject);

            // Removing placeholders first means a section that loses its last leaf here no longer
            // has any leaf, so RemoveUnwantedNodes drops it as well.
            if (this.removePlaceholders)
                this.RemovePlaceholders(lstPlaceholder, docICH, docREG);
            if (this.removeUnwantedNodes)
            {
                // The ICH pass starts at the document element with level 0, so the root is always
                // kept.
                this.RemoveUnwantedNodes(docICH.DocumentElement, true, 0, docICH, docREG);

                // The regional pass starts at the second child of the root with level 1. The root
                // and its first child are therefore never candidates, and the count check avoids
                // indexing past the end when there are fewer than two children.
                if (docREG.DocumentElement.ChildNodes.Count > 1)
                    this.RemoveUnwantedNodes(docREG.DocumentElement.ChildNodes[1], false, 1, docICH, docREG);
            }
            if ( this.updateHrefAndChecksums ) 
                this.UpdateLeafChecksums(lstLeafWithDocHref, lstLeafWithDocObject, docICH, docREG);
            // The regional backbone is saved here, before UpdateRegionalLeafChecksum hashes the
            // regional file.
            if ( this.regionalChangeCount > 0 ) 
                this.seqTocOutline.SaveRegionalFile(docREG);
            // Can raise ichChangeCount, which is why the ICH save comes after it.
            if ( this.updateHrefAndChecksums )
                this.UpdateRegionalLeafChecksum();
            if ( this.ichChangeCount > 0 ) 
                this.seqTocOutline.SaveICHFile(docICH);
            if ( this.updateHrefAndChecksums )
                this.UpdateChecksumFile();
            if ( this.deleteOrphanFiles )
                this.DeleteFiles(lstOrphanFiles);
            if ( this.removeEmptyFolders ) 
                this.RemoveEmptyFolders( this.seqTocOutline.appInfo.SequenceFolderPath , 0 );
        }

        /// <summary>
        /// Collects the folder tree depth first and deletes, in reverse order, every folder not
        /// marked valid. Children are handled before their parents this way. Example: root/a holds
        /// no files, root/a/b holds one, and root/c is empty; root/c is deleted, while a and b
        /// stay. Delete failures are swallowed, so a locked folder simply remains.
        /// </summary>
        private void RemoveEmptyFolders( String folderPath , int level )
        {
            List<String> lstAllValidItems = new List<String>();
            Dictionary<String,String> dicAllValidFolders = new Dictionary<String,String>();

            // Fills lstAllValidItems with every folder in pre-order and dicAllValidFolders with
            // the keys of folders that must stay.
            this.CollectFolders( folderPath , level , lstAllValidItems , dicAllValidFolders );

            for ( int i = lstAllValidItems.Count - 1 ; i >= 0 ; i -- )
            {
                String item = lstAllValidItems[i];
                String key = PathOptions.GetPathKey( item );
                if ( false == dicAllValidFolders.ContainsKey( key ) )
                {
                    // Item is not valid , Delete it ...
                    try
                    { 
                        Model.Lib.FileSystemOptions.DeleteFolder( item );
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Adds each folder to the list before its subfolders, which gives the pre-order that
        /// RemoveEmptyFolders walks backwards. The start folder (level 0) is always valid.
        /// </summary>
        private void CollectFolders( String folderPath , int level , List<String> lstAllValidItems , Dictionary<String,String> dicAllValidFolders )
        {
            lstAllValidItems.Add( folderPath );
            if ( level == 0 ) 
            {
                String key = PathOptions.GetPathKey( folderPath );
                dicAllValidFolders.Add( key , String.Empty );
            }

            // 3. Obtain Directory Contents
            DirectoryInfo cDir = new DirectoryInfo( folderPath );
            FileInfo[] files = cDir.GetFiles();
            DirectoryInfo[] dirs = cDir.GetDirectories();

            // 3.1 Folders containing files are valid, together with their parents
            Boolean bFiles = ( files != null && files.Length != 0 );
            if ( bFiles )
                this.MarkFolderAsValid( folderPath , dicAllValidFolders , level );

            // Obtain Subfolder
            if ( dirs != null )
            {
                for ( int i = 0 ; i < dirs.Length ; i ++ )
                {
                    DirectoryInfo directory = dirs[i];
                    this.CollectFolders( directory.FullName , level + 1 , lstAllValidItems , dicAllValidFolders );
                }
            }
        }

        /// <summary>
        /// Walks up from the folder at most level steps, adding keys as it goes. It stops at the
        /// first key already present, because that folder's ancestors were marked when it was
        /// added. Example: root/a/b at level 2 adds b and then a; root itself came from level 0.
        /// </summary>
        private void MarkFolderAsValid( String path , Dictionary<String,String> dicAllValidFolders , int level )
        {
            for ( int i = 0 ; i < level ; i ++ )
            {
                String key = PathOptions.GetPathKey( path );
                if ( false == dicAllValidFolders.ContainsKey( key ) ) dicAllValidFolders.Add( key , String.Empty );
                else break;
                // Moves to the parent folder for the next step up.
                path = PathOptions.GetFolderPath( path );
            }
        }

        /// <summary>
        /// Removes every collected node that is not an ancestor of a leaf, together with the
        /// level-0 start node. Nodes are visited in reverse pre-order, so descendants go before
        /// their ancestors. Each removal raises the counter of the document that owns the node.
        /// </summary>
        private void RemoveUnwantedNodes( XmlNode node , Boolean isICH , int nodeLevel , XmlDocument domICH , XmlDocument domREG )
        {
            // 1. Mark all relevant nodes in a 'Valid' list
            List<XmlNode> lstValidNodes = new List<XmlNode>();
            Dictionary<XmlNode,String> dicRelevantNodes = new Dictionary<XmlNode,String>();
            this.CollectNodes( node , isICH , nodeLevel , lstValidNodes , dicRelevantNodes );

            // 3. Remove all unnecessary nodes.
            for ( int i = lstValidNodes.Count - 1 ; i >= 0 ; i -- )
            {
                XmlNode x = lstValidNodes[i];
                Boolean added = dicRelevantNodes.ContainsKey( x );

                if ( false == added )
                {   // Remove this item, it is not relevant
                    Boolean isRegional = x.OwnerDocument.Equals( domREG );
                    if ( !isRegional ) this.ichChangeCount++;
                    else this.regionalChangeCount++;
                    // The null-conditional call skips nodes that have no parent.
                    x.ParentNode?.RemoveChild( x );
                }
            }
        }

        /// <summary>
        /// Pre-order walk that adds each element to the candidate list. A leaf is a terminal: its
        /// ancestors are marked relevant and its children are never visited. Only Text and Comment
        /// children are skipped; any other child node type becomes a candidate.
        /// </summary>
        private void CollectNodes( XmlNode node , Boolean isICH , int nodeLevel , List<XmlNode> lstValidNodes , Dictionary<XmlNode,String> dicRelevantNodes )
        {
            // 1. Set current node to the beginning.
            lstValidNodes.Add( node );

            // 2. Invalidate Leaf SubTree.
            Boolean bLeaf = TextOption.TextEquals( node.Name , ICTD_R31.e_NodeNames.leaf );
            // A leaf marks itself and its ancestor chain, so every section holding at least one
            // leaf survives.
            if ( bLeaf ) this.MarkNodeAsRelevant( node , dicRelevantNodes );
            else 
            {
                // 2.1 Add this root node into Valid Root Folder as 'Key' and set an empty value as identifier.
                if ( nodeLevel == 0 ) dicRelevantNodes.Add( node , String.Empty );

                // 4. Iterate Child Nodes - Recursive Call for each Child.
                for ( int i = 0 ; i < node.ChildNodes.Count ; i ++ )
                {
                    XmlNode child = node.ChildNodes[i];
                    Boolean textOrComment = ( child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.Comment );

                    // Skip to Next Child
                    if ( textOrComment ) continue;

                    // Start New Recursive Call
                    this.CollectNodes( child , isICH , nodeLevel + 1 , lstValidNodes , dicRelevantNodes );
                }
            }
        }
        /// <summary>
        /// Climbs from the leaf towards the root, marking each node. It stops at the document
        /// element, which is never marked here, or at the first node already marked, since its
        /// ancestors were marked earlier.
        /// </summary>
        private void MarkNodeAsRelevant( XmlNode node , Dictionary<XmlNode,String> dicRelevantNodes )
        {
            do
            {
                // Check whether we have reached the end of our XmlTree ...
                Boolean doEqual = node.OwnerDocument.DocumentElement.Equals( node );
                if ( doEqual ) break;

                // True when the node is not yet in the dictionary.
                Boolean relevantContainsNode = false == dicRelevantNodes.ContainsKey( node );

                if ( relevantContainsNode ) dicRelevantNodes.Add( node , String.Empty );
                else break;

                node = node.ParentNode;
            }
            while ( node != null );
        }
        /// <summary>
        /// Takes the MD5 of the change-list file in the sequence folder and compares it with the
        /// stored text of the checksum file. It writes the new value only if the checksum file is
        /// absent or the two texts differ under TextEquals.
        /// </summary>
        private void UpdateChecksumFile()
        {
            String path = PathOptions.Combine( this.seqTocOutline.appInfo.SequenceFolderPath , AppParams.ChecksumFileName );

            String originalChecksum = null;
            if ( FileSystemOptions.VerifyFileExists( path ) )
                originalChecksum = FileSystemOptions.GetFileContents( path );

            // 4. Open a New Checksum File
            ChecksumOptions cksum = new ChecksumOptions();
            String modified = PathOptions.Combine( this.seqTocOutline.appInfo.SequenceFolderPath , AppParams.ChangeListFileName );
            String newChecksum = cksum.GetMD5OfFile( modified );

            Boolean notOriginal = originalChecksum == null || false == TextOption.TextEquals( newChecksum , originalChecksum );
            if ( notOriginal )
                FileSystemOptions.SaveFileContents( path , newChecksum );
        }

        /// <summary>
        /// Needs UpdateLeafChecksums to have recorded regionalLeaf and regionalFilePath, and runs
        /// after the regional save so the hash covers the saved content. A changed value raises
        /// ichChangeCount because the leaf lives in the ICH backbone.
        /// </summary>
        private void UpdateRegionalLeafChecksum()
        {
            if ( this.regionalLeaf == null || this.regionalFilePath == null ) return;
            String originalChecksum = XMLQuery.GetOriginalAttribute( this.regionalLeaf , ICTD_R31.e_AttrNames.checksum );
            ChecksumOptions cksum = new ChecksumOptions();
            String newChecksum = cksum.GetMD5OfFile( this.regionalFilePath );

            Boolean notOriginal = originalChecksum == null || false == TextOption.TextEquals( newChecksum , originalChecksum );
            if ( notOriginal )
            {
                ((XmlElement) this.regionalLeaf).SetAttribute( ICTD_R31.e_AttrNames.checksum , newChecksum );
                this.ichChangeCount ++;
            }
        }

        /// <summary>
        /// Walks the parallel lists built by PrepareDataForUpdateSubmission; every path there
        /// pointed to an existing file when the lists were built. A missing checksum attribute
        /// counts as a change, so the attribute gets written.
        /// </summary>
        private void UpdateLeafChecksums( List<String> lstLeafFiles , List<XmlNode> lstLeafs , XmlDocument docICH , XmlDocument docREG)
        {
            for ( int i = 0 ; i < lstLeafs.Count ; i ++ )
            {
                XmlNode leaf = lstLeafs[i]; 
                String path = lstLeafFiles[i];

                Boolean isRegional = leaf.OwnerDocument.Equals( docREG );
                // Only an ICH leaf directly under a CTD node can be picked as the regional leaf;
                // if several match, the last one wins.
                if ( !isRegional && TextOption.TextEquals( leaf.ParentNode.Name , ICTD_R31.e_NodeNames.CTD ) )
                {
                    if ( path.ToLower().EndsWith( AppParams.ItemToDelete ) ) 
                    {
                        this.regionalLeaf = leaf;
                        this.regionalFilePath = path;
                    }
                }

                String originalChecksum = XMLQuery.GetOriginalAttribute( leaf , ICTD_R31.e_AttrNames.checksum );
                // The MD5 is computed on the current file content, and the leaf's checksum
                // attribute is compared with it.
                ChecksumOptions cksum = new ChecksumOptions();
                String newChecksum = cksum.GetMD5OfFile( path );

                Boolean notOriginal = originalChecksum == null || false == TextOption.TextEquals( newChecksum , originalChecksum );
                if ( notOriginal )
                {
                    ((XmlElement) leaf).SetAttribute( ICTD_R31.e_AttrNames.checksum , newChecksum );
                    if ( !isRegional ) this.ichChangeCount ++;
                    else this.regionalChangeCount ++;
                }
            }
        }
        
        /// <summary>
        /// Detaches each placeholder leaf (one whose file was missing) from its parent and raises
        /// the counter of the document that owns it.
        /// </summary>
        private void RemovePlaceholders( List<XmlNode> lstPlaceholder , XmlDocument docICH , XmlDocument docREG )
        {
            for ( int i = 0 ; i < lstPlaceholder.Count ; i ++ )
            {
                XmlNode node = lstPlaceholder[i];
                Boolean owned = node.OwnerDocument.Equals( docREG );
                if ( !owned ) this.ichChangeCount++;
                else this.regionalChangeCount++;
                node.ParentNode.RemoveChild( node );
            }
        }
        /// <summary>
        /// Deletes each listed file that still exists; paths that are already gone are skipped
        /// without error.
        /// </summary>
        private void DeleteFiles( List<String> lstOrphanFiles )
        {
            for ( int i = 0 ; i < lstOrphanFiles.Count ; i ++ )
            {
                String path = lstOrphanFiles[i];
                Boolean isFile = FileSystemOptions.VerifyFileExists( path );
                if ( isFile ) FileSystemOptions.DeleteFile( path );
            }
        }

        /// <remarks>
        /// Method Description: Iterate Node List and Update Href and Checksum Values
        /// </remarks>
        public void PrepareDataForUpdateSubmission( XmlDocument docICH , XmlDocument docREG , List<XmlNode> lstPlaceholder ,
            List<String> lstOrphanFiles , List<String> lstLeafWithDocHref , List<XmlNode> lstLeafWithDocObject )
        {
            // Lists every file under the sequence folder, including subfolders, as path keys; this
            // drives the orphan search below.
            List<String> lstAllSequenceFiles = new List<String>();
            this.CollectFiles( this.seqTocOutline.appInfo.SequenceFolderPath , lstAllSequenceFiles );

            // 1. Compile a list of Leaf Element
            List<XmlNode> lstLeafs = new List<XmlNode>();
            this.CollectLeafs( docICH.DocumentElement , true , lstLeafs );
            this.CollectLeafs( docREG.DocumentElement , false , lstLeafs );

            // 1.2 Process all files related by relative path
            Dictionary<String,String> dicAllValidFiles = new Dictionary<String,String>();
            String path , path2;
            for ( int i = 0 ; i < lstLeafs.Count ; i ++ )
            {
                XmlNode leaf = lstLeafs[i];
                // A missing operation attribute becomes an empty string so the delete comparison
                // below cannot fail on null.
                String operation = XMLQuery.GetOriginalAttribute( leaf , ICTD_R31.e_AttrNames.Operation ) ?? String.Empty;
                String docHref = XMLQuery.GetOriginalAttribute( leaf , ICTD_R31.e_AttrNames.href );
                String relPath = docHref ?? String.Empty;

                // Leaves with operation delete are neither valid nor placeholders, so a file on
                // disk matching their href ends up in the orphan list.
                if ( operation == ICTD_R31.e_AttrValues.delete ) continue; // No Action needed here ...
                if ( TextOption.IsEmpty( relPath ) ) continue; // Besure that we may look into a doc-object

                path = String.Empty;
                // A regional leaf's href is resolved against the regional folder, any other leaf's
                // href against the sequence folder.
                if ( docREG.Equals( leaf.OwnerDocument ) ) // [1] Search it int the Regional part of the backbone
                    path = PathOptions.Combine( this.seqTocOutline.appInfo.RegionalFolderPath , relPath ); 
                else // [2] Ordinary File from the Sequence (elementray) Folder
                    path = PathOptions.Combine( this.seqTocOutline.appInfo.SequenceFolderPath , relPath );

                // If canonicalization throws, the combined path is used unchanged.
                try     {   path = PathOptions.GetCanonicalPath( path );   }
                catch   {}

                Boolean isFile = FileSystemOptions.VerifyFileExists( path );
                // An existing file goes into both parallel lists; a missing one makes its leaf a
                // placeholder.
                if ( isFile ) // [1] If path exits , break it and add item to 'LeafWithDocHref' and 'LeafWithDocObject'
                {
                    lstLeafWithDocHref.Add( path );
                    lstLeafWithDocObject.Add( leaf );

                    // The dictionary stores each key once, even when several leaves reference the
                    // same file; the parallel lists still get one entry per leaf.
                    path2 = PathOptions.GetPathKey( path );
                    Boolean added = dicAllValidFiles.ContainsKey( path2 );
                    if ( !added ) dicAllValidFiles.Add( path2 , String.Empty );
                }
                else
                {
                    lstPlaceholder.Add( leaf ); // [2] else add it as a Placeholder
                }
            }   // End for Maxsize of 'lstLeafs'

            // 2. Remove all orphan files
            String iChange = PathOptions.Combine( this.seqTocOutline.appInfo.SequenceFolderPath , AppParams.ChangeListFileName );
            String iBackup = PathOptions.Combine( this.seqTocOutline.appInfo.SequenceFolderPath , AppParams.ChecksumFileName );
            Dictionary<String,String> dicFilesToIngnore = new Dictionary<String,String>();
            dicFilesToIngnore.Add( PathOptions.GetPathKey( iChange ) , String.Empty );
            dicFilesToIngnore.Add( PathOptions.GetPathKey( iBackup ) , String.Empty );

            // The separator is appended so that a sibling whose name only begins with the extended
            // folder's name is not skipped.
            String extNode = PathOptions.Combine( this.seqTocOutline.appInfo.SequenceFolderPath , ICTD_R31.e_NodeNames.extended_element_folder );
            String folder = PathOptions.GetPathKey( extNode );
            folder += PathOptions.DirectorySeparatorChar;

            for ( int i = 0 ; i < lstAllSequenceFiles.Count ; i ++ )
            {
                String allPath = lstAllSequenceFiles[i];
                // CollectFiles already stored path keys, so this lookup key equals the stored
                // entry, and lstOrphanFiles receives paths in key form.
                String allPathKey = PathOptions.GetPathKey( allPath );

                // Skip files located into Extended element Folder
                if ( allPathKey.StartsWith( folder ) ) continue;

                // Ignore Files 'e' and 'b' from a Treatment
                Boolean ignoreFile = dicFilesToIngnore.ContainsKey( allPathKey );
                if ( ignoreFile ) continue;

                Boolean exist = dicAllValidFiles.ContainsKey( allPathKey );
                if ( !exist ) lstOrphanFiles.Add( allPath );
            }
        }

        /// <summary>
        /// Pre-order collection of leaf elements; it does not descend into a leaf, and it skips
        /// Text and Comment children.
        /// </summary>
        private void CollectLeafs( XmlNode node , Boolean isICH , List<XmlNode> lstAllLeafs )
        {
            Boolean bLeaf = TextOption.TextEquals( node.Name , ICTD_R31.e_NodeNames.leaf );
            if ( bLeaf ) lstAllLeafs.Add( node );
            else
            {
                for ( int i = 0 ; i < node.ChildNodes.Count ; i ++ )
                {
                    XmlNode child = node.ChildNodes[i];

                    Boolean textOrComment = ( child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.Comment );

                    // Skip to Next Child
                    if ( textOrComment ) continue;

                    this.CollectLeafs( child , isICH , lstAllLeafs );
                }
            }
        }

        /// <summary>
        /// Recursively collects the path key of every file under the folder, parent files before
        /// subfolder files.
        /// </summary>
        private void CollectFiles( String folderPath , List<String> lstAllFsFiles )
        {
            DirectoryInfo cDir = new DirectoryInfo( folderPath );
            FileInfo[] files = cDir.GetFiles();
            DirectoryInfo[] dirs = cDir.GetDirectories();

            Boolean bFiles = ( files != null );
            if ( bFiles )
            {
                for ( int i = 0 ; i < files.Length ; i ++ )
                {
                    FileInfo info = files[i];
                    lstAllFsFiles.Add( PathOptions.GetPathKey( info.FullName ) );
                }
            }

            // Obtain Subfolder
            Boolean bDirs = ( dirs != null );
            if ( bDirs ) 
            {
                for ( int i = 0 ; i < dirs.Length ; i ++ )
                {
                    DirectoryInfo directory = dirs[i];
                    this.CollectFiles( directory.FullName , lstAllFsFiles );
                }
            }
        }

        /// <summary>
        /// Builds two reports and returns them through the response in this order. rspDoc lists
        /// files that no existing leaf file accounts for, as relative paths. newDoc lists
        /// non-delete leaves whose document does not exist, with their href, title and section
        /// path. Leaves with an empty href are not reported.
        /// </summary>
        private void ReportExceptions()
        {
            XmlDocument rspDoc = XMLQuery.GetInitXmlDoc();
            XmlDocument newDoc = XMLQuery.GetInitXmlDoc();
            String iChange = PathOptions.Combine( this.GetSubmissionFrame().sequenceFolderPath , AppParams.ChangeListFileName );
            String iBackup = PathOptions.Combine( this.GetSubmissionFrame().sequenceFolderPath , AppParams.ChecksumFileName );
            Dictionary<String,String> dicFilesToIngnore = new Dictionary<String,String>();
            Dictionary<String,String> dicAllELeafFiles = new Dictionary<String,String>();

            // 1. Regard files 'e' and 'b' as exceptions
            dicFilesToIngnore.Add( PathOptions.GetPathKey( iChange ) , String.Empty );
            dicFilesToIngnore.Add( PathOptions.GetPathKey( iBackup ) , String.Empty );

            // 2. Obtain the List of File Names 'known' by the SubmissionFrame Object
            for ( int i = 0 ; i < this.GetSubmissionFrame().Leaves.Count ; i ++ )
            {
                XmlNode leaf = this.GetSubmissionFrame().Leaves[i].Leaf;
                String operation = XMLQuery.GetOriginalAttribute( leaf , ICTD_R31.e_AttrNames.Operation ) ?? String.Empty;
                String docHref = XMLQuery.GetOriginalAttribute( leaf , ICTD_R31.e_AttrNames.href );
                String relPath = docHref ?? String.Empty;

                if ( operation == ICTD_R31.e_AttrValues.delete ) continue;
                if ( TextOption.IsEmpty( relPath ) ) continue;

                // Existence comes from the frame's document record for the leaf, not from a fresh
                // disk check.
                Boolean fExists = this.GetSubmissionFrame().Leaves[i].Doc.exists;
                if ( fExists )
                {
                    String path = this.GetSubmissionFrame().Leaves[i].Doc.FilePath;
                    String key = PathOptions.GetPathKey( path );
                    
                    Boolean added = dicAllELeafFiles.ContainsKey( key );
                    if ( !added ) dicAllELeafFiles.Add( key , String.Empty );
                }
                else
                {
                    // Create Response from original eCTD-v3.x Leaf Element
                    XmlElement node = newDoc.CreateElement( ICTD_R31.e_NodeNames.leaf );
                    node.SetAttribute( ICTD_R31.e_AttrNames.href , relPath );

                    // -> Copy Title from original doc
                    String leafTitle = XMLQuery.GetEctdLeafTitle( leaf );
                    node.SetAttribute( ICTD_R31.e_AttrNames.Title , leafTitle );

                    // -> Parent Path
                    String parentPath = this.GetLeafParentPath( leaf );
                    node.SetAttribute( ICTD_R31.e_AttrNames.Path , parentPath );

                    // Add Report Item
                    newDoc.DocumentElement.AppendChild( node );
                }
            }   // End for Maxsize of 'lstLeafs'

            // 2. Report all orphan files not already related to a 'LeafElement'.
            String extNode = PathOptions.Combine( this.GetSubmissionFrame().sequenceFolderPath , ICTD_R31.e_NodeNames.extended_element_folder );
            String folder = PathOptions.GetPathKey( extNode );
            folder += PathOptions.DirectorySeparatorChar;

            for ( int i = 0 ; i < this.GetSubmissionFrame().lstFSFiles.Count ; i ++ )
            {
                String allPath = this.GetSubmissionFrame().lstFSFiles[i];
                String allPathKey = PathOptions.GetPathKey( allPath );

                // Skip files located into Extended element Folder
                if ( allPathKey.StartsWith( folder ) ) continue;

                // Ignore Files 'e' and 'b' from a Treatment
                Boolean ignoreFile = dicFilesToIngnore.ContainsKey( allPathKey );
                if ( ignoreFile ) continue;

                Boolean exist = dicAllELeafFiles.ContainsKey( allPathKey );
                if ( !exist ) 
                {
                    // Create Response Item based on found file
                    String relPath = this.GetSubmissionFrame().GetRelativePath( allPath );

                    XmlElement item = rspDoc.CreateElement( ICTD_R31.e_AttrValues.relPath );
                    item.SetAttribute( ICTD_R31.e_AttrNames.relPath , relPath );

                    // Add Report Item
                    rspDoc.DocumentElement.AppendChild( item );
                }
            }

            // !!! RESPONSE !!!
            this.currentRequest.Response.SetStatusAsSuccess( rspDoc.OuterXml , newDoc.OuterXml );
        }

        /// <summary>
        /// Collects the display texts of the leaf's ancestor sections from the top down, leaving
        /// out the root and the leaf. The first text containing ModuleOne or ModuleFive becomes the
        /// start and ends the search. Failing that, the last text starting with one of the other
        /// module prefixes is used, and failing both, index 0.
        /// </summary>
        private String GetLeafParentPath( XmlNode leaf )
        {
            String path = String.Empty;
            XmlNode node = leaf;

            List<String> lstScecNodes = new List<String>();
            do
            {
                Boolean isROOT = ( node == node.OwnerDocument.DocumentElement );
                if ( isROOT ) break;

                Boolean leaf2 = TextOption.TextEquals( node.Name , ICTD_R31.e_NodeNames.leaf );
                if ( !leaf2 )
                {
                    String value = this.GetSectionDisplayText( node );
                    lstScecNodes.Insert( 0 , value );
                }
                node = node.ParentNode;
            }
            while ( node != null );

            // 1. Determine Startindex 'Mod 1 or Mod 5' > 'm1' or 'm5'
            int startIndex = 0;
            for ( int i = 0 ; i < lstScecNodes.Count ; i ++ )
            {
                String item = lstScecNodes[i];
                Boolean contains = item.Contains( AppParams.ModuleOne ) || item.Contains( AppParams.ModuleFive );
                if ( contains )
                {
                    startIndex = i;
                    break;
                }
                Boolean starts = item.StartsWith( AppParams.ModuleTwo ) || item.StartsWith( AppParams.ModuleThree ) 
                              || item.StartsWith( AppParams.ModuleFour ) || item.StartsWith( AppParams.ModuleSeventeen ) 
                              || item.StartsWith( AppParams.ModuleTwo ); 
                if ( starts ) startIndex = i;
            }

            // 2. Concatenate Path List 'text'
            for ( int i = startIndex ; i < lstScecNodes.Count ; i ++ )
            {
                String item = lstScecNodes[i];
                // Each part is prefixed with AppParams.DrPath.
                path += AppParams.DrPath + item;
            }

            // Trimming removes any leading or trailing '/' left by the prefixes.
            path = path.Trim( '/' );

            return path;
        }

        /// <summary>
        /// Creates a new eCTDQuery for each call and returns its display text for the section node.
        /// </summary>
        private String GetSectionDisplayText( XmlNode node )
        {
            eCTDQuery v3 = new eCTDQuery();
            String text = v3.GetSectionDisplayText( node );
            return text;
        }

        /// <summary>
        /// Drops the logger and outline references and suppresses finalization; the frame and
        /// request references are left as they are.
        /// </summary>
        public void Dispose()
        {
            this.logger = null;
            this.seqTocOutline = null;

            GC.SuppressFinalize( this );
        }
    }
}
