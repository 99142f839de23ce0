using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace Prototype.Business.Model.Lib
{
	/// <summary>
	/// Contains all utility methods for XML processing.
	/// </summary>
	public class XMLQuery
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public XMLQuery()
		{

		}

		#region XML Select Methods
		/// <summary>
		/// Returns the XmlNode representing the first node that matches the XPath query or
		/// null if no node matched the expression.
		/// </summary>
		/// <remarks>
		/// <para>It first checks whether the xml document contains a schema, namespace 
		/// manager and adjusts the xpath query appropriately.</para>
		/// </remarks>
		/// <param name="doc">Xml Document.</param>
		/// <param name="xpath">XPath query.</param>
		public static XmlNode	XSelectSingleNode(XmlDocument doc, string xpath)
		{
			XmlNode	selectedNode = null;

			if(IsSchemaUsed(doc))
			{
				string nameSpacePrefixedXPath = ConvertXPathQueryToNamespaceExlusive(xpath);
				XmlNamespaceManager nsmgr = GetNameSpaceManager(doc);
				selectedNode = doc.SelectSingleNode(nameSpacePrefixedXPath, nsmgr);
			}
			else
			{
				selectedNode = doc.SelectSingleNode(xpath);
			}

			return selectedNode;
		}

		/// <summary>
		/// Returns the XmlNode representing the first node that matches the XPath query or
		/// null if no node matched the expression.
		/// </summary>
		/// <remarks>
		/// <para>If a namespace manager is given, the xpath query is adjusted appropriately.</para>
		/// </remarks>
		/// <param name="doc">Xml Document.</param>
		/// <param name="xpath">XPath query.</param>
		/// <param name="nsmgr">Namespace manager.</param>
		public static XmlNode	XSelectSingleNode(XmlDocument doc, string xpath, XmlNamespaceManager nsmgr)
		{
			XmlNode	selectedNode = null;

			if(nsmgr != null)
			{
				string nameSpacePrefixedXPath = ConvertXPathQueryToNamespaceExlusive(xpath);
				selectedNode = doc.SelectSingleNode(nameSpacePrefixedXPath, nsmgr);
			}
			else
			{
				selectedNode = doc.SelectSingleNode(xpath);
			}

			return selectedNode;
		}

		/// <summary>
		///	This method helps to eliminate warning messages "XmlDocument.SelectNodes" is obsolete: "This method is obsolete, 
		///	use SelectNodes(string xpath, XmlNamespaceManager nsmgr)"
		/// </summary>
		/// <remarks>
		/// <para>It first checks whether the xml document contains a schema, namespace 
		/// manager and adjusts the xpath query appropriately.</para>
		/// </remarks>
		/// <param name="doc">The doc</param>
		/// <param name="xpath">The xpath</param>		
		/// <returns></returns>
		public static XmlNodeList XSelectNodes(XmlDocument doc, string xpath)
		{
			XmlNodeList selectedNodes = null;

			if(IsSchemaUsed(doc))
			{
				string nameSpacePrefixedXPath = ConvertXPathQueryToNamespaceExlusive(xpath);
				XmlNamespaceManager mgr = GetNameSpaceManager(doc);
				selectedNodes = doc.SelectNodes(nameSpacePrefixedXPath, mgr);
			}
			else
			{
				selectedNodes = doc.SelectNodes(xpath);
			}

			return selectedNodes;
		}

		/// <summary>
		/// This allows selecting using a node in a given connect
		/// </summary>
		/// <remarks>
		/// <para>It first checks whether the xml document contains a schema, namespace 
		/// manager and adjusts the xpath query appropriately.</para>
		/// </remarks>
		/// <param name="node">The node</param>
		/// <param name="xpath">The xpath</param>		
		/// <returns></returns>
		public static XmlNodeList XSelectNodes(XmlNode node, string xpath)
		{
			if(node == null)
				return null;
			
			XmlDocument doc = node.OwnerDocument;
			XmlNodeList selectedNodes = null;
						
			if(IsSchemaUsed(doc))
			{
				string nameSpacePrefixedXPath = ConvertXPathQueryToNamespaceExlusive(xpath);
				XmlNamespaceManager mgr = GetNameSpaceManager(doc);
				selectedNodes = node.SelectNodes(nameSpacePrefixedXPath, mgr);
			}
			else
			{
				selectedNodes = node.SelectNodes(xpath);
			}

			return selectedNodes;
		}

		/// <summary>
		///	This method helps to eliminate warning messages "XmlDocument.SelectNodes" is obsolete: "This method is obsolete, 
		///	use SelectNodes(string xpath, XmlNamespaceManager nsmgr)"
		/// </summary>
		/// <remarks>
		/// <para>If a namespace manager is given, the xpath query is adjusted appropriately.</para>
		/// </remarks>
		/// <param name="doc">The doc</param>
		/// <param name="xpath">The xpath</param>		
		/// <param name="nsmgr">The namespace manager</param>
		/// <returns></returns>
		public static XmlNodeList XSelectNodes(XmlDocument doc, string xpath, XmlNamespaceManager nsmgr)
		{
			XmlNodeList selectedNodes = null;

			if(nsmgr != null)
			{
				string nameSpacePrefixedXPath = ConvertXPathQueryToNamespaceExlusive(xpath);
				selectedNodes = doc.SelectNodes(nameSpacePrefixedXPath, nsmgr);
			}
			else
			{
				selectedNodes = doc.SelectNodes(xpath);
			}

			return selectedNodes;
		}

		/// <summary>
		/// Prefixes every step of the xpath query with the namespace prefix.
		/// </summary>
		/// <param name="xpath">The xpath</param>
		/// <returns>The namespace prefixed xpath</returns>
		private static string ConvertXPathQueryToNamespaceExlusive(string xpath)
		{
			bool select_from_curr_loc_only = xpath.StartsWith(".");
			xpath = xpath.Trim(new char[]{'.'});

			bool select_from_root_elem_only = xpath.StartsWith("/");
			bool select_descendants = xpath.StartsWith("//");
			xpath = xpath.Trim(new char[]{'/'});

			List<string> components = TextOption.ParseStringComponentsFromDelimeter(xpath, "/", false);
			string namespaceXpath = string.Empty;
			
			for(int i = 0; i < components.Count; i++)
			{
				string component = components[i];
				component = "dt:" + component;

				if(i == 0)
					namespaceXpath = component;
				else
					namespaceXpath = namespaceXpath + "/" + component;
			}
			
			if(select_from_root_elem_only)
				namespaceXpath = (select_descendants ? "//" : "/") + namespaceXpath;
			
			if(select_from_curr_loc_only)
				namespaceXpath = "." + namespaceXpath;

			return namespaceXpath;
		}

		/// <summary>
		/// Checks the presence of schema in the given xml.
		/// </summary>
		/// <param name="doc">Xml Document.</param>
		/// <returns>Yes/No</returns>
		public static bool	IsSchemaUsed(XmlDocument doc)
		{
			bool isSchemaUsed = (doc.DocumentElement.Attributes.GetNamedItem("xmlns") != null);

			return isSchemaUsed;
		}

		/// <summary>
		/// Checks the presence of schema in the given xml.
		/// </summary>
		/// <param name="path">File path eg. c:\index.xml</param>
		/// <returns>Yes/No</returns>
		public static bool	IsSchemaUsed(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(path);

			bool isSchemaUsed = (doc.DocumentElement.Attributes.GetNamedItem("xmlns") != null);

			return isSchemaUsed;
		}

		/// <summary>
		/// Create XML Node Manager
		/// </summary>
		/// <param name="docBackbone"></param>
		/// <returns></returns>
		public static XmlNamespaceManager GetNameSpaceManager(XmlDocument docBackbone)
		{
			XmlNamespaceManager nsmgr = null;
			
			if(docBackbone != null)
			{
				if(IsSchemaUsed(docBackbone))
				{
					nsmgr = new XmlNamespaceManager(docBackbone.NameTable);
					nsmgr.AddNamespace("dt", docBackbone.DocumentElement.NamespaceURI);

				}
			}

			return nsmgr;
		}

		#endregion XML Select methods

		#region XML Create methods
		/// <summary>
		/// Create the Init xml document
		/// </summary>
		/// <returns></returns>
		public static XmlDocument	GetInitXmlDoc()
		{
			string msg = @"<dt:xml xmlns:dt=""ABIXXML"" />";
			XmlDocument newXmlDoc = new XmlDocument();
			newXmlDoc.LoadXml(msg);

			return newXmlDoc;
		}

		/// <summary>
		/// Add a root level property element to the document
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public static void AddPropertyElement(XmlDocument doc, string name, string value)
		{
			XmlElement prop = doc.CreateElement(XMLTag.PROPERTY);
			prop.SetAttribute(XMLTag.ATT_NAME, name);
			prop.SetAttribute(XMLTag.VALUE, value);

			doc.DocumentElement.AppendChild(prop);
		}

		#endregion XML create Methods

		#region XML Atrribute methods

		/// <summary>
		/// Checks whether this node is a comment or a text node
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public static bool	IsCommentOrTextNode(XmlNode node)
		{
			bool isCommentOrText = false;

			if(node.NodeType == XmlNodeType.Comment || node.NodeType == XmlNodeType.Text)
			{
				isCommentOrText = true;
			}

			return isCommentOrText;
		}

		/// <summary>
		/// Removes the attribute
		/// </summary>
		/// <param name="element">The node</param>
		/// <param name="attName">The attribute name</param>
		/// <returns></returns>
		public static bool RemoveAttribute(XmlElement element, string attName)
		{
			bool isSuccess = RemoveAttribute((XmlNode)element, attName);
			return isSuccess;
		}

		/// <summary>
		/// Removes the attribute
		/// </summary>
		/// <param name="element">The node</param>
		/// <param name="attName">The attribute name</param>
		/// <returns></returns>
		public static bool RemoveAttribute(XmlNode element, string attName)
		{
			bool isSuccess = false;

			if(element != null)
			{
				if(element.Attributes.Count > 0)
				{
					// if attribute exists
					if(element.Attributes.GetNamedItem(attName) != null)
					{
						element.Attributes.RemoveNamedItem(attName);
						isSuccess = true;
					}
				}
			}

			return isSuccess;
		}

		/// <summary>
		/// Check for an attribute existence
		/// </summary>
		/// <param name="element">The node</param>
		/// <param name="attName">The attribute name</param>
		/// <returns></returns>
		public static bool IsAttributeExists(XmlNode element, string attName)
		{
			bool isExists = false;

			if(element != null)
			{
				if(element.Attributes.Count > 0)
				{
					// if attribute exists
					if(element.Attributes.GetNamedItem(attName) != null)
					{
						isExists = true;
					}
				}
			}

			return isExists;
		}

		/// <summary>
		/// Gets teh attribute only if the value does not have the surounding spaces.
		/// </summary>
		/// <remarks>
		/// To get the orginal attribute value with possible surounding spaces
		/// call GetOriginalAttribute method.
		/// </remarks>
		/// <param name="element">The node</param>
		/// <param name="attName">The attribute name</param>
		/// <returns></returns>
		public static string GetAttribute(XmlNode element, string attName)
		{
			string attValue = string.Empty;

			if(element != null)
			{
				if (element.NodeType == XmlNodeType.Comment || element.Attributes == null)
					return attValue;

				if(element.Attributes.Count > 0)
				{
					// if attribute exists
					if(element.Attributes.GetNamedItem(attName) != null)
					{
						attValue = element.Attributes.GetNamedItem(attName).Value;
						attValue = attValue.Trim();
					}
				}
			}

			return attValue;
		}

		/// <summary>
		/// Gets teh attribute only if the value does not have the surounding spaces.
		/// </summary>
		/// <remarks>
		/// To get the orginal attribute value with possible surounding spaces
		/// call GetOriginalAttribute method.
		/// </remarks>
		/// <param name="element">The node</param>
		/// <param name="attName">The attribute name</param>
		/// <returns></returns>
		public static string GetAttribute(XmlElement element, string attName)
		{
			string attValue = GetAttribute((XmlNode)element, attName);
			return attValue;
		}

		/// <summary>
		/// Get the exact attribute value even with surrounding spaces.
		/// </summary>
		/// <param name="element">The node</param>
		/// <param name="attName">The attribute name</param>
		/// <returns></returns>
		public static string GetOriginalAttribute(XmlNode element, string attName)
		{
			string attValue = null;

			if(element != null)
			{
				if(element.Attributes.Count > 0)
				{
					// if attribute exists
					if(element.Attributes.GetNamedItem(attName) != null)
					{
						attValue = element.Attributes.GetNamedItem(attName).Value;
					}
				}
			}

			return attValue;
		}

		/// <summary>
		/// Get the exact attribute value even with surrounding spaces.
		/// </summary>
		/// <param name="element">The node</param>
		/// <param name="attName">The attribute name</param>
		/// <returns></returns>
		public static string GetOriginalAttribute(XmlElement element, string attName)
		{
			string attValue = GetOriginalAttribute((XmlNode)element, attName);
			return attValue;
		}
		
		/// <summary>
		/// Creates an element supporting Namespaces if schema is used
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="elementName"></param>
		/// <returns></returns>
		public static XmlElement XCreateElement(XmlDocument doc, string elementName)
		{
			XmlElement element = null;

			if(IsSchemaUsed(doc))
			{
				element = doc.CreateElement(elementName, doc.DocumentElement.NamespaceURI);
			}
			else
			{
				element = doc.CreateElement(elementName);
			}

			return element;
		}

		/// <summary>
		/// Sets an attribute to the node 
		/// </summary>
		/// <remarks>
		/// <para>This method assumes the attName used is really what should be displayed.</para>
		/// <para>The name and value are directly inserted into the attribute</para>
		/// </remarks>
		/// <param name="element">The node</param>
		/// <param name="attName">The name of the attribute</param>
		/// <param name="attValue">The value of the attribute</param>
		public static void SetAttribute(XmlNode element, string attName, string attValue)
		{
			if(attName.StartsWith("xmlns"))
			{
				if(!IsSchemaUsed(element.OwnerDocument))
				{
					((XmlElement)element).SetAttribute(attName, attValue);
				}
			}
			else if(attName.StartsWith("dt:"))
			{
				string nameSpaceName = attName.Substring(attName.IndexOf(":") + 1);

				string nameSpacePath = XMLConstants.XLINK_URI;
				if(IsSchemaUsed(element.OwnerDocument))
					nameSpacePath = "http://www.w3.org/2001/";

				XmlAttribute attr = element.OwnerDocument.CreateAttribute(XMLConstants.XLINK_PRE, nameSpaceName, nameSpacePath);
				attr.Value = attValue;

				((XmlElement)element).SetAttributeNode(attr);
			}
			else
			{
				((XmlElement)element).SetAttribute(attName, attValue);
			}
		}

		/// <summary>
		/// Sets an attribute to the node 
		/// </summary>
		/// <remarks>
		/// <para>This method assumes the attName used is really what should be displayed.</para>
		/// <para>The name and value are directly inserted into the attribute</para>
		/// </remarks>
		/// <param name="element">The node</param>
		/// <param name="attName">The name of the attribute</param>
		/// <param name="attValue">The value of the attribute</param>
		public static void SetAttribute(XmlElement element, string attName, string attValue)
		{
			SetAttribute((XmlNode)element, attName, attValue);
		}
		#endregion

		#region XML search methods
		
		/// <summary>
		/// Find a single immediate child with the given tag inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="elementName">The immediate tag name</param>
		/// <returns></returns>
		public static XmlNode GetSingleChild(XmlNode element, string elementName)
		{
			XmlNode tempNode = null;

			if(element != null)
			{
				for(int temp = 0; temp < element.ChildNodes.Count; temp++)
				{
					XmlNode aNode = element.ChildNodes[temp];
					if(TextOption.TextEquals(aNode.Name, elementName))
					{
						tempNode = aNode;
						break;
					}
				}
			}

			return tempNode;
		}

		/// <summary>
		/// Find a single immediate child with the given tag inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="elementName">The immediate tag name</param>
		/// <returns></returns>
		public static XmlNode GetSingleChild(XmlElement element, string elementName)
		{
			XmlNode tempNode = GetSingleChild((XmlNode)element, elementName);
			return tempNode;
		}

		/// <summary>
		/// Find multiple immediate children with the given tag inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="elementName">The immediate tag name</param>
		/// <returns></returns>
		public static List<XmlNode> GetMultipleChildren(XmlNode element, string elementName)
		{
			List<XmlNode> output = new List<XmlNode>();
			if(element != null)
			{
				for(int temp = 0; temp < element.ChildNodes.Count; temp++)
				{
					XmlNode aNode = element.ChildNodes[temp];
					if(TextOption.TextEquals(aNode.Name, elementName))
					{
						output.Add(aNode);
					}
				}
			}

			return output;
		}

		/// <summary>
		/// Find multiple immediate children with the given tag inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="elementName">The immediate tag name</param>
		/// <returns></returns>
		public static List<XmlNode> GetMultipleChildren(XmlElement element, string elementName)
		{
			List<XmlNode> output = GetMultipleChildren((XmlNode)element, elementName);
			return output;
		}

		/// <summary>
		/// Find a single immediate child with the given tag and one attribute value inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="elementName">The immediate tag name</param>
		/// <param name="attName">The attribute name</param>
		/// <param name="attValue">The attribute value</param>
		/// <returns></returns>
		public static XmlNode GetSingleChildWithAttribute(XmlNode element, string elementName, string attName, string attValue)
		{
			XmlNode tempNode = null;

			if(element != null)
			{
				List<XmlNode> nodes = GetMultipleChildren(element, elementName);
				for(int temp = 0; temp < nodes.Count; temp++)
				{
					XmlNode aNode = nodes[temp];
					string attributeValue = GetAttribute(aNode, attName);
					if(TextOption.TextEquals(attributeValue, attValue))
					{
						tempNode = aNode;
						break;
					}
				}
			}

			return tempNode;
		}

		/// <summary>
		/// Find a single immediate child with the given tag and one attribute value inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="elementName">The immediate tag name</param>
		/// <param name="attName">The attribute name</param>
		/// <param name="attValue">The attribute value</param>
		/// <returns></returns>
		public static XmlNode GetSingleChildWithAttribute(XmlElement element, string elementName, string attName, string attValue)
		{
			XmlNode tempNode = GetSingleChildWithAttribute((XmlNode)element, elementName, attName, attValue);
			return tempNode;
		}

		/// <summary>
		/// Find a single immediate child with one attribute value inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="attName">The attribute name</param>
		/// <param name="attValue">The attribute value</param>
		/// <returns></returns>
		public static XmlNode GetSingleChildWithAttribute(XmlNode element, string attName, string attValue)
		{
			XmlNode tempNode = null;
			
			if(element != null)
			{
				for(int temp = 0; temp < element.ChildNodes.Count; temp++)
				{
					XmlNode aNode = element.ChildNodes[temp];
					string attributeValue = GetAttribute(aNode, attName);

					if(TextOption.TextEquals(attributeValue, attValue))
					{
						tempNode = aNode;
						break;
					}
				}
			}

			return tempNode;
		}

		/// <summary>
		/// Find a single immediate child with one attribute value inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="attName">The attribute name</param>
		/// <param name="attValue">The attribute value</param>
		/// <returns></returns>
		public static XmlNode GetSingleChildWithAttribute(XmlElement element, string attName, string attValue)
		{
			XmlNode tempNode = GetSingleChildWithAttribute((XmlNode)element, attName, attValue);
			return tempNode;
		}

		/// <summary>
		/// Find multiple immediate children with the given tag and one attribute value inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="elementName">The immediate tag name</param>
		/// <param name="attName">The attribute name</param>
		/// <param name="attValue">The attribute value</param>
		/// <returns></returns>
		public static List<XmlNode> GetMultipleChildWithAttribute(XmlNode element, string elementName, string attName, string attValue)
		{
			List<XmlNode> output = new List<XmlNode>();

			if(element != null)
			{
				List<XmlNode> nodes = GetMultipleChildren(element, elementName);
				for(int temp = 0; temp < nodes.Count; temp++)
				{
					XmlNode aNode = nodes[temp];
					string attributeValue = GetAttribute(aNode, attName);
					if(TextOption.TextEquals(attributeValue, attValue))
					{
						output.Add(aNode);
					}
				}
			}

			return output;
		}

		/// <summary>
		/// Find multiple immediate children with the given tag and one attribute value inside the parent
		/// </summary>
		/// <param name="element">The parent node</param>
		/// <param name="elementName">The immediate tag name</param>
		/// <param name="attName">The attribute name</param>
		/// <param name="attValue">The attribute value</param>
		/// <returns></returns>
		public static List<XmlNode> GetMultipleChildWithAttribute(XmlElement element, string elementName, string attName, string attValue)
		{
			List<XmlNode> output = GetMultipleChildWithAttribute((XmlNode)element, elementName, attName, attValue);
			return output;
		}
		/// <summary>
		/// Checks whether the attribute's value matches the desired value
		/// </summary>
		/// <param name="element"></param>
		/// <param name="attName"></param>
		/// <param name="attValue"></param>
		/// <returns></returns>
		public static bool IsAttributeEqual(XmlNode element, string attName, string attValue)
		{
			string currValue = GetAttribute(element, attName);
			bool isMatch = TextOption.TextEquals(attValue, currValue);
			return isMatch;
		}

		/// <summary>
		/// Checks whether the attribute's value matches the desired value
		/// </summary>
		/// <param name="element"></param>
		/// <param name="attName"></param>
		/// <param name="attValue"></param>
		/// <returns></returns>
		public static bool IsAttributeEqual(XmlElement element, string attName, string attValue)
		{
			bool isMatch = IsAttributeEqual((XmlNode)element, attName, attValue);
			return isMatch;
		}
		#endregion

		#region XML Nodes manipulation

		/// <summary>
		/// Returns a dictionary of names and values found in a immediate parent 
		/// such as eg. parameters, properties etc.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="nameAttributeName"></param>
		/// <param name="valueAttributeName"></param>
		/// <returns></returns>
		public static Dictionary<string, string> GetDictionary(XmlNode parent, string nameAttributeName, string valueAttributeName)
		{
			Dictionary<string, string> dict = new Dictionary<string,string>();
			if(parent != null && parent.ChildNodes.Count > 0)
			{
				for(int i = 0 ; i < parent.ChildNodes.Count ; i++)
				{
					XmlNode child = parent.ChildNodes[i];
					
					string name = GetAttribute(child, nameAttributeName);
					string value = GetAttribute(child, valueAttributeName);

					// names are stored trimmed and in lower case
					name = name.Trim().ToLower();

					if(!dict.ContainsKey(name))
						dict.Add(name, value);
				}
			}

			return dict;
		}
		
		/// <summary>
		/// Removes all child nodes of this node
		/// </summary>
		/// <param name="node"></param>
		public static void RemoveAllChildNodes(XmlNode node)
		{
			if(node != null)
			{
				while(node.FirstChild != null)
				{
					node.RemoveChild(node.FirstChild);
				}
			}
		}

		/// <summary>
		/// Imports a node into a given xml document and then appends the node
		/// to the actual document tree.
		/// </summary>
		/// <param name="destParent"></param>
		/// <param name="sourceNode"></param>
		public static void ImportAndAppendNode(XmlNode destParent, XmlNode sourceNode)
		{
			sourceNode = destParent.OwnerDocument.ImportNode(sourceNode, true);
			destParent.AppendChild(sourceNode);
		}

		/// <summary>
		/// Imports a nodelist 
		/// </summary>
		/// <param name="destParent"></param>
		/// <param name="sourceNodeList"></param>
		public static void ImportAndAppendNodeList(XmlNode destParent, XmlNodeList sourceNodeList)
		{
			for(int i = 0 ; i < sourceNodeList.Count ; i++)
			{
				XmlNode newNode = sourceNodeList[i];
				newNode = destParent.OwnerDocument.ImportNode(newNode, true);
				destParent.AppendChild(newNode);
			}
		}

		#endregion XML Node methods


		#region eCTD XML methods

		/// <summary>
		/// Sets the href attribute of the leaf node
		/// </summary>
		/// <param name="leaf"></param>
		/// <param name="attValue"></param>
		public static void SetEctdLeafHref(XmlNode leaf, string attValue)
		{
			XmlAttribute attr = leaf.OwnerDocument.CreateAttribute(XMLConstants.XLINK_PRE, Xlink.HREF, XMLConstants.XLINK_URI);

			attr.Value = attValue;
			
			((XmlElement)leaf).SetAttributeNode(attr);
		}

		/// <summary>
		/// Sets a generic xlink attribute of the leaf node
		/// </summary>
		/// <param name="leaf"></param>
		/// <param name="localName"></param>
		/// <param name="attValue"></param>
		public static void SetEctdLeafGenericXlinkAtrribute(XmlNode leaf, string localName, string attValue)
		{
			XmlAttribute attr = leaf.OwnerDocument.CreateAttribute(XMLConstants.XLINK_PRE, localName, XMLConstants.XLINK_URI);

			attr.Value = attValue;
			
			((XmlElement)leaf).SetAttributeNode(attr);
		}

		/// <summary>
		/// Gets the href attribute of the leaf node
		/// Tries tomatch simplified or original based on what exists.
		/// </summary>
		/// <param name="leaf"></param>
		/// <returns></returns>
		public static string GetEctdLeafHref(XmlNode leaf)
		{
			// first try to get simplied
			string curAttValue = GetAttribute(leaf, Xlink.HREF_SIMP);
			if(TextOption.IsEmpty(curAttValue))
			{
				// then try with the standard attribute
				curAttValue = GetAttribute(leaf, Xlink.HREF);
			}

			return curAttValue;
		}

		/// <summary>
		/// Sets the title of the leaf
		/// </summary>
		/// <param name="leaf"></param>
		/// <param name="title"></param>
		/// <returns></returns>
		public static void SetEctdLeafTitle(XmlNode leaf, string title)
		{
			// first search for a title element, if not add a new one
			XmlNode titleNode = GetSingleChild(leaf, XMLNode.TITLE);
			if(titleNode == null)
			{
				titleNode = leaf.OwnerDocument.CreateElement(XMLNode.TITLE);
				leaf.AppendChild(titleNode);
			}
			titleNode.InnerText = title;
		}

		/// <summary>
		/// Gets the title of the leaf, null if missing
		/// </summary>
		/// <param name="leaf"></param>
		/// <returns></returns>
		public static string GetEctdLeafTitle(XmlNode leaf)
		{
			string title = null;
			
			XmlNode titleNode = GetSingleChild(leaf, XMLNode.TITLE);
			if(titleNode != null)
			{
				title = titleNode.InnerText;
			}

			return title;
		}

		/// <summary>
		/// Return teh actualy parent name
		/// </summary>
		/// <param name="leaf"></param>
		/// <returns></returns>
		public static string GetEctdActualParentName(XmlNode leaf)
		{
			string parentName = null;

			if(leaf != null)
			{
				parentName = leaf.ParentNode.Name;
			}

			return parentName;
		}

		/// <summary>
		/// Gets the node's parent upto not an operation node
		/// </summary>
		/// <param name="leaf"></param>
		/// <returns></returns>
		public static string GetEctdLogicalParentName(XmlNode leaf)
		{
			string parentName = null;

			if(leaf != null)
			{
				leaf = leaf.ParentNode;
				while(TextOption.TextEquals(leaf.Name, XMLNode.OPERATION))
				{
					leaf = leaf.ParentNode;
				}
				while(TextOption.TextEquals(leaf.Name, XMLNode.CONDITION))
				{
					leaf = leaf.ParentNode;
				}
				parentName = leaf.Name;
			}

			return parentName;
		}

		/// <summary>
		/// Collects the nodes that have the given name
		/// </summary>
		/// <param name="node"></param>
		/// <param name="response"></param>
		/// <param name="nodeNameToSearch"></param>
		public static void TraverseGetResults(XmlNode node, List<XmlNode> response, string nodeNameToSearch)
		{
			if(TextOption.TextEquals(node.Name, nodeNameToSearch))
			{
				response.Add(node);
			}

			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode currentNode = node.ChildNodes[i];
				TraverseGetResults(currentNode, response, nodeNameToSearch);
			}
		}

		/// <summary>
		/// Collects the node and all its descendants
		/// </summary>
		/// <param name="node"></param>
		/// <param name="response"></param>
		public static void TraverseGetResultsAllNodes(XmlNode node, List<XmlNode> response)
		{
			response.Add(node);

			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode currentNode = node.ChildNodes[i];
				TraverseGetResultsAllNodes(currentNode, response);
			}
		}
		
		/// <summary>
		/// Appends an ectd leaf to a section.
		/// If the current section (parent) has ops and leaves, 
		/// 1. it will check the type of the last child
		/// 2. It will insert the leaf after the last op element
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="leaf"></param>
		public static void AppendEctdLeafUnderSection(XmlNode parent, XmlNode leaf)
		{
			// there are no children
			if(parent.ChildNodes.Count <= 0)
			{
				parent.AppendChild(leaf);
			}

			// there are children
			else
			{
				XmlNode lastChild = parent.LastChild;
				if(TextOption.TextEquals(lastChild.Name, XMLNode.OPERATION))
				{
					parent.AppendChild(leaf);
				}
				// the last child is not an operation
				else
				{
					int insertBeforeIndex = 0;

					// find the index of the first op element starting from the last
					for(int index = parent.ChildNodes.Count - 1; index >= 0; index--)
					{
						XmlNode child = parent.ChildNodes[index];
						if(TextOption.TextEquals(child.Name, XMLNode.OPERATION))
						{
							insertBeforeIndex = index + 1;
							break;
						}
					}

					XmlNode refNode = parent.ChildNodes[insertBeforeIndex];
					parent.InsertBefore(leaf, refNode);
				}
			}
		}
		#endregion
	}
}
