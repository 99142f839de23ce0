using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Validates submission XML.
/// </summary>
internal sealed partial class SubmissionValidator6 : IXmlNodeHandler {
    /// <summary>
    /// Get multiple children values.
    /// </summary>
    /// <param name="parent">Parent node.</param>
    /// <param name="xPath">XPath.</param>
    /// <returns>A list of string object().</returns>
    private List<string> GetChildTexts(XmlNode parent, string xPath) {
        List<string> values = new List<string>();
        List<XmlNode> children = Prototype.Business.Model.Lib.XMLQuery.GetMultipleChildren(parent, xPath);
        // Values keep the order in which GetMultipleChildren returns the nodes, one per node.
        for (int index = 0; index < children.Count; index++) {
            XmlNode child = children[index];
            values.Add(child.InnerText);
        }
        return (values);
    }

    /// <summary>
    /// Gets multiple children attributes.
    /// </summary>
    /// <param name="parent">Parent node.</param>
    /// <param name="xPath">XPath.</param>
    /// <param name="attribute">Attribute name.</param>
    /// <returns>A list of string object().</returns>
    private List<string> GetChildAttributes(XmlNode parent, string xPath, string attribute) {
        List<string> values = new List<string>();
        List<XmlNode> children = Prototype.Business.Model.Lib.XMLQuery.GetMultipleChildren(parent, xPath);
        for (int index = 0; index < children.Count; index++) {
            XmlNode child = children[index];
            // The value from GetAttribute is added as it is, so entries for nodes lacking the
            // attribute reach AnyItemEmpty unchanged.
            string value = Prototype.Business.Model.Lib.XMLQuery.GetAttribute(child, attribute);
            values.Add(value);
        }
        return (values);
    }

    /// <summary>
    /// Checks whether the list is missing, empty or holds an empty string.
    /// </summary>
    /// <param name="strList">List<string>.</param>
    /// <returns>Bool.</returns>
    private bool AnyItemEmpty(List<string> strList) {
        bool result;
        // A null or zero-length list counts as empty, so a caller that found no matching nodes
        // gets true without checking any item.
        if (strList == null || !(strList.Count > 0)) {
            return (true);
        } else {
            result = false;

            for (int index = 0; index < strList.Count; index++) {
                string item = strList[index];
                // Blankness is decided by TextOption.IsEmpty, not by a plain length check, so its
                // rule applies to every entry.
                bool isEmpty = Prototype.Business.Model.Lib.TextOption.IsEmpty(item);
                if (isEmpty) {
                    result = true;
                    // The first empty entry settles the answer; later entries are not examined.
                    break;
                }
            }
        }
        return (result);
    }
}
