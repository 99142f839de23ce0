#region Using Directives
using System.Collections.Generic;
using System.Xml;
#endregion

namespace Prototype.Business.Model.Lib
{
    /// <summary>
    /// To read xml with node attribute properties
    /// </summary>
    public class XMLPropertyReader
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inputXML">Contains xml with properties</param>
        public XMLPropertyReader(string inputXML)
        {
            CommonInit(inputXML);
        }

        /// <summary>
        /// Initializes the object
        /// </summary>
        /// <param name="inputXML">xml with property to read from</param>
        private void CommonInit(string inputXML)
        {
            m_htPropList = new Dictionary<string, string>();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(inputXML);

            // Every child node is read as a property, including comments and text nodes; a comment
            // node has no attributes and fails here.
            XmlNodeList props = xmlDoc.DocumentElement.ChildNodes;

            if (props.Count > 0)
            {
                XmlNode property = props[0];

                string nameProp = "name";
                string valueProp = "value";

                // The first child decides attribute naming for the whole document: if it has
                // "nameProp"/"valueProp", the long names are used for every node.
                if (property.Attributes.GetNamedItem("nameProp") != null)
                {
                    nameProp = "nameProp";
                }

                if (property.Attributes.GetNamedItem("valueProp") != null)
                {
                    valueProp = "valueProp";
                }

                for (int i = 0; i < props.Count; i++)
                {
                    XmlNode prop = props[i];

                    string name = XMLQuery.GetAttribute(prop, nameProp);
                    string value = XMLQuery.GetAttribute(prop, valueProp);

                    // Names are stored trimmed and lowercased, so lookups below are
                    // case-insensitive. A duplicate name throws, and so does a node missing the
                    // name attribute if GetAttribute returns null.
                    m_htPropList.Add(name.ToLower().Trim(), value);
                }
            }
        }

        #region Global Declarations

        /// <summary>
        /// Property hashtable
        /// </summary>
        private Dictionary<string, string> m_htPropList = null;

        #endregion

        /// <summary>
        /// Checks if the property exists
        /// </summary>
        /// <param name="propertyName">property name</param>
        /// <returns>true if the property exists. False otherwise</returns>
        public bool ContainsKey(string propertyName)
        {
            bool isExists = m_htPropList.ContainsKey(propertyName.ToLower().Trim());

            return isExists;
        }

        /// <summary>
        /// Gets a property value
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <returns>property value</returns>
        public string GetProperty(string propertyName)
        {
            propertyName = propertyName.ToLower().Trim();

            // An unknown name throws KeyNotFoundException; use ContainsKey first.
            string retVal = m_htPropList[propertyName];

            return retVal;
        }

        /// <summary>
        /// gets and removes the property
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <returns>Property value</returns>
        public string PopProperty(string propertyName)
        {
            propertyName = propertyName.ToLower().Trim();

            // Removing only affects this reader's in-memory list; a second pop of the same name
            // throws.
            string retVal = m_htPropList[propertyName];

            m_htPropList.Remove(propertyName);

            return retVal;
        }
    }
}
