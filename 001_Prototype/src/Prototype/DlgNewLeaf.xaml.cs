/*
 * Drives a modal WPF dialog that collects the attributes for a new or existing document leaf in a
 * submission tree and hands them to the workspace. The constructor first works out extra
 * namespace/region properties: it either shows a DlgLinkStudy child dialog or derives them from
 * the leaf's tree position. It then fills the Link ID, Type, Location and File Path combo boxes
 * plus a grid of optional attributes. Token placeholders in the combo items are replaced with
 * values from the node's ancestors. On Accept, the visible fields, every checked grid row and the
 * derived properties are merged into one dictionary and passed to
 * UCtrBuilderWorkspace.SubmitNewNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;

using System.Collections.ObjectModel;

using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Model.Constants;

/////////////////
// This form is used for both adding a new leaf, as well as showing properties for an existing leaf and modifying it

namespace Prototype
{
	/// <summary>
	/// Interaction logic for DlgNewLeaf.xaml
	/// </summary>
	public sealed partial class DlgNewLeaf : System.Windows.Window
	{
		/// <summary>
		/// Mode the dialog was opened in (Add, Modify, Import2014, Properties); it picks which
		/// branch of PopulateListAttributes and btn_Accept_Click runs.
		/// </summary>
		private BuildContext _tFct;
		/// <summary>
		/// Rows of the attribute grid; each row's Required flag decides whether btn_Accept_Click
		/// sends that attribute.
		/// </summary>
		private ObservableCollection<AttributeEditor> _links = null;
		/// <summary>
		/// Tree node the leaf belongs to; it is the start point for every ancestor walk in this
		/// class.
		/// </summary>
		private TreeNode2 _seq = null;
		private UCtrBuilderWorkspace _workspace = null;
		private XmlNode tGroupNode = null;
		/// <summary>
		/// The attached file; its FileName offers extra href and name candidates in Add and
		/// Import2014 modes.
		/// </summary>
		private AttachedFile _currentLeaf = null;
		/// <summary>
		/// Callers should read this after construction, because the child dialog runs inside the
		/// constructor, before this window is shown.
		/// </summary>
		public bool IsAccepted = true; // false when the linked study dialog was cancelled
		/// <summary>
		/// Stays null unless the child dialog succeeds or DetermineNewLeafModule1and2State matches
		/// a module 1/2 node; btn_Accept_Click skips all namespace attributes when it is null.
		/// </summary>
		private XMLPropertyReader _customProperties = null; 

		/// <summary>
		/// All setup happens here, and the order matters: custom properties must exist before
		/// PopulateListAttributes, which reads the product name from them.
		/// </summary>
		public   DlgNewLeaf( System.Windows.Window windowParent, 
			                UCtrBuilderWorkspace workSpace, 
			                TreeNode2 sequence, 
			                XmlNode groupNode, 
			                BuildContext fct, 
			                AttachedFile bLeaf )
        {
            InitializeComponent();

			this.Title = GlobalConstants.appTitle + " Properties";
			this.ResizeMode = ResizeMode.NoResize;
			this.Owner = windowParent;
			
			_workspace = workSpace;
			_seq = sequence;
			_tFct = fct;
			tGroupNode = groupNode;
			_currentLeaf = bLeaf;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _links = new ObservableCollection<AttributeEditor>();
            // Binding the grid to the same collection means rows added later in
            // PopulateListAttributes show up without rebinding.
            AttributeGrid.ItemsSource = _links;

			// if we are not in add mode, determine the current state of the add leaf dialog in order to pass the correct parameters to child dialog 
			// (can't really work off the current state because we don't want the child control to set anything on this form)
			if (fct != BuildContext.Add)
			{
				XmlNode firstLevelChildNode = null;
				XmlNode secondLevelChildNode = null;

				// Also fills the two ref nodes that the child dialog needs to place the linked
				// study.
				bool isModule1or2 = GetModule1and2Type(groupNode, sequence, ref firstLevelChildNode, ref secondLevelChildNode);
				if (isModule1or2)
				{
					DlgLinkStudy linkStudyDialog = new DlgLinkStudy(windowParent, workSpace, sequence, groupNode, fct, 
								bLeaf, firstLevelChildNode, secondLevelChildNode);
	
					// ShowDialog blocks, so this runs before this window is ever displayed; a null
					// result (closed without a result) counts as cancel too.
					bool? lstatus = linkStudyDialog.ShowDialog();
	
					if (lstatus != true)
					{
						// Cancel pressed
						IsAccepted = false;
					}
					else
						_customProperties = new XMLPropertyReader(linkStudyDialog.ResultXml);


				}
				else
				{
					// Non-Add modes outside module 1/2 still derive properties from the leaf's own
					// node, but without the section product code.
					DetermineNewLeafModule1and2State(sequence, false);
				}
				 
			}
			else
			{
				// In Add mode the sequence node is the new leaf's position, so the classification
				// uses its owner folder instead.
				TreeNode2 tOBS = sequence.Owner();

				DetermineNewLeafModule1and2State(tOBS, true);
			}

			// Runs even when IsAccepted is false; the caller decides whether to show the window.
			PopulateListAttributes();
        }

		/// <summary>
		/// This function determine attributes this new leaf needs to be created by building custom properties
		/// </summary>
		/// <param name="tmSequence"></param>
		/// <param name="keepState">Also takes over the product code and namespace of the enclosing section</param>
		void DetermineNewLeafModule1and2State(TreeNode2 tmSequence, bool keepState)
		{
			// Only LocalInternationalInfo and ApplicationInfo folders produce properties; for any
			// other kind _customProperties is left as it was.
			NodeKind tCTDFolder = tmSequence.NodeType();
			bool isModule1or2 = (tCTDFolder == NodeKind.LocalInternationalInfo || tCTDFolder == NodeKind.ApplicationInfo);

			if (isModule1or2) // Leaf in 1.2 manage properties
			{
				XMLPropertyWriter tXMLWriter = new XMLPropertyWriter();

				// create namespace prefix and set it in xmlpropertywriter
				TreeNode2 tOBS = null;
				XmlNode secondLevelNode = null;
				XmlNode firstLevelNode = null;
				string tPrefix = string.Empty;
				string tNameSpace, tRegion, tDescription, tVersion;

				// when multiple folders under the region, the hierarchial folders don't match up, this handles those cases too
				if (tCTDFolder == NodeKind.LocalInternationalInfo)
				{
					// A LocalInternationalInfo folder sits one level deeper than an
					// ApplicationInfo folder. Its grandparent acts as the first level, its parent
					// as the second, and its own namespace prefix becomes the region property.
					tOBS = tmSequence.Owner().Owner();
					firstLevelNode = tmSequence.Owner().Owner().Source();
					secondLevelNode = tmSequence.Owner().Source();
					XmlNode rNode = tmSequence.Source();
					tPrefix = XMLQuery.GetAttribute(rNode, Constants.ATT_NAMESPACE_PREFIX);
					tXMLWriter.AddProperty(Constants.XML_PROPERTY_REGION, tPrefix); 
				}
				else
				{
					tOBS = tmSequence.Owner();
					firstLevelNode = tmSequence.Owner().Source();
					secondLevelNode = tmSequence.Source();
				}

				// All four values are read as XML attributes. The namespace prefix of the first
				// level is written twice below, under the namespace key and the product key.
				tNameSpace = XMLQuery.GetAttribute(firstLevelNode, Constants.ATT_NAMESPACE_PREFIX);
				tRegion = XMLQuery.GetAttribute(firstLevelNode, Constants.ATT_ECTD_NAME_ATTRIBUTE);
				tDescription = XMLQuery.GetAttribute(secondLevelNode, Constants.ATT_NAMESPACE_PREFIX);
				tVersion = XMLQuery.GetAttribute(firstLevelNode, Constants.ATT_NAMESPACE_VERSION_ID_ATTRIBUTE);

				tXMLWriter.AddProperty(Constants.Attribute_Value_Namespace, tNameSpace);
				tXMLWriter.AddProperty(Constants.XML_PROPERTY_DESCRIPTION, tDescription);
				tXMLWriter.AddProperty(Constants.XML_ERESPARAMS_ATTRIBUTE_PRODUCT, tNameSpace);
				tXMLWriter.AddProperty(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_PREFIX, tVersion);
				tXMLWriter.AddProperty(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_XMLNS_URL, tRegion);
				

				// Only Add mode passes true; the product code and xmlns come from the workspace's
				// section node for the first-level tree node.
				if (keepState)
				{
					XmlNode eResParamsNode = _workspace.GetSectionXmlNode(tOBS);

					string productCode = XMLQuery.GetAttribute(eResParamsNode, Constants.XML_ERESPARAMS_ATTRIBUTE_API_PRODUCT_CODE); 
					string drugApplicationID = XMLQuery.GetAttribute(eResParamsNode, Constants.XML_ATTRIBUTE_XMLNS); 

					tXMLWriter.AddProperty(Constants.XML_PROPERTY_API_PRODUCT_CODE, productCode);
					tXMLWriter.AddProperty(Constants.XML_PROPERTY_XMLNS, drugApplicationID);  
				}
				
				// The properties are round-tripped through XML so this path and the DlgLinkStudy
				// path end in the same reader type.
				_customProperties = new XMLPropertyReader(tXMLWriter.GetXMLString());
			}


		}

        private void PopulateListAttributes()
        {
            // Normalises the region code to forward slashes without outer slashes, e.g.
            // "\\m1\\eu\\" becomes "m1/eu".
            string region = XMLQuery.GetAttribute(tGroupNode, Constants.XML_REGIONACTION_ATTRIBUTE_REGIONCODE);
            region = region.Replace('\\', '/').Trim(new char[] { '/' });
			
			// support for secondary sequence in module 2
			if (_customProperties != null)
			{
				string productName = _customProperties.GetProperty(Constants.XML_ERESPARAMS_ATTRIBUTE_PRODUCT);
				// The product-name placeholder in the region path is filled from the derived
				// properties; without them it stays literal.
				region = region.Replace(Constants.C_NAME_PRODUCT, productName); 
			}
            XmlNode fNode = XMLQuery.GetSingleChild(tGroupNode, Constants.XML_EREGGROUPNODE);	    
            string folderName = XMLQuery.GetAttribute(fNode, Constants.XML_GROUP_NAME);
            string regionID = XMLQuery.GetAttribute(fNode, Constants.XML_EREGGROUPNODE_ATTRIBUTE_REGIONID);
            
            // if folder name is empty, use the default results folder
            if (TextOption.IsEmpty(folderName))
            {
                folderName = Constants.C_FILENAME_DEFAULT_RESULTS;
            }


            string href = region + Constants.FOLDER + folderName;
			
            // Strips any leading slash, e.g. when region is empty and the path would start with
            // the folder separator.
            href = href.TrimStart(new char[] { '/' });


            // Item 0 of each combo is always the computed default; the branches below append
            // alternatives and choose the selected index.
            NameComboBox.Items.Add(regionID);
            HrefComboBox.Items.Add(href);
			
            string path = GetPathLocation(_seq);
            TitleComboBox.Items.Add(path);


			// In Add mode the leaf node's current href and name become item 1 only when they
			// differ from the defaults. The attached file's name-based candidates are appended
			// after them, offered but not selected.
			if ( _tFct == BuildContext.Add )
			{
                string hrefval = XMLQuery.GetEctdLeafHref(_seq.Source());
                string regionIDval = XMLQuery.GetAttribute(_seq.Source(), Constants.ATT_ECTD_NAME_ATTRIBUTE);
							
				if (PathOptions.PathEquals(hrefval, href))
					HrefComboBox.SelectedIndex = 0;
				else 
				{
					HrefComboBox.Items.Add(hrefval); 
					HrefComboBox.SelectedIndex = 1;
				}

				
				// Add mode preselects the second type entry; every other mode uses the first.
				TypeComboBox.SelectedIndex = 1;

				if (!TextOption.TextEquals(regionID, regionIDval))
				{
					NameComboBox.Items.Add(regionIDval); 
					NameComboBox.SelectedIndex = 1;
				}
				else
					NameComboBox.SelectedIndex = 0;
								
				// offer the attached file name for the href and the name as well
				hrefval = region + Constants.FOLDER + _currentLeaf.FileName;
				hrefval = hrefval.TrimStart(new char[] { '/' });
				regionIDval = _currentLeaf.FileName;

				if (!PathOptions.PathEquals(hrefval, href))
					HrefComboBox.Items.Add(hrefval);

				if (!TextOption.TextEquals(regionID, regionIDval))
					NameComboBox.Items.Add(regionIDval);
				
				// set the location for combo box field
				path = PopulateComboPathLocation(_seq);
				// Sets the editable text as well as adding the item, so the built title shows even
				// though no index is selected.
				TitleComboBox.Text = path;
				TitleComboBox.Items.Add(path);
			}                                                                      
			else if (_tFct == BuildContext.Import2014)
			{
				// Import uses the attached file name as the href candidate, but the name always
				// stays on the default item 0.
				string hrefval = region + Constants.FOLDER + _currentLeaf.FileName;
				hrefval = hrefval.TrimStart(new char[] { '/' });
				string regionIDval = _currentLeaf.FileName;

				if (PathOptions.PathEquals(hrefval, href))
					HrefComboBox.SelectedIndex = 0;
				else
				{
					HrefComboBox.Items.Add(hrefval);
					HrefComboBox.SelectedIndex = 1;
				}

				if (!TextOption.TextEquals(regionID, regionIDval))
					NameComboBox.Items.Add(regionIDval);

			    NameComboBox.SelectedIndex = 0;
				TypeComboBox.SelectedIndex = 0;
			}
			else if (_tFct == BuildContext.Modify)
			{
				// Modify mode offers the leaf's existing href and name as item 1 when they differ
				// from the defaults and selects them.
				string hrefval = XMLQuery.GetEctdLeafHref(_seq.Source());
				string regionIDval = XMLQuery.GetAttribute(_seq.Source(), Constants.ATT_ECTD_NAME_ATTRIBUTE);

				if (PathOptions.PathEquals(hrefval, href))
					HrefComboBox.SelectedIndex = 0;
				else
				{
					HrefComboBox.Items.Add(hrefval);
					HrefComboBox.SelectedIndex = 1;
				}

				TypeComboBox.SelectedIndex = 0;
				if (!TextOption.TextEquals(regionID, regionIDval))
				{
					NameComboBox.Items.Add(regionIDval);
				    NameComboBox.SelectedIndex = 1;					
				}
				else
				{
				    NameComboBox.SelectedIndex = 0;
				}
			}
			else if (_tFct == BuildContext.Properties)
			{
				    // Properties mode only shows the defaults, so index 0 is selected everywhere.
				    HrefComboBox.SelectedIndex = 0;
				    NameComboBox.SelectedIndex = 0;
				    TypeComboBox.SelectedIndex = 0;
			}

			// Runs after the selected indices are set; ReplaceComboItems keeps the selection
			// across the rebuild.
			ApplyLeafReplacements(HrefComboBox, _seq);
			ApplyLinkReplacements(NameComboBox, _seq);

			string digest = _seq.FindSectionCode();

			// For NeeView or CTD submissions whose section code contains the flag value, the
			// Archive-File and File-Tag rows are left out of the grid.
			bool neeView_includes_folder = TextOption.TextEquals(_workspace.Submission.RegCode, Constants.SUB_NEEVIEW) && digest.Contains(Constants.C_FLAG_VALUE);
			bool ctd_includes_archive = TextOption.TextEquals(_workspace.Submission.RegCode, Constants.SUB_CTD) && digest.Contains(Constants.C_FLAG_VALUE);

			List<string> attributeNames = new List<string>();

			attributeNames.Add("Title");
			attributeNames.Add("Checksum");
			attributeNames.Add("Size");
			attributeNames.Add("Modified-Date");
			attributeNames.Add("Bulk-Size");
			attributeNames.Add("Content");
			attributeNames.Add("Media-Type");
			attributeNames.Add("Operations");
			attributeNames.Add("Checksum-Type");
			attributeNames.Add(Constants.ATT_ECTD_VERSION);

			if (!(neeView_includes_folder || ctd_includes_archive))
			{
				attributeNames.Add("Archive-File");
				attributeNames.Add("File-Tag");
			}

			// Default string sort; the xmlns entry is inserted afterwards so it stays first
			// whatever its spelling.
			attributeNames.Sort();

			attributeNames.Insert(0, Constants.XML_ATTRIBUTE_XMLNS);

			int nameIndex = 0;
            while (nameIndex < attributeNames.Count)
            {
				string name = attributeNames[nameIndex];
                // Every row starts with an empty value and Required set to true; the grid's
                // checkbox can clear it.
                _links.Add(new AttributeEditor(name, name, string.Empty, true, digest, _workspace.Submission.RegCode));
                nameIndex++;
            }
		}

		/// <summary>
		/// Determines the default title for a node, built from its name and hint
		/// </summary>
		/// <param name="tmSequence"></param>
		/// <returns></returns>
		private string PopulateComboPathLocation(TreeNode2 tmSequence)
		{
			// A thin wrapper so the instance code passes the current submission's region code to
			// the static builder.
			return BuildHrefFromPath(tmSequence, _workspace.Submission.RegCode);
		}

		/// <summary>
		/// Determines the initial location entry for a node
		/// </summary>
		/// <param name="tmSequence"></param>
		/// <returns></returns>
		private string GetPathLocation(TreeNode2 tmSequence)
		{
			// Example: for a regional section with RegCode "EU" the path is
			// C_LOCATION_PREFIX_REGIONAL + C_REGIONAL_FOLDER_PREFIX + "eu" + FOLDER + "eu" +
			// C_REGIONAL_FILE_SUFFIX + C_LOCATION_SUFFIX; other sections get C_LOCATION_DEFAULT +
			// C_LOCATION_SUFFIX.
			string sectionCode = tmSequence.FindSectionCode();
			string returnPath = String.Empty;

			if (TextOption.TextEquals(sectionCode, Constants.C_SECTION_REGIONAL))
			{
				string regCode = _workspace.Submission.RegCode.ToLower();
				string regionalFile = Constants.C_REGIONAL_FOLDER_PREFIX + regCode + Constants.FOLDER + regCode + Constants.C_REGIONAL_FILE_SUFFIX;
				returnPath = Constants.C_LOCATION_PREFIX_REGIONAL + regionalFile;
			}
			else
			{
				returnPath = Constants.C_LOCATION_DEFAULT;
			}

			returnPath += Constants.C_LOCATION_SUFFIX;
			return returnPath;
		}

		#region Enabled/Disabled elements which may be required for the imported file
		/// <summary>
		/// Returns true when the child link-study dialog should be shown. Root nodes and
		/// ApplicationInfo nodes with a staging-key prefix qualify, and LocalInternationalInfo
		/// never does. For any other kind the group node's CTD flag decides.
		/// </summary>
		private bool GetModule1and2Type(XmlNode eviewNode, TreeNode2 tManageOBS, ref XmlNode firstLevelChildNode, ref XmlNode secondLevelChildNode)
		{
			// Both out nodes are reset first, so callers see null for any branch that does not set
			// them.
			firstLevelChildNode = null;
			secondLevelChildNode = null;

			bool isCTD = TextOption.TextEquals(XMLQuery.GetAttribute(eviewNode, Constants.XML_REGIONACTION_ATTRIBUTE_CTD), Constants.C_FLAG_VALUE);

			bool state = false;

			if (tManageOBS.NodeType() == NodeKind.Root)
			{
				firstLevelChildNode = tManageOBS.Source();
				secondLevelChildNode = null;
				
				state = true;
			}
			else if (tManageOBS.NodeType() == NodeKind.LocalInternationalInfo)
			{
				state = false;
			}
			else if (tManageOBS.NodeType() == NodeKind.ApplicationInfo)
			{
				string prefix = XMLQuery.GetAttribute(tManageOBS.Source(), Constants.ATT_NAMESPACE_PREFIX);

				if (!_workspace.IsStagingKey(prefix))
				{
					state = false;
				}
				else
				{
					// For a staging ApplicationInfo node the parent is the first level and the
					// node itself the second, matching DetermineNewLeafModule1and2State.
					firstLevelChildNode = tManageOBS.Owner().Source();
					secondLevelChildNode = tManageOBS.Source();

					state = true;
				}
			}
			else
			{
				state = isCTD;
			}

			return state;
		}

		#endregion

		#region Build leaves using this Blank sheet
        /// <summary>
        /// This function builds the leaf
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Accept_Click(object sender, RoutedEventArgs e)
        {
            Dictionary<string, string> localAttribute;
            bool retVal;

            // Nothing is collected or submitted unless the required combo fields pass.
            bool val = ValidateReadOnly();
            if (!val)
                return;

            localAttribute = new Dictionary<string, string>();

            // Set the parameters for the Leaf document
            localAttribute.Add(Constants.ATT_ECTD_NAME_ATTRIBUTE, NameComboBox.Text.Trim());
            localAttribute.Add(Constants.ATT_ECTD_TYPE_ATTRIBUTE, TypeComboBox.Text.Trim());
            localAttribute.Add(Constants.XML_ATTRIBUTE_PATH_LOCATION, TitleComboBox.Text.Trim());
            localAttribute.Add(Constants.ATT_ECTD_HREF, HrefComboBox.Text.Trim());

            // Addtional attributes
            foreach (AttributeEditor tLink in _links)
            {
                // Unchecked rows are simply not sent, and a checked row with an empty value is
                // sent as an empty string.
                if (tLink.Required)
                {
                    string hrefAttName = tLink.AttName;
                    string hrefAttValue = tLink.AttValue;

                    localAttribute.Add(hrefAttName, hrefAttValue);
                }

            }

            // add the properties that were set by the linked study dialog or derived from the tree position
			if (_customProperties != null)
			{
				string xNameSpace = _customProperties.GetProperty(Constants.Attribute_Value_Namespace);
				string xDescription = _customProperties.GetProperty(Constants.XML_PROPERTY_DESCRIPTION);
				string xVersion = _customProperties.GetProperty(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_PREFIX);
				bool isLinked = false;
				bool isParentMissing = false;
				string xRegion = null;

				if (_customProperties.ContainsKey(Constants.XML_PROPERTY_REGION))
				{
					xRegion = _customProperties.GetProperty(Constants.XML_PROPERTY_REGION);
				}

				if (_customProperties.ContainsKey(Constants.XML_PROPERTY_LINKED))
				{
					string linked = _customProperties.GetProperty(Constants.XML_PROPERTY_LINKED);
					// bool.Parse accepts only "True" or "False" (any casing) and throws
					// FormatException on anything else.
					isLinked = bool.Parse(linked);
					localAttribute.Add(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_XMLNS_URL, _customProperties.GetProperty(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_XMLNS_URL));
					localAttribute.Add(Constants.XML_PROPERTY_LINK_ID, _customProperties.GetProperty(Constants.XML_PROPERTY_LINK_ID));
					localAttribute.Add(Constants.XML_PROPERTY_LINK_TITLE, _customProperties.GetProperty(Constants.XML_PROPERTY_LINK_TITLE));
					localAttribute.Add(Constants.XML_PROPERTY_LINK_TYPE, _customProperties.GetProperty(Constants.XML_PROPERTY_LINK_TYPE));
					localAttribute.Add(Constants.XML_PROPERTY_LINK_ROOT, _customProperties.GetProperty(Constants.XML_PROPERTY_LINK_ROOT));
				}

				if (_customProperties.ContainsKey(Constants.XML_PROPERTY_API_PRODUCT_CODE))
				{
					localAttribute.Add(Constants.XML_PROPERTY_API_PRODUCT_CODE, _customProperties.GetProperty(Constants.XML_PROPERTY_API_PRODUCT_CODE));
					localAttribute.Add(Constants.XML_PROPERTY_XMLNS, _customProperties.GetProperty(Constants.XML_PROPERTY_XMLNS));
				}

				// Covers the non-linked case; the ContainsKey guard stops a second Add of the URL
				// already added by the linked branch.
				if (_customProperties.ContainsKey(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_XMLNS_URL) && !localAttribute.ContainsKey(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_XMLNS_URL))
				{
					localAttribute.Add(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_XMLNS_URL, _customProperties.GetProperty(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_XMLNS_URL));
				}

				if (_tFct == BuildContext.Add)
				{
					// In Add mode the version comes from the existing root node found by path. If
					// none exists, the new-parent flag is set and the version from the properties
					// is kept.
					TreeNode2 rootNode = FindRootNode(_seq);
					TreeNode2 existingNode = _workspace.FindNodeByPath(rootNode);

					if (existingNode == null)
						isParentMissing = true;
					else
						xVersion = XMLQuery.GetAttribute(existingNode.Source(), Constants.ATT_NAMESPACE_VERSION_ID_ATTRIBUTE);
				}

				localAttribute.Add(Constants.XML_ERESPARAMS_ATTRIBUTE_NAMESPACE_PREFIX, xVersion);
				localAttribute.Add(Constants.XML_PROPERTY_NAMESPACE, xNameSpace);
				localAttribute.Add(Constants.XML_ATTRIBUTE_DESCRIPTION, xDescription);

				if (xRegion != null)
				{
					localAttribute.Add(Constants.XML_ATTRIBUTE_REGION, xRegion);
				}

				// Both flags are always written as "True"/"False" strings whenever custom
				// properties exist.
				localAttribute.Add(Constants.XML_ATTRIBUTE_LINKED, isLinked.ToString());
				localAttribute.Add(Constants.XML_ATTRIBUTE_NEW_PARENT, isParentMissing.ToString());
			}

			retVal = _workspace.SubmitNewNode(_seq, localAttribute, _currentLeaf);

            // On failure the dialog stays open so the user can correct the fields.
            if (retVal == true)
            {
                Close();
            }

        }

        /// <summary>
        /// Checks in order and stops at the first failure, showing a message and focusing that
        /// combo. The file path is skipped for the no-href link type, and the location for the
        /// no-title link type.
        /// </summary>
        private bool ValidateReadOnly()
        {
            bool val1 = NameComboBox.Text.Trim().Length > 0;
            bool val2 = TypeComboBox.Text.Trim().Length > 0;
            bool val3 = TitleComboBox.Text.Trim().Length > 0;
            bool val4 = HrefComboBox.Text.Trim().Length > 0;
            

            if(!val1)
            {
                MessageDialog.ShowInformation("The Link ID field is required");
                NameComboBox.Focus();
                return false;

            }
            else if (!val2)
            {
                MessageDialog.ShowInformation("The Link Type field is required");
                TypeComboBox.Focus();
                return false;
            }
            else if (!TextOption.TextEquals(TypeComboBox.Text, Constants.LINK_TYPE_WITHOUT_HREF) && !val4)
            {
                MessageDialog.ShowInformation("The Link File Path field is required");
                HrefComboBox.Focus();
                return false;
            }
            else if (!TextOption.TextEquals(TypeComboBox.Text, Constants.LINK_TYPE_WITHOUT_TITLE) && !val3)
            {
                MessageDialog.ShowInformation("The Link Location field is required");
                TitleComboBox.Focus();
                return false;
            }
			else
			{
	            return true;
			}
        }

		/// <summary>
		/// Climbs owners until a Root node is found; returns null when the chain ends first.
		/// </summary>
		private TreeNode2 FindRootNode(TreeNode2 node)
		{
			while (node != null && node.NodeType() != NodeKind.Root)
			{
				node = node.Owner();
			}

			return node;
		}

		private void btn_Cancel_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult on a window shown with ShowDialog closes it and makes
			// ShowDialog return false.
			DialogResult = false;
		}

		private void RequiredCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = (CheckBox)sender;
			// Each grid row's DataContext is its AttributeEditor, so the checkbox state writes
			// straight back to the row btn_Accept_Click reads.
			AttributeEditor link = (AttributeEditor)checkBox.DataContext;
			link.Required = true;
		}

		private void RequiredCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBox checkBox = (CheckBox)sender;
			AttributeEditor link = (AttributeEditor)checkBox.DataContext;
			link.Required = false;
		}

		#endregion

		#region Path builders

		/// <summary>
		/// Shared by the dialog and other callers. Regional sections get C_TITLE_PREFIX_REGIONAL +
		/// item name + FOLDER + the lower-case regional file path; others get C_TITLE_PREFIX + item
		/// name + C_TITLE_SUFFIX. Both then get C_HINT_SEPARATOR + the node's hint.
		/// </summary>
		public static string BuildHrefFromPath(TreeNode2 tmSequence, string regCode)
		{
			string hint = tmSequence.Hint();
			string sectionCode = tmSequence.FindSectionCode();
			string returnPath = String.Empty;

			if (TextOption.TextEquals(sectionCode, Constants.C_SECTION_REGIONAL))
			{
				string regionalFile = regCode.ToLower() + Constants.C_REGIONAL_FILE_SUFFIX;
				regionalFile = Constants.C_REGIONAL_FOLDER_PREFIX + regCode.ToLower() + Constants.FOLDER + regionalFile;
				returnPath = Constants.C_TITLE_PREFIX_REGIONAL + tmSequence.ItemName() + Constants.FOLDER + regionalFile;
			}
			else
			{
				returnPath = Constants.C_TITLE_PREFIX + tmSequence.ItemName() + Constants.C_TITLE_SUFFIX;
			}

			returnPath = returnPath + Constants.C_HINT_SEPARATOR + hint;
			return returnPath;        
		}

		public static string ReplaceLinkTokens(string text, TreeNode2 node)
		{
			// A throwaway ComboBox lets the string reuse ApplyLeafReplacements, the folder-name
			// variant, not ApplyLinkReplacements; creating it needs a WPF STA thread.
			ComboBox comboBox = new ComboBox();
			comboBox.Items.Add(text);
			ApplyLeafReplacements(comboBox, node);
			return comboBox.Items[0].ToString();
		}

		#endregion

		#region Placeholder replacement

		public static void ApplyLeafReplacements(ComboBox comboBox, TreeNode2 node)
		{
			// An empty combo is left alone without walking the tree.
			if (comboBox.Items.Count <= 0)
				return;

			Dictionary<string, string> replacements = new Dictionary<string, string>();
			eCTDQuery query = new eCTDQuery();

			// Walks from the node up to the root collecting tokens. If two ancestors supply the
			// same token, for example a dosage form under a substance, the nearest one is kept.
			for (TreeNode2 current = node; current != null; current = current.Owner())
			{
				XmlNode source = current.Source();
				string nodeName = source.Name;

				if (TextOption.TextEquals(nodeName, Constants.XML_NODE_SUBSTANCE) || TextOption.TextEquals(nodeName, Constants.XML_NODE_SUBSTANCE_LEAF))
				{
					string folder = XMLQuery.GetAttribute(source, Constants.ATT_SUBSTANCE) + Constants.C_NAME_SEPARATOR + XMLQuery.GetAttribute(source, Constants.ATT_MANUFACTURER) + Constants.C_NAME_SEPARATOR + XMLQuery.GetAttribute(source, Constants.ATT_DOSAGEFORM);
					string dosageForm = XMLQuery.GetAttribute(source, Constants.ATT_DOSAGEFORM);
					// Values for the leaf (href) tokens pass through eCTDQuery.Get64BitFolderName,
					// unlike ApplyLinkReplacements, which uses raw attribute values.
					folder = query.Get64BitFolderName(folder);
					dosageForm = query.Get64BitFolderName(dosageForm);
					replacements.Add(Constants.TOKEN_SUBSTANCE_FOLDER, folder);
					if (!replacements.ContainsKey(Constants.TOKEN_DOSAGEFORM))
						replacements.Add(Constants.TOKEN_DOSAGEFORM, dosageForm);
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_PRODUCT) || TextOption.TextEquals(nodeName, Constants.XML_NODE_PRODUCT_LEAF))
				{
					string folder = XMLQuery.GetAttribute(source, Constants.ATT_PRODUCT_NAME) + Constants.C_NAME_SEPARATOR + XMLQuery.GetAttribute(source, Constants.ATT_DOSAGEFORM);
					folder = query.Get64BitFolderName(folder);
					replacements.Add(Constants.TOKEN_PRODUCT_FOLDER, folder);
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_EXCIPIENT) || TextOption.TextEquals(nodeName, Constants.XML_NODE_EXCIPIENT_LEAF))
				{
					string excipient = XMLQuery.GetAttribute(source, Constants.ATT_EXCIPIENT);
					excipient = query.Get64BitFolderName(excipient);
					replacements.Add(Constants.TOKEN_EXCIPIENT, excipient);
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_DOSAGEFORM) || TextOption.TextEquals(nodeName, Constants.XML_NODE_DOSAGEFORM_LEAF))
				{
					string dosageForm = XMLQuery.GetAttribute(source, Constants.ATT_DOSAGEFORM);
					dosageForm = query.Get64BitFolderName(dosageForm);
					replacements.Add(Constants.TOKEN_DOSAGEFORM, dosageForm);
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_INDICATION))
				{
					string indication = XMLQuery.GetAttribute(source, Constants.ATT_INDICATION);
					indication = query.Get64BitFolderName(indication);
					replacements.Add(Constants.TOKEN_INDICATION, indication);
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_STUDY))
				{
					string study = XMLQuery.GetAttribute(source, Constants.ATT_STUDY);
					study = query.Get64BitFolderName(study);
					if (!replacements.ContainsKey(Constants.TOKEN_STUDY))
						replacements.Add(Constants.TOKEN_STUDY, study);
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_STUDY_FILE))
				{
					string study = XMLQuery.GetAttribute(source, Constants.ATT_STUDY);
					study = query.Get64BitFolderName(study);
					replacements.Add(Constants.TOKEN_STUDY, study);

					// Study-file nodes also supply the file-tag token from their File-Tag
					// attribute.
					string fileTag = XMLQuery.GetAttribute(source, "File-Tag");
					fileTag = query.Get64BitFolderName(fileTag);
					replacements.Add(Constants.TOKEN_FILE_TAG, fileTag);
				}
			}

			// If no ancestor supplied a token, the combo is not rebuilt and its items and
			// selection stay as they were.
			if (replacements.Count <= 0)
				return;

			ReplaceComboItems(comboBox, replacements);
		}

		/// <summary>
		/// Uses raw attribute values for the name combo and covers substance, manufacturer, product
		/// name, excipient, dosage form and indication tokens, but not study or file-tag tokens.
		/// </summary>
		public static void ApplyLinkReplacements(ComboBox comboBox, TreeNode2 node)
		{
			if (comboBox.Items.Count <= 0)
				return;

			Dictionary<string, string> replacements = new Dictionary<string, string>();

			for (TreeNode2 current = node; current != null; current = current.Owner())
			{
				XmlNode source = current.Source();
				string nodeName = source.Name;

				if (TextOption.TextEquals(nodeName, Constants.XML_NODE_SUBSTANCE) || TextOption.TextEquals(nodeName, Constants.XML_NODE_SUBSTANCE_LEAF))
				{
					replacements.Add(Constants.TOKEN_SUBSTANCE, XMLQuery.GetAttribute(source, Constants.ATT_SUBSTANCE));
					replacements.Add(Constants.TOKEN_MANUFACTURER, XMLQuery.GetAttribute(source, Constants.ATT_MANUFACTURER));
					// Walking from the node upward, a dosage form already taken from a nearer
					// ancestor is kept.
					if (!replacements.ContainsKey(Constants.TOKEN_DOSAGEFORM))
						replacements.Add(Constants.TOKEN_DOSAGEFORM, XMLQuery.GetAttribute(source, Constants.ATT_DOSAGEFORM));
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_PRODUCT) || TextOption.TextEquals(nodeName, Constants.XML_NODE_PRODUCT_LEAF))
				{
					replacements.Add(Constants.TOKEN_PRODUCT_NAME, XMLQuery.GetAttribute(source, Constants.ATT_PRODUCT_NAME));
					if (!replacements.ContainsKey(Constants.TOKEN_DOSAGEFORM))
						replacements.Add(Constants.TOKEN_DOSAGEFORM, XMLQuery.GetAttribute(source, Constants.ATT_DOSAGEFORM));
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_EXCIPIENT) || TextOption.TextEquals(nodeName, Constants.XML_NODE_EXCIPIENT_LEAF))
				{
					replacements.Add(Constants.TOKEN_EXCIPIENT, XMLQuery.GetAttribute(source, Constants.ATT_EXCIPIENT));
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_DOSAGEFORM) || TextOption.TextEquals(nodeName, Constants.XML_NODE_DOSAGEFORM_LEAF))
				{
					replacements.Add(Constants.TOKEN_DOSAGEFORM, XMLQuery.GetAttribute(source, Constants.ATT_DOSAGEFORM));
				}
				else if (TextOption.TextEquals(nodeName, Constants.XML_NODE_INDICATION))
				{
					replacements.Add(Constants.TOKEN_INDICATION, XMLQuery.GetAttribute(source, Constants.ATT_INDICATION));
				}
			}

			if (replacements.Count <= 0)
				return;

			ReplaceComboItems(comboBox, replacements);
		}

		private static void ReplaceComboItems(ComboBox comboBox, Dictionary<string, string> replacements)
		{
			// Clearing Items resets the selection, so the index is saved first and restored after
			// the rebuild.
			int selectedIndex = comboBox.SelectedIndex;

			List<string> items = new List<string>();
			for (int i = 0; i < comboBox.Items.Count; i++)
			{
				// Items are copied as strings first because the collection cannot be changed while
				// it is being read.
				items.Add(comboBox.Items[i].ToString());
			}

			comboBox.Items.Clear();

			foreach (string item in items)
			{
				string replaced = item;
				foreach (KeyValuePair<string, string> replacement in replacements)
				{
					// Every token is replaced in every item, in the dictionary's enumeration
					// order; e.g. with one token mapped to "x", "a/TOKEN/b" becomes "a/x/b".
					replaced = replaced.Replace(replacement.Key, replacement.Value);
				}
				comboBox.Items.Add(replaced);
			}

			comboBox.SelectedIndex = selectedIndex;
		}

		#endregion
    }
}
