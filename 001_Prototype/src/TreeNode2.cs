/*
 * Wraps one XmlNode as a bindable WPF tree item. The constructor reads the node's ectd:Documents
 * attribute to choose a NodeKind, the display text, the icon paths and the Key, and each bound
 * property setter raises PropertyChanged. Owner builds a slash path in Label from the owner's
 * Label and this node's Key, and that path, or Key for leaf documents, is the entry under which
 * UpdateExpandState records expansion in a dictionary owned by the workspace control.
 * RestoreExpandState reads that dictionary back. Selection and expansion are forwarded to the
 * workspace, which is treated as a builder or a viewer depending on its type name. For the ICH
 * region, group titles are replaced from a static label table loaded once from two configuration
 * XML files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Media;
using System.ComponentModel;
using Prototype.Business.Model.Lib;
using System.Windows;
using Prototype.Business.Model.Config;

/// <summary>
/// Each instance is one row of a bound tree view. It holds the source XmlNode, the hosting
/// workspace control and the display state, and its setters notify bindings so the view refreshes
/// when they run.
/// </summary>
public sealed class TreeNode2 : INotifyPropertyChanged
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private PropertyChangedEventHandler propertyChanged;

    /// <summary>
    /// Fixed at construction. It decides whether a leaf title gets its sequence suffix, whether
    /// selection is forwarded, and whether the expansion-key prefix is "Exp" or "Vis".
    /// </summary>
    private NodeLevel mode;
    /// <summary>
    /// Slash path set by Owner from the owner's Label and this Key. For example, an owner Label of
    /// "/m1" and a Key of "m12" give "/m1/m12". Leaf documents never get one.
    /// </summary>
    private string label;
    private ObservableCollection<TreeNode2> childList;
    /// <summary>
    /// Set only through Parent(...). The ancestor walks below follow owner, not this field.
    /// </summary>
    private TreeNode2 parent = null;
    private string key;
    private string text;
    /// <summary>
    /// Shared by every instance and filled once by LoadLabels. Its keys have the form
    /// "&lt;reference&gt;, &lt;key&gt;", lower-cased and trimmed.
    /// </summary>
    private static Dictionary<string, string> labelTable;
    private Brush brushColor = new SolidColorBrush(Colors.Black);
    private double maskOpacity = 1.0;
    private UserControl workspace = null;
    private TreeNode2 owner = null;
    private bool isExpanded = false;
    private bool isSelected = false;
    private Visibility nodeVisibility = Visibility.Visible;
    private System.Xml.XmlNode source = null;
    private bool editable = true;
    private bool crossRefEnabled = true;
    private NodeKind nodeType;
    private string sectionImage = "../Images/file-icon_standard_16x16.gif";
    private string operationImage = string.Empty;

    private Visibility leafImageVisibility = Visibility.Collapsed;

    private Visibility crossRefImageVisibility = Visibility.Collapsed;

    /// <summary>
    /// Requires a non-null obj, because obj.Name is read first. Key starts as the element name and
    /// is rebuilt at the end of the constructor for every kind except LeafDocument.
    /// </summary>
    public TreeNode2(XmlNode obj, NodeLevel pAppMode, UserControl UCtrViewerWorkspace)
    {
        childList = new ObservableCollection<TreeNode2>();

        this.Key = obj.Name;

        source = obj; // 리프 노드에 대한 참조.
        editable = true; // 노드 표시 유무

        // Must be assigned before the branch below, because IsIchRegion and GetLangCode read it in
        // the default case.
        workspace = UCtrViewerWorkspace;
        this.Mode(pAppMode);

        string nodeDocument = XMLQuery.GetAttribute(obj, "ectd:Documents");
        string nodeOperation = XMLQuery.GetAttribute(obj, "ectd:Operation");

        // Only the exact value "Current-View" dims the node to 0.4. Any other non-empty value
        // leaves the opacity at 1.0.
        if (nodeOperation.Length > 0)
        {
            if (TextOption.TextEquals(nodeOperation, "Current-View"))
            {
                MaskOpacity = 0.4;
            }
        }

        if (TextOption.TextEquals(nodeDocument, "Current-View"))
        {
            this.Text = "Current View";
            this.NodeType(NodeKind.RootNode);
            this.sectionImage = "../Images/docs-icon_standard_16x16.gif";
        }
        else if (TextOption.TextEquals(nodeDocument, "Leaf-Document"))
        {
            this.NodeType(NodeKind.LeafDocument);
            // A leaf's Key is its ectd:ID. It stays that way because the Key rebuild at the end of
            // the constructor skips leaf documents.
            this.Key = XMLQuery.GetAttribute(obj, "ectd:ID");
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LeafTitle");

            // Only view and edit modes add the sequence suffix. For example, title "Report" with
            // sequence "0003" becomes "Report (-0003-)". AppModeViewWithChanges, which Clone uses,
            // keeps the plain title.
            if (pAppMode == NodeLevel.AppModeView || pAppMode == NodeLevel.AppModeEdit)
            {

                // When there is no ectd:LeafTitle, the last path entry of the trimmed href is
                // used. This stays empty if the href is empty.
                if (TextOption.IsEmpty(Text))
                {
                    Text = this.GetLeafTitleFromHref(obj);
                }


                string sequence = XMLQuery.GetAttribute(obj, "ectd:Sequence");
                this.Text = Text + " (-" + sequence + "-)";
            }

            this.sectionImage = "../Images/docs-icon_standard_16x16.gif"; // 노드 이미지
            this.operationImage = "../Images/File.gif"; // 단말 노드 상태 이미지


            string nodeOperationType = XMLQuery.GetAttribute(obj, "ectd:AppliesTo");

            string nodeHrefValue = XMLQuery.GetEctdLeafHref(obj);

            string nodeExtType = PathOptions.GetExtension(nodeHrefValue);

            // For allowed extensions, the icon file name is built by inserting the extension
            // returned by PathOptions.GetExtension. Any other extension falls back to the generic
            // file icon.
            if (ExtensionFilter.IsAllowedExtension(nodeExtType))
            {
                this.sectionImage = "../Images/image-" + nodeExtType + "-icon_standard_16x16.gif";
            }
            else
                this.sectionImage = "../Images/file-icon_standard_16x16.gif";

            // The attribute only has to be present, with any value, for the leaf to be marked not
            // editable.
            if (obj.Attributes.GetNamedItem("WithDrawn") != null) editable = false;

            // The AppliesTo value chooses the status image. A value matching none of the three
            // cases keeps File.gif.
            if (TextOption.TextEquals(nodeOperationType, GlobalConstants.ICON_LEAFNEW))
            {
                this.operationImage = "../Images/plus-sign-icon_standard_13x13.png";
            }
            else if (TextOption.TextEquals(nodeOperationType, "replace"))
            {
                this.operationImage = "../Images/pen-icon_standard_15x15.png";
            }
            else if (TextOption.TextEquals(nodeOperationType, "delete"))
            {
                this.operationImage = "minusicon.PNG";
            }


            // The attribute only has to be present for the leaf to be coloured violet.
            // CrossRefEnabled(true) later overwrites this with green.
            if (obj.Attributes.GetNamedItem("xmlns:ectd") != null)
            {
                brushColor = new SolidColorBrush(Colors.Violet);
            }

            // The field already holds this value. Assigning it through the property only raises
            // PropertyChanged for OperationImage.
            this.OperationImage = this.operationImage;

            this.IsLeafImageVisible = Visibility.Visible;
        }
        else if (TextOption.TextEquals(nodeDocument, "Related-Documents"))
        {
            this.NodeType(NodeKind.RelatedDocuments);
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LeafTitle");
            this.sectionImage = "../Images/related-docs.png";
        }
        else if (TextOption.TextEquals(nodeDocument, "Cross-Reference-Subset-Definition"))
        {
            this.NodeType(NodeKind.CrossReferenceSubset);
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LabelReference") + ": " + XMLQuery.GetAttribute(obj, "ectd:LeafTitle");

            this.sectionImage = "../Images/xRefSet.gif";
        }
        else if (TextOption.TextEquals(nodeDocument, "Lifecycle-Grouping"))
        {
            this.NodeType(NodeKind.LifecycleGrouping);
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LifecycleGrpTitle");
            this.sectionImage = "../Images/lifeCycle.gif";
        }
        else if (TextOption.TextEquals(nodeDocument, "Cross-Reference-Grouping"))
        {
            this.NodeType(NodeKind.CrossReferenceGrouping);
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LabelReference");
            this.sectionImage = "../Images/crossRef.gif";
        }
        else if (TextOption.TextEquals(nodeDocument, "Legacy-Publishing-Grouping"))
        {
            this.NodeType(NodeKind.LegacyPublishingGrouping);
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LabelReference");
            this.sectionImage = "../Images/LegacyTree.png";
        }
        else if (TextOption.TextEquals(nodeDocument, "Publishing-Grouping"))
        {
            // This shares ItemModule11 with the default branch, so FindAncestorText and
            // FindTextOfKind stop at it just as they do at ordinary group nodes.
            this.NodeType(NodeKind.ItemModule11);
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LifecycleGrpTitle");
            this.sectionImage = "../Images/LegacyTree.png";
        }
        else if (TextOption.TextEquals(nodeDocument, "Checksums"))
        {
            this.NodeType(NodeKind.ItemModule14);
            // For example, Label "A" and LeafTitle "B" give "A (-B-)".
            this.Text = XMLQuery.GetAttribute(obj, "ectd:Label") + " (-" + XMLQuery.GetAttribute(obj, "ectd:LeafTitle") + "-)";
            this.sectionImage = "../Images/file-icon_standard_16x16.gif";
        }
        else if (TextOption.TextEquals(nodeDocument, "Checksum"))
        {
            this.NodeType(NodeKind.ItemModule15);
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LifecycleGrpTitle");
            this.sectionImage = "../Images/file-icon_standard_16x16.gif";
        }
        else if (TextOption.TextEquals(nodeDocument, "Cross-Reference-Definition"))
        {
            this.NodeType(NodeKind.CrossReferenceDefinition);
            this.Text = XMLQuery.GetAttribute(obj, "ectd:Title");
            this.sectionImage = "../Images/file-icon_standard_16x16.gif";
        }
        else
        {
            // Every ectd:Documents value not matched above, including an empty one, lands here as
            // ItemModule11.
            this.NodeType(NodeKind.ItemModule11); // Node
            this.Text = XMLQuery.GetAttribute(obj, "ectd:LifecycleGrpTitle");
            this.sectionImage = "../Images/file-icon_standard_16x16.gif";

            // ICH Grouping 노드일 경우.

            if (this.IsIchRegion() == true)
            {
                this.LoadLabels();

                string langCode = GetLangCode();

                // The language code comes from the viewer's GetChinaLangCode. An "ICH" result
                // selects the "Metadata" entry, and any other result selects "Metadata Indicator".
                if (TextOption.TextEquals(langCode, "ICH"))
                {
                    // The lookup key is the element name plus ", metadata", lower-cased. A miss
                    // keeps the LifecycleGrpTitle text.
                    Text = LookupLabel(obj.Name, "Metadata", Text);
                }
                else
                {
                    Text = LookupLabel(obj.Name, "Metadata Indicator", Text);
                }

                // Writes the resolved title back into the source XML. A later construction from
                // the same node, such as Clone, then starts from the replaced title.
                XMLQuery.SetAttribute(obj, "ectd:LifecycleGrpTitle", Text);
            }
        }

        // if node contains sub-elements

        if (obj != null && obj.Attributes.GetNamedItem("sub-elements") != null)
        {
            this.Text = this.Text + " <*>" + XMLQuery.GetAttribute(obj, "sub-elements");
        }


        // A non-leaf Key is the element name followed by a non-empty ectd:ID. For example, "m1"
        // with ID "5" gives "m15". Owner builds Label from this Key, so Owner must be called after
        // construction.
        if (NodeType() != NodeKind.LeafDocument)
        {
            string strNodeName = obj.Name;

            string albelForLeaf = XMLQuery.GetAttribute(obj, "ectd:ID");

            if (!TextOption.IsEmpty(albelForLeaf))
            {
                strNodeName += albelForLeaf;
            }

            this.Key = strNodeName;
        }
    }

    /// <summary>
    /// The lock-free accessors read the current delegate and combine or remove the handler. They
    /// retry when CompareExchange reports that another thread replaced the delegate in between.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        [System.Diagnostics.DebuggerNonUserCode]
        add
        {

            PropertyChangedEventHandler hold;
            PropertyChangedEventHandler xhold = this.propertyChanged;
            do
            {
                hold = xhold;
                PropertyChangedEventHandler combined = (PropertyChangedEventHandler)System.Delegate.Combine(hold, value);
                // CompareExchange returns the value it found. If that differs from hold, the swap
                // did not happen and the loop repeats with the newer delegate.
                xhold = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, combined, hold);
            } while (xhold != hold);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        remove
        {

            PropertyChangedEventHandler hold;
            PropertyChangedEventHandler xhold = this.propertyChanged;
            do
            {
                hold = xhold;
                PropertyChangedEventHandler removed = (PropertyChangedEventHandler)System.Delegate.Remove(hold, value);
                xhold = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, removed, hold);
            } while (xhold != hold);
        }
    }

    public NodeLevel Mode()
    {
        return mode;
    }

    public void Mode(NodeLevel pAppMode)
    {
        mode = pAppMode;
    }

    public string Label()
    {
        return label;
    }

    /// <summary>
    /// Unlike the bound properties, this setter raises no PropertyChanged.
    /// </summary>
    public void Label(string sPath)
    {
        label = sPath;
    }

    public TreeNode2 Parent()
    {
        return parent;
    }

    public void Parent(TreeNode2 pParentNode)
    {
        parent = pParentNode;
    }

    public bool Editable()
    {
        return editable;
    }

    public void Editable(bool isEditable)
    {
        editable = isEditable;
    }

    public bool CrossRefEnabled()
    {
        return crossRefEnabled;
    }

    /// <summary>
    /// Enabling sets the colour to green and shows the cross-reference image. Disabling only hides
    /// the image, because UpdateCrossRefColor acts only when enabled, so any earlier green remains.
    /// </summary>
    public void CrossRefEnabled(bool enabled)
    {
        crossRefEnabled = enabled;

        this.UpdateCrossRefColor();

        if (crossRefEnabled == true)
        {
            IsCrossRefImageVisible = Visibility.Visible;
        }
        else
        {
            IsCrossRefImageVisible = Visibility.Collapsed;
        }

        this.OnPropertyChanged("ab");
    }

    private void UpdateCrossRefColor()
    {
        if (this.CrossRefEnabled() == true)
        {
            Color = new SolidColorBrush(Colors.Green);
        }
    }

    public NodeKind NodeType()
    {
        return nodeType;
    }

    public void NodeType(NodeKind kind)
    {
        nodeType = kind;
    }


    public XmlNode Source()
    {
        return source;
    }

    public void Source(XmlNode node)
    {
        source = node;
    }

    /// <summary>
    /// This setter and the bound setters below raise PropertyChanged on every assignment, even when
    /// the value is unchanged.
    /// </summary>
    public Visibility IsCrossRefImageVisible
    {
        get
        {
            return crossRefImageVisibility;
        }
        set
        {
            crossRefImageVisibility = value;

            this.OnPropertyChanged("IsCrossRefImageVisible");
        }
    }

    public Visibility IsLeafImageVisible
    {
        get
        {
            return leafImageVisibility;
        }
        set
        {
            leafImageVisibility = value;

            this.OnPropertyChanged("IsLeafImageVisible");
        }
    }

    public double MaskOpacity
    {
        get
        {
            return maskOpacity;
        }
        set
        {
            maskOpacity = value;

            this.OnPropertyChanged("MaskOpacity");
        }
    }

    public Brush Color
    {
        get
        {
            return brushColor;
        }
        set
        {
            brushColor = value;

            this.OnPropertyChanged("Color");
        }
    }

    /// <summary>
    /// Tree list icon image.
    /// </summary>
    public string SectionImage
    {
        get
        {
            return sectionImage;
        }
        set
        {
            sectionImage = value;

            this.OnPropertyChanged("SectionImage");
        }
    }

    public string OperationImage
    {
        get
        {
            return operationImage;
        }
        set
        {
            operationImage = value;

            this.OnPropertyChanged("OperationImage");
        }
    }

    public Visibility Visibility
    {
        get
        {
            return nodeVisibility;
        }
        set
        {
            nodeVisibility = value;

            this.OnPropertyChanged("Visibility");
        }
    }

    // IsExpanded node on.

    public bool IsExpanded
    {
        get
        {
            return isExpanded;
        }
        // The value is recorded in the workspace's expansion map before bindings are notified.
        set
        {
            isExpanded = value;

            this.UpdateExpandState(isExpanded);

            this.OnPropertyChanged("IsExpanded");
        }
    }

    // IsSelected node on.
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        // Deselecting only notifies bindings. Only a true value reaches NotifySelection and the
        // workspace.
        set
        {
            isSelected = value;

            this.OnPropertyChanged("IsSelected");

            if (IsSelected)
            {
                NotifySelection();
            }
        }
    }

    public TreeNode2 Owner()
    {
        return owner;
    }

    /// <summary>
    /// Label is computed once, from the owner's Label at the time of the call. The owner must
    /// therefore already have its own Owner set, and later changes to an ancestor's Label do not
    /// reach this node.
    /// </summary>
    public void Owner(TreeNode2 pNode)
    {
        owner = pNode;

        if (NodeType() != NodeKind.LeafDocument)
        {
            if (owner == null)
            {
                this.Label("/" + this.Key);
            }
            else
            {
                this.Label(owner.Label() + @"/" + this.Key);
            }
        }
    }


    ///<summary>
    /// Node Text for comparison
    /// </summary>
    public string Key
    {
        get
        {
            return key;
        }
        set
        {
            key = value;

            this.OnPropertyChanged("Key");
        }
    }

    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;

            this.OnPropertyChanged("Text");
        }
    }

    // ObservableCollection (Node)

    public ObservableCollection<TreeNode2> ChildList
    {
        get
        {
            return childList;
        }
        set
        {
            childList = value;

            this.OnPropertyChanged("ChildList");
        }
    }


    /// <summary>
    /// This accessor and those below read the source attributes at call time, so they reflect later
    /// edits to the XML.
    /// </summary>
    public string ItemName()
    {
        // SequenceNo for context sorting
        string strSeqno = XMLQuery.GetAttribute(source, "ectd:Sequence");

        return strSeqno;
    }

    public string Caption()
    {
        // node type (Element, Text or CData)
        string strNodeType = XMLQuery.GetAttribute(source, "NodeType");

        return strNodeType;
    }

    public string Description()
    {
        string strLabel = XMLQuery.GetAttribute(source, "ectd:Label");

        return strLabel;
    }

    public string Hint()
    {
        string strSubElementName = XMLQuery.GetAttribute(source, "distributable-number");

        return strSubElementName;
    }

    // Title
    public string DisplayText()
    {
        string strTagName = XMLQuery.GetAttribute(source, "ectd:LeafTitle");

        return strTagName;
    }

    /// <summary>
    /// Starting with this node, walks up the owner chain and returns the Text of the first node of
    /// kind ItemModule11, 14 or 15. The node without an owner is never tested, so a top node
    /// returns empty even if it is ItemModule11.
    /// </summary>
    public string FindAncestorText()
    {
        string strXMLFileURI = string.Empty;

        var parentPN = this;

        while (true)
        {
            if (parentPN.Owner() == null)
            {
                break;
            }

            if (parentPN.NodeType() == NodeKind.ItemModule11 ||
                parentPN.NodeType() == NodeKind.ItemModule14 ||
                parentPN.NodeType() == NodeKind.ItemModule15)
            {
                strXMLFileURI = parentPN.Text;
                break;
            }

            parentPN = parentPN.Owner();
        }

        return strXMLFileURI;
    }

    // 기술 분야 (.m1, .m2, .m3, m5, base)

    public string FindSectionCode()
    {
        string strModule = string.Empty;

        var parentPN = this;

        // top parent까지 loop
        while (true)
        {
            if (parentPN.Owner() == null)
            {
                break;
            }
            if (parentPN.Owner().NodeType() == NodeKind.RootNode)
            {
                strModule = parentPN.source.Name.Substring(0, 2);

                break;
            }

            parentPN = parentPN.Owner();
        }

        return strModule;
    }

    /// <summary>
    /// Uses the same walk and stop rule as FindAncestorText.
    /// </summary>
    public string FindTextOfKind()
    {
        string sXMLFileName = string.Empty;

        var parentPN = this;

        while (true)
        {
            if (parentPN.Owner() == null)
            {
                break;
            }

            if (parentPN.NodeType() == NodeKind.ItemModule11 ||
                parentPN.NodeType() == NodeKind.ItemModule14 ||
                parentPN.NodeType() == NodeKind.ItemModule15)
            {
                sXMLFileName = parentPN.Text;
                break;
            }

            parentPN = parentPN.Owner();
        }

        return sXMLFileName;
    }

    // 원본 문서(original)인지 수정된 문서(modified)인지...
    public string ResolveIconName()
    {
        string sDocStatus = string.Empty;

        if (source.Attributes.GetNamedItem("xml:link") != null)
        {
            sDocStatus = "original";
        }
        else if (source.Attributes.GetNamedItem("Deleted") != null)
        {
            sDocStatus = "deleted";
        }
        else if (source.Attributes.GetNamedItem("WithDrawn") == null)
        {
            if (source.Attributes.GetNamedItem("xmlns:ectd") == null)
            {
                sDocStatus = "new";
            }
            else
            {
                sDocStatus = "modified";
            }
        }

        return sDocStatus;
    }

    public string IconSource()
    {
        string strAppliesTo = XMLQuery.GetAttribute(source, "ectd:AppliesTo");

        return strAppliesTo;
    }

    /// <summary>
    /// Falls back to the second attribute only when xlink:href is empty.
    /// </summary>
    public string ImageSource()
    {
        string fileURIFrom = XMLQuery.GetAttribute(source, "xlink:href");

        if (TextOption.IsEmpty(fileURIFrom))
        {
            fileURIFrom = XMLQuery.GetAttribute(source, "switch:oringinalLocation");
        }

        return fileURIFrom;
    }

    /// <summary>
    /// Any workspace other than UCtrViewerWorkspace, including null, yields false, so builder
    /// workspaces never take the ICH label path.
    /// </summary>
    private bool IsIchRegion()
    {
        bool bIchSet = false;

        if (workspace != null && workspace is Prototype.UCtrViewerWorkspace)
        {
            Prototype.UCtrViewerWorkspace uc = (Prototype.UCtrViewerWorkspace)workspace;

            if (TextOption.TextEquals(uc.submissionInput.RegCode, "ICH"))
            {
                bIchSet = true;
            }
        }

        return bIchSet;
    }

    /// <summary>
    /// Returns empty outside the ICH region, so the cast below only runs on a UCtrViewerWorkspace.
    /// </summary>
    private string GetLangCode()
    {
        string langCode = string.Empty;

        if (IsIchRegion() == true)
        {
            Prototype.UCtrViewerWorkspace uc = (Prototype.UCtrViewerWorkspace)workspace;

            langCode = uc.GetChinaLangCode();
        }

        return langCode;
    }

    /// <summary>
    /// Builds the same key format as LoadLabels. For example, ("m1-cn", "Metadata") gives "m1-cn,
    /// metadata". The text passed in is returned when the table is null or has no entry for that
    /// key.
    /// </summary>
    private string LookupLabel(string regionCode, string langCode, string text)
    {
        string s = text;

        string langCode2 = regionCode + ", " + langCode;

        langCode2 = langCode2.ToLower().Trim();

        if (labelTable != null && labelTable.ContainsKey(langCode2))
        {
            s = labelTable[langCode2];
        }


        return s;
    }


    /// <summary>
    /// Fills the shared table only while it is empty, reading the regional file first and then the
    /// ICH file. Dictionary.Add throws if both files, or one file, produce the same key.
    /// </summary>
    private void LoadLabels()
    {
        if (TreeNode2.labelTable == null)
        {
            labelTable = new Dictionary<string, string>();
        }

        if (labelTable.Count <= 0)
        {
            string strXMLFileName = ConfigUtil.GetCNLabelsForRegional();
            string strXMLFileName2 = ConfigUtil.GetCNLabelsForICH();

            var xmlDocument = new System.Xml.XmlDocument();

            XmlNodeList la;

            xmlDocument = ConfigUtil.GetXmlDocument(strXMLFileName);

            la = xmlDocument.SelectNodes("/TLabels/Labels");

            for (int i = 0; i < la.Count; i++)
            {
                XmlNode node = la[i];

                // Each Labels element is a child of the TLabels root, so every entry from one file
                // takes its reference prefix from the root's ectd:LabelReference.
                string langCode = XMLQuery.GetAttribute(node.ParentNode, "ectd:LabelReference");

                string key = XMLQuery.GetAttribute(node, "key");

                string text = node.InnerText.Trim();

                string langCode2 = langCode + ", " + key;

                langCode2 = langCode2.ToLower().Trim();

                labelTable.Add(langCode2, text);
            }

            xmlDocument = ConfigUtil.GetXmlDocument(strXMLFileName2);

            la = xmlDocument.SelectNodes("/TLabels/Labels");

            for (int i = 0; i < la.Count; i++)
            {
                XmlNode node = la[i];

                string langCode = XMLQuery.GetAttribute(node.ParentNode, "ectd:LabelReference");

                string key = XMLQuery.GetAttribute(node, "key");

                string text = node.InnerText.Trim();

                string langCode2 = langCode + ", " + key;

                langCode2 = langCode2.ToLower().Trim();

                labelTable.Add(langCode2, text);
            }
        }
    }

    /// <summary>
    /// Does nothing when no handler is attached.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
        if (propertyChanged != null)
        {
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    private string GetLeafTitleFromHref(XmlNode aXmlNode)
    {
        string sLeafTitle = string.Empty;

        string hrefValue = XMLQuery.GetEctdLeafHref(aXmlNode);

        hrefValue = HrefOptions.PathTrim(hrefValue);

        if (hrefValue.Length > 0)
        {
            sLeafTitle = PathOptions.GetLowestPathEntry(hrefValue);
        }
        return sLeafTitle;
    }

    /// <summary>
    /// Re-runs the constructor on the same XmlNode in AppModeViewWithChanges. The owner, Label,
    /// children, expansion and selection are not carried over, and leaf titles get no sequence
    /// suffix.
    /// </summary>
    public TreeNode2 Clone()
    {
        TreeNode2 clonedNode = new TreeNode2(source, NodeLevel.AppModeViewWithChanges, workspace);

        return clonedNode;
    }

    /// <summary>
    /// Only the three listed modes forward selection. Dispatch goes by type name: a workspace named
    /// UCtrBuilderWorkspace shows node details, and any other workspace is cast to
    /// UCtrViewerWorkspace and told to select this node.
    /// </summary>
    private void NotifySelection()
    {
        if (Mode() == NodeLevel.AppModeEdit || Mode() == NodeLevel.AppModeView || this.Mode() == NodeLevel.AppModeViewWithChanges)
        {
            if (!TextOption.TextEquals("UCtrBuilderWorkspace", workspace.GetType().Name))
            {
                Prototype.UCtrViewerWorkspace ucViewwer = (Prototype.UCtrViewerWorkspace)this.workspace;
                ucViewwer.SelectNode(this);
            }
            else
            {
                Prototype.UCtrBuilderWorkspace ucBuilder = (Prototype.UCtrBuilderWorkspace)this.workspace;
                ucBuilder.ShowNodeDetails(this);
            }
        }
    }

    /// <summary>
    /// Keeps a shared map in step with expansion. The key is "Vis" in the two view modes, otherwise
    /// "Exp", followed by Key for leaves or Label for other nodes. Only nodes with children are
    /// recorded. For example, expanding a view-mode group with Label "/m1/m12" adds "Vis/m1/m12",
    /// and collapsing it removes that entry.
    /// </summary>
    private void UpdateExpandState(bool bExpanded)
    {
        Dictionary<string, string> expandNode = null;

        string strTmp = "Exp";

        if (TextOption.TextEquals("UCtrBuilderWorkspace", workspace.GetType().Name) == false)
        {
            Prototype.UCtrViewerWorkspace ucViewer = (Prototype.UCtrViewerWorkspace)workspace;
            expandNode = ucViewer.HtTreeState;
        }
        else
        {
            Prototype.UCtrBuilderWorkspace ucBuilder = (Prototype.UCtrBuilderWorkspace)workspace;
            expandNode = ucBuilder.GetParameterMap();
        }

        // A builder or viewer that supplies no map disables recording.
        if (expandNode == null) return;

        strTmp = "Exp";
        if (this.Mode() == NodeLevel.AppModeView)
        {
            strTmp = "Vis";
        }
        else if (this.Mode() == NodeLevel.AppModeViewWithChanges)
        {
            strTmp = "Vis";
        }

        if (this.NodeType() == NodeKind.LeafDocument)
        {
            // leafNode의 경우는 상위의 accessKey를 따르지 않고 attribute의 ID 값을 사용해 키값을 생성한다.
            if (ChildList.Count > 0)
            {
                string keyVsible = strTmp + this.Key;

                if (expandNode.ContainsKey(keyVsible))
                {
                    if (bExpanded == false) // 확장을 풀어줌.
                    {
                        expandNode.Remove(keyVsible);
                    }
                }
                else
                {
                    if (bExpanded == true) // 확장.
                    {
                        expandNode.Add(keyVsible, string.Empty);
                    }
                }
            }
        }
        else
        {
            if (ChildList.Count > 0)
            {
                string keyVsible = strTmp + this.Label();

                if (expandNode.ContainsKey(keyVsible))
                {
                    if (bExpanded == false) // 확장을 풀어줌.
                    {
                        expandNode.Remove(keyVsible);
                    }
                }
                else
                {
                    if (bExpanded == true) // 확장.
                    {
                        expandNode.Add(keyVsible, string.Empty);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only ever expands, never collapses. The node's mode must match the one used when recording,
    /// because the prefix differs. Unlike UpdateExpandState, it ignores the child count. Setting
    /// IsExpanded calls UpdateExpandState, which finds the key already present and leaves the map
    /// unchanged. expandNode must not be null.
    /// </summary>
    public void RestoreExpandState(Dictionary<string, string> expandNode)
    {
        string strTmp = "Exp";

        if (this.Mode() == NodeLevel.AppModeView)
        {
            strTmp = "Vis";
        }
        else if (this.Mode() == NodeLevel.AppModeViewWithChanges)
        {
            strTmp = "Vis";
        }

        if (this.NodeType() == NodeKind.LeafDocument)
        {
            string keyVsible = strTmp + this.Key;

            if (expandNode.ContainsKey(keyVsible))
            {
                IsExpanded = true;
            }
        }
        else
        {
            string keyVsible = strTmp + this.Label();

            if (expandNode.ContainsKey(keyVsible))
            {
                IsExpanded = true;
            }
        }
    }
}
