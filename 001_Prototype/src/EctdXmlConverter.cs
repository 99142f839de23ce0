/*
 * Merges a base CTD XML document into a new one and stamps each element with an identity key, a
 * folder-type category, an optional path and display names. The constructor loads three lookup
 * tables from configuration. ConvertXmlDocument then runs MakeElementsValid over the new document
 * and walks the base document through MergeCtdChanges. MergeCtdChanges uses FindExistingSubElement
 * to pair each base element with a child of the new document that has the same identity. It
 * recurses into pairs and imports unpaired base elements at a position chosen by
 * GetSectionOrderNodeToInsertBefore. GetUpdatedCtdElementIdentity both returns the matching key
 * and writes attributes onto the node it is given, finishing through ApplyNameChanges, which reads
 * the shared tables.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Management;
using System.Windows.Markup;
using System.Linq;
using System.Xml;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;


using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;

/// <summary>
/// Converts CTD XML documents, giving each element an identity, a path and a display name
/// </summary>
internal sealed class EctdXmlConverter
{
	/// <summary>
	/// Maps a lowercased, trimmed element name to the display name that ApplyNameChanges writes
	/// into inputValue; it is filled once in the constructor and only read afterwards.
	/// </summary>
	private Dictionary<string, string> elementIdentityNameChanges = null;
	/// <summary>
	/// Maps a lowercased, trimmed country code to a country name; codes missing here keep the raw
	/// code as their name wherever this table is read.
	/// </summary>
	private Dictionary<string, string> countryIdentityNameChanges = null;
	/// <summary>
	/// Maps a lowercased, trimmed language code to a language name, read by ApplyNameChanges when
	/// it builds the path of review-body elements.
	/// </summary>
	public Dictionary<string, string> LanguageCodes = null;

	/// <summary>
	/// Populate the dictionaries
	/// </summary>
	public EctdXmlConverter()
	{
		// Create dictionaries by setting key and value
		this.elementIdentityNameChanges = new Dictionary<string, string>();
		this.countryIdentityNameChanges = new Dictionary<string, string>();
		this.LanguageCodes = new Dictionary<string, string>();

		XmlDocument doc = ConfigUtil.GetSectionNameXML();
		XmlNodeList nodes = doc.SelectNodes("/ctdProduct/processing/rename/element");
		for(int i=0; i<nodes.Count; i++)
		{
			XmlNode xeNodeName = nodes[i];
			string key = XMLQuery.GetAttribute(xeNodeName, "name");
			string value = XMLQuery.GetAttribute(xeNodeName, "inputValue");

			// Keys are normalised the same way every lookup normalises them, so case and padding
			// don't matter; on a duplicate key the first entry read wins and later ones are
			// ignored.
			key = key.ToLower().Trim();
			if(!this.elementIdentityNameChanges.ContainsKey(key))
				this.elementIdentityNameChanges.Add(key, value);
		}

		// One document feeds both the country table and the language table, so doc is reused for
		// the language query below.
		doc = ConfigUtil.GetEUCountryLangXML();
		nodes = doc.SelectNodes("/euCodes/country");
		for(int i=0; i<nodes.Count; i++)
		{
			XmlNode xeNodeName = nodes[i];
			string key = XMLQuery.GetAttribute(xeNodeName, "code");
			string value = XMLQuery.GetAttribute(xeNodeName, "name");

			key = key.ToLower().Trim();
			if(!this.countryIdentityNameChanges.ContainsKey(key))
				this.countryIdentityNameChanges.Add(key, value);
		}

		nodes = doc.SelectNodes("/euCodes/language");
		for(int i=0; i<nodes.Count; i++)
		{
			XmlNode xeNodeName = nodes[i];
			string key = XMLQuery.GetAttribute(xeNodeName, "code");
			string value = XMLQuery.GetAttribute(xeNodeName, "name");

			key = key.ToLower().Trim();
			if(!this.LanguageCodes.ContainsKey(key))
				this.LanguageCodes.Add(key, value);
		}
	}

	/// <summary>
	/// Parses both strings, prepares every node of the new document, then merges the base document
	/// into it and returns the merged root; LoadXml throws on malformed input before anything is
	/// changed.
	/// </summary>
	public string ConvertXmlDocument(string baseCtdStr, string newCtdStr)
	{
		XmlDocument baseCtdDoc = new XmlDocument();
		baseCtdDoc.LoadXml(baseCtdStr);

		XmlDocument newCtdDoc = new XmlDocument();
		newCtdDoc.LoadXml(newCtdStr);

		XmlNode baseCtdElem = baseCtdDoc.DocumentElement;
		XmlNode newCtdElem = newCtdDoc.DocumentElement;

		// The new root gets a fixed table value as its folder type and takes its dtd-version from
		// the base root.
		XMLQuery.SetAttribute(newCtdElem, "mhra-folder-type", StringTable.aip(-20654405));
		XMLQuery.SetAttribute(newCtdElem, "dtd-version", XMLQuery.GetAttribute(baseCtdElem, "dtd-version"));

		// Preparation must come first: it sets the marker on every new node that
		// FindExistingSubElement checks when it picks leaves it may replace.
		this.MakeElementsValid(newCtdElem, true, 0);

		// Set after preparation, so the root carries "true" rather than the marker value
		// MakeElementsValid wrote.
		XMLQuery.SetAttribute(newCtdElem, "resetIdentity", "true");
		for(int i=0; i<baseCtdElem.ChildNodes.Count; i++)
		{
			XmlNode regionNode= baseCtdElem.ChildNodes[i];
			// Top-level base children whose names start with a lowercase m use the
			// createNode=false identity scheme. For example "m1" gives false and "envelope" gives
			// true; the test is case-sensitive.
			bool createNode = !regionNode.Name.StartsWith("m");
			MergeCtdChanges(regionNode, newCtdElem, createNode);
		}

		// OuterXml of the document element holds no XML declaration, so the returned string starts
		// at the root tag.
		string baseCtdContent = newCtdElem.OuterXml;

		return baseCtdContent;
	}

	/// <summary>
	/// Update elements(region and folder basically) that exist in the base list, else add new elements at their normal place in the list
	/// Also update leaves under regions, ie over-write these if they clash in future, but don't remove un-matched old ones, as these will be overwriiten 
	/// anyway - this allows for deltas.
	/// </summary>
	/// <param name="baseCtdElem">Element in the base doc</param>
	/// <param name="newCtdElem">Element in the section doc we are updating</param>
	private void MergeCtdChanges(XmlNode baseCtdElem, XmlNode newCtdElem, bool createNode)
	{
		// Finding the match also writes identity attributes onto the base node, so the copy
		// imported below already carries them.
		XmlNode newChildNode = FindExistingSubElement(newCtdElem, baseCtdElem, createNode);
		if(newChildNode == null)
		{
			// ImportNode makes a deep copy owned by the new document, so the base document keeps
			// its structure and the caller's loop over its children is not disturbed.
			baseCtdElem = newCtdElem.OwnerDocument.ImportNode(baseCtdElem, true);
			// An m1 element goes before an existing m2, and an m2 before an existing m3; anything
			// else, or a module with no such sibling, is appended last.
			XmlNode existingNode = GetSectionOrderNodeToInsertBefore(newCtdElem, baseCtdElem);
			if(existingNode == null) 
				newCtdElem.AppendChild(baseCtdElem);
			else
				newCtdElem.InsertBefore(baseCtdElem, existingNode);
		}
		else
		{
			// Replaces the preparation marker with "true", so only leaves still holding the marker
			// remain candidates for removal in FindExistingSubElement.
			XMLQuery.SetAttribute(newChildNode, "resetIdentity", "true");

			for(int i=0; i<baseCtdElem.ChildNodes.Count; i++)
			{
				XmlNode regionNode= baseCtdElem.ChildNodes[i];
				// Now apply template changes to node
				MergeCtdChanges(regionNode, newChildNode, createNode);
			}
		}
	}

	/// <summary>
	/// Get the next element after this one in the sequence, so we can append the new node in order
	/// </summary>
	/// <param name="parentNode">Element the new node is added to</param>
	/// <param name="baseCtdElem">Element being added</param>
	/// <returns>Element to insert before, or null to append</returns>
	private XmlNode GetSectionOrderNodeToInsertBefore(XmlNode parentNode, XmlNode baseCtdElem)
	{
		// Relies on the m1, m2, m3 order: only names starting with m1 or m2 get a fixed position,
		// and XMLQuery.GetSingleChild finds the sibling on the parent.
		XmlNode insertBeforeThisElem = null;
		// If this is a module elem, ie a section then match the section name - relies on order
		if(baseCtdElem.Name.StartsWith("m1"))
			insertBeforeThisElem = XMLQuery.GetSingleChild(parentNode, "m2");
		else if (baseCtdElem.Name.StartsWith("m2"))
			insertBeforeThisElem = XMLQuery.GetSingleChild(parentNode, "m3");

		return insertBeforeThisElem;
	}

	/// <summary>
	/// Returns the child of parentNode whose identity equals that of baseCtdElem, or null. For a
	/// base leaf it first removes one unmerged leaf with the same href, so the base leaf takes its
	/// place.
	/// </summary>
	private XmlNode FindExistingSubElement(XmlNode parentNode, XmlNode baseCtdElem, bool createNode)
	{
		XmlNode existingNode = null;

		// First check to see if the leaf node contains an entry for the correct base file location, ie use this instead of the node name match
		string startIdentity = GetUpdatedCtdElementIdentity(baseCtdElem, createNode);
		// The leaf phase runs only when the base element is itself a leaf, and it compares hrefs
		// through PathOptions.PathEquals rather than comparing identities.
		bool nameMatch = TextOption.TextEquals(baseCtdElem.Name, "leaf");
		if(nameMatch)
		{
			string hrefValue = XMLQuery.GetEctdLeafHref(baseCtdElem);
			for(int i=0; i<parentNode.ChildNodes.Count; i++)
			{
				XmlNode x = parentNode.ChildNodes[i];
				nameMatch = TextOption.TextEquals(x.Name, "leaf");
				if(nameMatch)
				{
					string resetAttrib = XMLQuery.GetAttribute(x, "resetIdentity");
					// Only leaves still holding the marker set by MakeElementsValid qualify;
					// leaves already marked "true" or without the marker are kept.
					bool reset = TextOption.TextEquals(resetAttrib, StringTable.aip(-20654405));
					if(reset)
					{
						string xHref = XMLQuery.GetEctdLeafHref(x);
						bool leafMatch = PathOptions.PathEquals(xHref, hrefValue);
						if(leafMatch)
						{
							// The removal shrinks the list being indexed, so the loop stops at
							// once; at most one clashing leaf is removed per call.
							parentNode.RemoveChild(x);
							break;
						}
					}
				}
			}
		}

		// Look for the correct base file location
		for(int i=0; i<parentNode.ChildNodes.Count; i++)
		{
			XmlNode sectionElem = parentNode.ChildNodes[i];
			// Each candidate's identity is recomputed with the caller's createNode flag, which
			// also rewrites that candidate's identity attributes.
			string endIdentity = GetUpdatedCtdElementIdentity(sectionElem, createNode);
			// Elements whose branch leaves the built identity empty are keyed by element name
			// alone, so two such children with the same name match each other.
			bool match = TextOption.TextEquals(endIdentity, startIdentity);
			if(match)
			{
				existingNode = sectionElem;
				break;
			}
		}

		return existingNode;
	}

	/// <summary>
	/// Computes the key that MergeCtdChanges matches on. As a side effect it writes identity,
	/// folder-type, path and display-name attributes onto the node it is given.
	/// </summary>
	private string GetUpdatedCtdElementIdentity(XmlNode xeOldCtdElementToChange, bool createNode)
	{
		string newIdentity = string.Empty;
		string oldElementName = xeOldCtdElementToChange.Name;
		// Category of the element. "true" is the default for unrecognised names; the category is
		// written as the folder-type attribute and selects what ApplyNameChanges does.
		string oldElementIdentity = "true";

		if(TextOption.TextEquals(oldElementName, "leaf"))
		{
			oldElementIdentity = "leaf";
			string filename = XMLQuery.GetEctdLeafHref(xeOldCtdElementToChange);
			// Leaves are keyed by element name plus a TextOption.Get34BitGUID value, not by href;
			// pairing by href happens in FindExistingSubElement instead.
			newIdentity = oldElementName + TextOption.Get34BitGUID();

			XMLQuery.SetAttribute(xeOldCtdElementToChange, "mhra-folder-type", oldElementIdentity);

			// Returns before the try block, so leaves get no identity attribute and no
			// ApplyNameChanges call.
			return newIdentity;
		}
		else
		{
			try
			{
				// A title element first gets an originalName attribute from
				// eCTDQuery.GetLeafTitle, which the title identity below reads; an empty title
				// leaves any existing attribute unchanged.
				if(TextOption.TextEquals(oldElementName, "title"))
				{
					// Simple title
					eCTDQuery doqueryOfNodeTitle = new eCTDQuery();
					string name = doqueryOfNodeTitle.GetLeafTitle(xeOldCtdElementToChange);
					if(!TextOption.IsEmpty(name))
						XMLQuery.SetAttribute(xeOldCtdElementToChange, "originalName", name); 

					// Remove any originalName child element
					if(xeOldCtdElementToChange != null && xeOldCtdElementToChange.ChildNodes.Count>0)
					{
						XmlNode xe = XMLQuery.GetSingleChild(xeOldCtdElementToChange, "originalName");
						if(xe!=null) 
							xeOldCtdElementToChange.RemoveChild(xe);
					}
				}

				// In the createNode=true scheme, m2 building blocks are keyed on their attributes
				// joined with "_" and get a backslash path under m2 built from the same
				// attributes.
				if(createNode)
				{
					string path2 = string.Empty;
					bool m2CountryCodeMatch = TextOption.TextEquals(oldElementName, "countryCode") || TextOption.TextEquals(oldElementName, "countryList");
					if(m2CountryCodeMatch)
					{
						// For example prefix "a", suffix "b" and title "c" give "m2_a_b_c" plus a
						// table suffix, and the path m2\a\b\c plus a table suffix.
						newIdentity = "m2_" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "prefix") + "_" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "suffix") + "_" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "title") + StringTable.aip(-20706315);
						path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "prefix") + "\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "suffix") + "\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "title") + StringTable.aip(-20645799);
					}
					else
					{
						bool m2ProductTypeMatch = TextOption.TextEquals(oldElementName, "productTypeSelect") || TextOption.TextEquals(oldElementName, "productTypeSelectType2");
						if(m2ProductTypeMatch)
						{
							newIdentity = "m2_" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "name") + "_" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "title") + StringTable.aip(-20706315);
							path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "name") + "\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "title") + StringTable.aip(-20645799);
						}
						else
						{
							bool m2ModuleTypeMatch = TextOption.TextEquals(oldElementName, "module2contents") || TextOption.TextEquals(oldElementName, StringTable.aip(-20660521));
							if(m2ModuleTypeMatch)
							{
								newIdentity = "m2_" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20660445)) + StringTable.aip(-20706315);
								path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20660445)) + StringTable.aip(-20645799);
							}
							else if (TextOption.TextEquals(oldElementName, StringTable.aip(-20660465)) || TextOption.TextEquals(oldElementName, StringTable.aip(-20660393)))
							{
								newIdentity = StringTable.aip(-20706345) + XMLQuery.GetAttribute(xeOldCtdElementToChange, "title") + StringTable.aip(-20706315);
								path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "title") + StringTable.aip(-20645799);
							}
							else if (TextOption.TextEquals(oldElementName, StringTable.aip(-20660308)))
							{
								newIdentity = StringTable.aip(-20706364) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20660343)) + StringTable.aip(-20706315);
								path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20660343)) + StringTable.aip(-20645799);
							}
							else if (TextOption.TextEquals(oldElementName, "title"))
							{
								oldElementIdentity = StringTable.aip(-20659765);
								newIdentity = StringTable.aip(-20706359) + XMLQuery.GetAttribute(xeOldCtdElementToChange, "originalName") + StringTable.aip(-20706315);
							}
							else if (TextOption.TextEquals(oldElementName, StringTable.aip(-20706241)))
							{
								oldElementIdentity = StringTable.aip(-20653764);
								newIdentity = StringTable.aip(-20706271) + XMLQuery.GetAttribute(xeOldCtdElementToChange, "name") + StringTable.aip(-20706315);
							}
							else if (TextOption.TextEquals(oldElementName, StringTable.aip(-20706282)))
							{
								oldElementIdentity = StringTable.aip(-20649936);
								newIdentity = StringTable.aip(-20706279) + XMLQuery.GetAttribute(xeOldCtdElementToChange, "code") + StringTable.aip(-20706315);
							}
							else if (TextOption.TextEquals(oldElementName, StringTable.aip(-20706289)))
							{
								oldElementIdentity = StringTable.aip(-20649928);
								newIdentity = StringTable.aip(-20706190) + XMLQuery.GetAttribute(xeOldCtdElementToChange, "name") + StringTable.aip(-20706315);
							}
							else if (TextOption.TextEquals(oldElementName, StringTable.aip(-20706208)))
							{
								oldElementIdentity = StringTable.aip(-20654405);
								XMLQuery.SetAttribute(xeOldCtdElementToChange, "mhra-folder-type", oldElementIdentity);
							}
							else if (TextOption.TextEquals(oldElementName, StringTable.aip(-20706224)))
							{
								oldElementIdentity = StringTable.aip(-20685009);
								XMLQuery.SetAttribute(xeOldCtdElementToChange, "mhra-folder-type", oldElementIdentity);
								newIdentity = StringTable.aip(-20706237) + XMLQuery.GetAttribute(xeOldCtdElementToChange, "name") + StringTable.aip(-20706315);
							}
							else
							{
								// Unrecognised names keep the "true" category and an empty built
								// identity, so their key is the element name alone.
								XMLQuery.SetAttribute(xeOldCtdElementToChange, "mhra-folder-type", oldElementIdentity);
							}
						}
					}

					// A non-empty identity is trimmed, lowercased and wrapped in table delimiters,
					// so differences of case in attribute values don't change the key; an empty
					// identity stays empty.
					if(!TextOption.IsEmpty(newIdentity))
						newIdentity = StringTable.aip(-20691094) + newIdentity.Trim().ToLower() + StringTable.aip(-20691118);
					XMLQuery.SetAttribute(xeOldCtdElementToChange, StringTable.aip(-20679907), newIdentity);
					// Written after the branches, so the final category overrides any folder type
					// set inside them.
					XMLQuery.SetAttribute(xeOldCtdElementToChange, "mhra-folder-type", oldElementIdentity);
					if(!TextOption.IsEmpty(path2))
						XMLQuery.SetAttribute(xeOldCtdElementToChange, StringTable.aip(-20679237), path2);
				}
				else
				{
					// The createNode=false scheme, used for top-level names starting with m and
					// for title subtrees found at depth 1 during preparation.
					string path2 = string.Empty;
					if(TextOption.TextEquals(oldElementName, "reviewBodies"))
					{
						string countriesText = XMLQuery.GetAttribute(xeOldCtdElementToChange, "other");
						// Literal "&amp;" text is collapsed to "&", so "A&amp;B" and "a&b" give
						// the same identity once lowercased.
						countriesText = countriesText.Trim().ToLower().Replace("&amp;", "&");
						newIdentity = StringTable.aip(-20706117) + countriesText + StringTable.aip(-20706156) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20661683)) + StringTable.aip(-20706172) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20645759)) + StringTable.aip(-20706315);
						// This code-based path is later replaced by ApplyNameChanges, which runs
						// in the finally block and writes the same attribute using the country and
						// language names.
						path2 = StringTable.aip(-20706060) + countriesText + "\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20661683)) + "\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20645759)) + StringTable.aip(-20645799);
						oldElementIdentity = StringTable.aip(-20688787);
					}
					else if(TextOption.TextEquals(oldElementName, StringTable.aip(-20660245)))
					{
						string countryCode = XMLQuery.GetAttribute(xeOldCtdElementToChange, "other");
						string countryKey = countryCode.ToLower().Trim();
						string countryName = countryCode;
						// Falls back to the raw code when the country table has no entry for it.
						if(this.countryIdentityNameChanges.ContainsKey(countryKey))
							countryName = this.countryIdentityNameChanges[countryKey];
						XMLQuery.SetAttribute(xeOldCtdElementToChange, StringTable.aip(-20679333), countryName);
						countryCode = countryCode.Trim().ToLower().Replace("&amp;", "&");
						newIdentity = StringTable.aip(-20706117) + countryCode + StringTable.aip(-20706315);
						oldElementIdentity = StringTable.aip(-20679342);
					}
					else if(TextOption.TextEquals(oldElementName, StringTable.aip(-20706052)))
					{
						newIdentity = StringTable.aip(-20706359) + XMLQuery.GetAttribute(xeOldCtdElementToChange, "name") + StringTable.aip(-20706315);
						path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, "name") + StringTable.aip(-20645799);
					}
					else if(TextOption.TextEquals(oldElementName, StringTable.aip(-20706070)))
					{
						newIdentity = StringTable.aip(-20706083) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20706109)) + StringTable.aip(-20706315);
						path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20706109)) + StringTable.aip(-20645799);
					}
					else if(TextOption.TextEquals(oldElementName, StringTable.aip(-20705997)))
					{
						newIdentity = StringTable.aip(-20706020) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20706045)) + StringTable.aip(-20706315);
						// The path is set only when that attribute exists, while the identity is
						// built either way.
						if(xeOldCtdElementToChange.Attributes.GetNamedItem(StringTable.aip(-20706045)) != null)
							path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20706045)) + StringTable.aip(-20645799);
					}
					else if(TextOption.TextEquals(oldElementName, StringTable.aip(-20705964)))
					{
						newIdentity = StringTable.aip(-20705972) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20705869)) + StringTable.aip(-20706315);
						path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20705869)) + StringTable.aip(-20645799);
					}
					else if(TextOption.TextEquals(oldElementName, StringTable.aip(-20705889)))
					{
						newIdentity = StringTable.aip(-20705808) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20705817)) + StringTable.aip(-20705849) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20705741)) + StringTable.aip(-20705747) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20705767)) + StringTable.aip(-20706315);
						path2 = "m2\\" + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20705817)) + StringTable.aip(-20645799);
					}
					else if(TextOption.TextEquals(oldElementName, "title"))
					{
						newIdentity = StringTable.aip(-20706359) + XMLQuery.GetAttribute(xeOldCtdElementToChange, "originalName") + StringTable.aip(-20706315);
						oldElementIdentity = StringTable.aip(-20659765);
					}
					else if(TextOption.TextEquals(oldElementName, StringTable.aip(-20705782)))
					{
						newIdentity = StringTable.aip(-20706359) + XMLQuery.GetAttribute(xeOldCtdElementToChange, StringTable.aip(-20679314)) + StringTable.aip(-20706315);
						oldElementIdentity = StringTable.aip(-20649869);
					}
					else if(TextOption.TextEquals(oldElementName, StringTable.aip(-20705689)))
					{
						oldElementIdentity = StringTable.aip(-20685105);
						XMLQuery.SetAttribute(xeOldCtdElementToChange, "mhra-folder-type", oldElementIdentity);
					}
					else
					{
						XMLQuery.SetAttribute(xeOldCtdElementToChange, "mhra-folder-type", oldElementIdentity);
					}

					if(!TextOption.IsEmpty(newIdentity))
						newIdentity = StringTable.aip(-20691094) + newIdentity.Trim().ToLower() + StringTable.aip(-20691118);
					XMLQuery.SetAttribute(xeOldCtdElementToChange, StringTable.aip(-20679907), newIdentity);
					XMLQuery.SetAttribute(xeOldCtdElementToChange, "mhra-folder-type", oldElementIdentity);
					if(!TextOption.IsEmpty(path2))
						XMLQuery.SetAttribute(xeOldCtdElementToChange, StringTable.aip(-20679237), path2);
				}
			}
			finally
			{
				// The finally block makes display names apply even when building the identity
				// throws; the exception still propagates afterwards.
				this.ApplyNameChanges(xeOldCtdElementToChange, oldElementIdentity);
			}

			// Key on the element name followed by the identity built above
			newIdentity = oldElementName + newIdentity;

			// For example, an element falling into the default branch with name m3 returns "m3",
			// while a countryCode element returns "countryCode" followed by its wrapped,
			// lowercased key.
			return newIdentity;
		}
	}

	/// <summary>
	/// Set the display names of the element, its country and its language from the rename tables
	/// </summary>
	private void ApplyNameChanges(XmlNode xeNode, string identityType)
	{
		// Elements in the default or review-body category get inputValue from the element rename
		// table, falling back to the element name itself.
		if(TextOption.TextEquals(identityType, "true") || TextOption.TextEquals(identityType, StringTable.aip(-20688787)))
		{
			string name = xeNode.Name;
			string key = name.ToLower().Trim();
			if(this.elementIdentityNameChanges.ContainsKey(key))
				name = this.elementIdentityNameChanges[key];
			XMLQuery.SetAttribute(xeNode, "inputValue", name);
		}

		// Review-body elements repeat that step and also get a path built from the country name,
		// language name and suffix; each name falls back to its raw code when the tables lack it.
		if(TextOption.TextEquals(identityType, StringTable.aip(-20688787)))
		{
			string name = xeNode.Name;
			string key = name.ToLower().Trim();
			if(this.elementIdentityNameChanges.ContainsKey(key))
				name = this.elementIdentityNameChanges[key];
			XMLQuery.SetAttribute(xeNode, "inputValue", name);

			string countryCode = XMLQuery.GetAttribute(xeNode, "other");
			string countryKey = countryCode.ToLower().Trim();
			string countryName = countryCode;
			if(this.countryIdentityNameChanges.ContainsKey(countryKey))
				countryName = this.countryIdentityNameChanges[countryKey];

			string languageCode = XMLQuery.GetAttribute(xeNode, StringTable.aip(-20661683));
			string languageKey = languageCode.ToLower().Trim();
			string languageName = languageCode;
			if(this.LanguageCodes.ContainsKey(languageKey))
				languageName = this.LanguageCodes[languageKey];

			string suffix = XMLQuery.GetAttribute(xeNode, StringTable.aip(-20645759));
			string path = StringTable.aip(-20706060) + countryName + "\\" + languageName + "\\" + suffix + StringTable.aip(-20645799);
			XMLQuery.SetAttribute(xeNode, StringTable.aip(-20679237), path);
		}

		// Country elements get only the country display-name attribute, the same one
		// GetUpdatedCtdElementIdentity also writes for them.
		if(TextOption.TextEquals(identityType, StringTable.aip(-20679342)))
		{
			string countryCode = XMLQuery.GetAttribute(xeNode, "other");
			string countryKey = countryCode.ToLower().Trim();
			string countryName = countryCode;
			if(this.countryIdentityNameChanges.ContainsKey(countryKey))
				countryName = this.countryIdentityNameChanges[countryKey];
			XMLQuery.SetAttribute(xeNode, StringTable.aip(-20679333), countryName);
		}
	}

	/// <summary>
	/// Prepares a subtree depth-first. Every node gets the preparation marker and its identity
	/// attributes, and createNode is passed down unchanged except at depth 1.
	/// </summary>
	private void MakeElementsValid(XmlNode newCtdElem, bool createNode, int depth)
	{
		if(depth==1)
		{
			// A direct child of the root whose name starts with title switches its whole subtree
			// to the createNode=false scheme; deeper title elements don't change the flag.
			bool levelMatch = newCtdElem.Name.StartsWith("title");
			if(levelMatch)
			{
				createNode = false;
			}
		}
		XMLQuery.SetAttribute(newCtdElem, "resetIdentity", StringTable.aip(-20654405));
		// The returned key is discarded; the call is made for the attributes it writes.
		this.GetUpdatedCtdElementIdentity(newCtdElem, createNode);
		for(int i=0; i<newCtdElem.ChildNodes.Count; i++)
		{
			XmlNode xe = newCtdElem.ChildNodes[i];
			this.MakeElementsValid(xe, createNode, depth + 1);
		}
	}
}
