#region Using Directives
using System;
using System.Collections.Generic;
using System.Xml;
#endregion

namespace Prototype.Business.Model.Lib
{
    /// <summary>
    /// To write xml with node attribute style properties
    /// </summary>
    public class XMLPropertyWriter
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public XMLPropertyWriter()
        {
            m_xmlDoc = XMLQuery.GetInitXmlDoc();

            CommonInit();
        }

        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="inputXML">xml text to write into</param>
        public XMLPropertyWriter(string inputXML)
        {
            m_xmlDoc = new XmlDocument();
            m_xmlDoc.LoadXml(inputXML);

            CommonInit();
        }

        /// <summary>
        /// Switches writing style between short name and long name
        /// </summary>
        /// <param name="useLongName">If set to true; switch to long name</param>
        public void SetAttNameMode(bool useLongName)
        {
            if (useLongName == true)
            {
                m_attNameName = "nameProp";
                m_attValueName = "valueProp";
            }
            else
            {
                m_attNameName = "name";
                m_attValueName = "value";
            }
        }

        #region Common Code To Avoid Duplicates

        /// <summary>
        /// Initializes the object
        /// </summary>
        private void CommonInit()
        {
            m_htPropList = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            m_propListKeys = new List<string>();

            m_htNodePropList = new Dictionary<string, XmlNode>(StringComparer.OrdinalIgnoreCase);

            // Existing entries are indexed by trimmed lowercase name, and lookups ignore case,
            // so a later mixed-case key matches a loaded entry.
            XmlNodeList props = m_xmlDoc.DocumentElement.ChildNodes;

            if (props.Count > 0)
            {
                XmlNode property = props[0];

                // As in the reader, the first child decides long or short attribute names for all
                // nodes, replacing any earlier SetAttNameMode call.
                if (property.Attributes.GetNamedItem("nameProp") != null)
                {
                    m_attNameName = "nameProp";
                }

                if (property.Attributes.GetNamedItem("valueProp") != null)
                {
                    m_attValueName = "valueProp";
                }

                for (int i = 0; i < props.Count; i++)
                {
                    XmlNode prop = props[i];

                    string name = XMLQuery.GetAttribute(prop, m_attNameName);
                    string value = XMLQuery.GetAttribute(prop, m_attValueName);

                    m_htPropList.Add(name.ToLower().Trim(), value);
                    m_htNodePropList.Add(name.ToLower().Trim(),prop);
                }
            }
        }

        #endregion

        #region Global Declarations
        /// <summary>
        /// XML doc
        /// </summary>
        private XmlDocument m_xmlDoc = null;

        /// <summary>
        /// HashTable having Property list
        /// </summary>
        private Dictionary<string, string> m_htPropList = null;

        /// <summary>
        /// Hashtable of nodes
        /// </summary>
        private Dictionary<string, XmlNode> m_htNodePropList = null;

        /// <summary>
        /// Property list of keys 
        /// </summary>
        private List<string> m_propListKeys = null;

        /// <summary>
        /// Property Name attribute Name
        /// </summary>
        private string m_attNameName = "name";

        /// <summary>
        /// Property Value attribute Name
        /// </summary>
        private string m_attValueName = "value";
        #endregion

        /// <summary>
        /// Adds property
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void AddProperty(string key, string value)
        {
            // Throws on a duplicate key before anything is changed in the document.
            m_htPropList.Add(key, value);
            m_propListKeys.Add(key);

            AppendAttribute(key, value);
        }

        /// <summary>
        /// Checks if the property is added already
        /// </summary>
        /// <param name="key">property name</param>
        /// <returns>true. if the property is added</returns>
        public bool IsPropertyExists(string key)
        {
            bool isExists = m_htPropList.ContainsKey(key);

            return isExists;
        }

        /// <summary>
        /// Replaces or Adds the property
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        public void ReplaceProperty(string key, string value)
        {
            if (m_htPropList.ContainsKey(key) == false)
            {
                m_htPropList.Add(key, value);
                m_propListKeys.Add(key);

                AppendAttribute(key, value);
            }
            else
            {
                // Only the value changes in place; the node keeps its position and tag name.
                OverwriteAttribute(key, value);
            }
        }

        /// <summary>
        /// Appends a attribute in node
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        private void AppendAttribute(string key, string value)
        {
            string tagName = "prop";

            // Tag name follows the attribute style: "property" for any name longer than one
            // character, so both "name" and "nameProp" give "property", and "prop" is used only
            // for single-letter names.
            if (m_attNameName.Length > 1)
            {
                tagName = "property";
            }

            XmlElement newProp;

            newProp = m_xmlDoc.CreateElement(tagName);

            newProp.SetAttribute(m_attNameName, key);
            newProp.SetAttribute(m_attValueName, value);

            m_xmlDoc.DocumentElement.AppendChild(newProp);

            // Keeps the node so that ReplaceProperty can later update it in place.
            m_htNodePropList.Add(key, newProp);
        }

        /// <summary>
        /// To overwrite a attribute
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        private void OverwriteAttribute(string key, string value)
        {
            XmlNode nodeProp = m_htNodePropList[key];

            XmlElement nodeElement = (XmlElement)nodeProp;

            // The name attribute is rewritten too, so a key that differs from the stored name only
            // in case will overwrite the stored casing.
            nodeElement.SetAttribute(m_attNameName, key);
            nodeElement.SetAttribute(m_attValueName, value);
        }

        /// <summary>
        /// Gets the Xml text after adding all properties
        /// </summary>
        /// <returns>Xml text</returns>
        public string GetXMLString()
        {
            string retVal = m_xmlDoc.OuterXml;

            return retVal;
        }
    }
}
