/*
 * Finds or builds a section path inside an XML submission backbone, which is either the ICH one or
 * the regional one, both obtained from a ManageSeqTocOutline. The path comes from a request
 * attribute that holds serialized XML. The root's children, minus four excluded element names, are
 * collected in reverse order and walked from index 1 down through the backbone by section
 * identifier. Where the walk stops matching, the remaining levels are either created as a bare
 * chain or copied from a template subtree, then inserted before the first later sibling that a
 * dictionary document orders after them. The Include methods also save the changed backbone
 * through the outline, and the Add and Get methods set IsRegional as a side effect.
 */
namespace Prototype.Business.Builder
{
    using Prototype.Business.Model.Lib;
    using Prototype.Business.Model.Logger;
    using Prototype.Business.Model.Transport;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    /// <summary>
    /// Builds on the outline for backbones, dictionaries and templates, and on the constructor's
    /// request for failure reporting. Dispose only drops references and releases nothing else.
    /// </summary>
    public class ManageSeqTocSection : IDisposable
    {
        /// <summary>
        /// Logger named after the runtime type. It is set in the constructor and cleared by
        /// Dispose.
        /// </summary>
        private AuditLogger objLogger = null;
        /// <summary>
        /// Supplies backbones, dictionaries and the submission template, and is the target of the
        /// save calls at the end of the Include methods. It is null after Dispose, so any later
        /// call that reaches it throws NullReferenceException.
        /// </summary>
        private ManageSeqTocOutline cTOCOutline = null;
        /// <summary>
        /// The Include methods use this request's Response to record a failure before throwing. It
        /// is separate from the request argument that AddParentSectionIfNotExists and
        /// GetParentSection receive.
        /// </summary>
        private RequestReader request = null;
        /// <summary>
        /// Set by AddParentSectionIfNotExists and GetParentSection from the level-1 element's name
        /// prefix. It therefore reflects only the most recent of those calls and stays false until
        /// one runs.
        /// </summary>
        public bool IsRegional = false;

        public ManageSeqTocSection(RequestReader request, ManageSeqTocOutline seqOutline)
        {
            this.objLogger = new AuditLogger(this.GetType().ToString());
            this.cTOCOutline = seqOutline;
            this.request = request;
        }

        /// <summary>
        /// Looks only at the direct children of node, not deeper. It returns the first child whose
        /// section identifier, computed by eCTDQuery with the ICH or regional rule, equals
        /// valueToCompare, or null. Every child visited is stripped by
        /// RecursiveCTDAttributesRemover before the comparison, so a search changes each child up
        /// to and including the match, and all children when nothing matches.
        /// </summary>
        private XmlNode RecursiveCTDFindInner(
            XmlNode node,
            string valueToCompare,
            bool isICHSection)
        {
            eCTDQuery eq = new eCTDQuery();
            XmlNode ret = null;

            for (int i = 0; (i < node.ChildNodes.Count); i++)
            {
                XmlNode child = node.ChildNodes[i];
                string ident = eq.GetSectionIdentifier(child, isICHSection);
                RecursiveCTDAttributesRemover(child);

                if (TextOption.TextEquals(ident, valueToCompare))
                {
                    ret = child;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Searches the whole document for elements sharing parentNode's tag name and returns the
        /// first whose full section xpath from eCTDQuery equals valueToCompare, or null. The
        /// Include methods use it to pick the template subtree that matches the path built during
        /// their walk.
        /// </summary>
        private XmlNode RecursiveCTDFindInner(
            XmlDocument node,
            XmlNode parentNode,
            string valueToCompare)
        {
            XmlNode ret = null;
            eCTDQuery eq = new eCTDQuery();
            XmlNodeList childnodes = node.GetElementsByTagName(parentNode.Name);

            for (int i = 0; (i < childnodes.Count); i++)
            {
                XmlNode child = childnodes[i];
                string ident = eq.GetSectionFullXpath(child);
                if (TextOption.TextEquals(ident, valueToCompare))
                {
                    ret = child;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Finds where childNode should go under parentNode to keep dictionary order. It locates
        /// childNode's entry in the dictionary, walks that entry's following siblings, and returns
        /// the first one that already exists as a named child of parentNode. Callers insert before
        /// it, or append when null comes back. Example: with dictionary order A, B, C, D and B
        /// inserted under a parent holding A and D, C is skipped as absent and D is returned, so B
        /// lands between A and D.
        /// </summary>
        public XmlNode GetSiblingNode(
            XmlNode parentNode,
            XmlNode childNode,
            XmlDocument docDictionary)
        {
            XmlNode ret = null;
            string xpath = "//" + parentNode.Name + StringTable.zd(1595420113) + childNode.Name;

            // A parent counts as a root when it is named ectd, has a hyphen in its name, or is the
            // document element of its own document. In that case the lookup ignores the parent and
            // searches for the child name anywhere in the dictionary.
            bool isroot = TextOption.TextEquals(parentNode.Name, "ectd") || parentNode.Name.Contains("-")
                || TextOption.TextEquals(parentNode.OwnerDocument.DocumentElement.Name, parentNode.Name);
            if (isroot)
            {
                xpath = "//" + childNode.Name;
            }

            XmlNode dictNode = XMLQuery.XSelectSingleNode(docDictionary, xpath);
            // When the child has no dictionary entry, null is returned and callers append at the
            // end.
            if (dictNode == null)
            {
                return ret;
            }

            // Each pass advances one dictionary sibling. The loop ends when the parent holds a
            // child of that name or the dictionary siblings run out.
            while (dictNode != null)
            {
                dictNode = dictNode.NextSibling;
                if (dictNode == null)
                {
                    break;
                }

                ret = XMLQuery.GetSingleChild(parentNode, dictNode.Name);
                if (ret != null)
                {
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Normalises one node in place and does not visit its children. It removes one specific
        /// attribute and every attribute whose lower-cased name starts with a given prefix. Then,
        /// for elements of one particular name, it moves a title attribute's value into a child
        /// element of the same name placed first.
        /// </summary>
        private void RecursiveCTDAttributesRemover(XmlNode node)
        {
            if (XMLQuery.IsAttributeExists(node, StringTable.zd(1595423874)))
            {
                XMLQuery.RemoveAttribute(node, StringTable.zd(1595423874));
            }

            // Matching names are gathered first and removed afterwards. Removing from
            // node.Attributes while indexing it would shift later attributes down and skip some of
            // them.
            List<string> xmlAttrs = new List<string>();

            for (int i = 0; (i < node.Attributes.Count); i++)
            {
                string attrName = node.Attributes[i].Name;
                if (attrName.ToLower().StartsWith(StringTable.zd(1595417344)))
                {
                    xmlAttrs.Add(attrName);
                }
            }

            foreach (string attr in xmlAttrs)
            {
                XMLQuery.RemoveAttribute(node, attr);
            }

            if (TextOption.TextEquals(node.Name, StringTable.zd(1595418453)))
            {
                // The value is read before removal. The element is built even when the attribute
                // is absent, taking whatever GetAttribute returns in that case.
                string val = XMLQuery.GetAttribute(node, StringTable.zd(1595419933));
                if (XMLQuery.IsAttributeExists(node, StringTable.zd(1595419933)))
                {
                    XMLQuery.RemoveAttribute(node, StringTable.zd(1595419933));
                }
                XmlElement eleTitle = XMLQuery.XCreateElement(node.OwnerDocument, StringTable.zd(1595419933));
                eleTitle.InnerText = val;
                // When the first child already has the title name, the new element is dropped and
                // the existing child keeps its text, yet the attribute has been removed either
                // way.
                if (node.FirstChild == null)
                {
                    node.AppendChild(eleTitle);
                }
                else if (!TextOption.TextEquals(node.FirstChild.Name, StringTable.zd(1595419933)))
                {
                    node.InsertBefore(eleTitle, node.FirstChild);
                }
            }
        }

        /// <summary>
        /// Keeps nodeToRemove and removes every other child of node, including text and comment
        /// nodes. The Include methods use it to prune a copied template level down to the one
        /// branch on the requested path.
        /// </summary>
        private void RecursiveRemover(XmlNode node, XmlNode nodeToRemove)
        {
            // Children are collected first so that removing them does not shift the indexes the
            // first loop depends on.
            List<XmlNode> siblings = new List<XmlNode>();

            for (int i = 0; (i < node.ChildNodes.Count); i++)
            {
                XmlNode tnode = node.ChildNodes[i];
                if (!tnode.Equals(nodeToRemove))
                {
                    siblings.Add(tnode);
                }
            }

            for (int i = 0; i < siblings.Count; i++)
            {
                XmlNode temp = siblings[i];
                node.RemoveChild(temp);
            }
        }

        /// <summary>
        /// Turns title attributes into title child elements on the given node, on its unbroken run
        /// of ancestors with the same element name, and on whatever TraverseGetResults adds from
        /// the subtree under that name. An element that had no children before getting its title
        /// also receives a clone of a node selected from its document by xpath. The clone gets a
        /// new value from TextOption.Get34BitGUID, one attribute emptied, and its leaf title set.
        /// </summary>
        private void ReAdjustMetaDataNode(XmlNode node)
        {
            List<XmlNode> metaDataElements = new List<XmlNode>();

            XmlNode nodetmp = node;
            // The upward walk stops at the first node whose name differs. If the start node itself
            // differs, nothing is added here and only the subtree results remain.
            while ((node != null))
            {
                if (!TextOption.TextEquals(node.Name, StringTable.zd(1595418453)))
                {
                    break;
                }

                metaDataElements.Add(node);
                node = node.ParentNode;
            }

            // TraverseGetResults appends to the same list, so subtree nodes are processed after
            // the ancestor run.
            XMLQuery.TraverseGetResults(nodetmp, metaDataElements, StringTable.zd(1595418453));

            for (int i = 0; (i < metaDataElements.Count); i++)
            {
                node = metaDataElements[i];

                // Only elements still carrying the title attribute are changed, and the attribute
                // is removed at the end of each step.
                if (node.Attributes.GetNamedItem(StringTable.zd(1595419933)) != null)
                {
                    string title = XMLQuery.GetAttribute(node, StringTable.zd(1595419933));
                    XmlNode titleNode = XMLQuery.GetSingleChild(node, StringTable.zd(1595419933));

                    if (titleNode == null)
                    {
                        titleNode = node.OwnerDocument.CreateElement(StringTable.zd(1595419933));
                        if (node.FirstChild == null)
                        {
                            node.AppendChild(titleNode);


                            // The xpath must match a node in the document; otherwise Clone is
                            // called on null and throws. The clone is placed after the new title
                            // element and gets its own identifier instead of the source's.
                            XmlNode nodeClone = XMLQuery.XSelectSingleNode(node.OwnerDocument, StringTable.zd(1595423886));
                            nodeClone = nodeClone.Clone();
                            XMLQuery.SetAttribute(nodeClone, StringTable.zd(1595418605), TextOption.Get34BitGUID());
                            XMLQuery.SetAttribute(nodeClone, StringTable.zd(1595419048), string.Empty);
                            XMLQuery.SetEctdLeafTitle(nodeClone, StringTable.zd(1595416769));
                            node.AppendChild(nodeClone);
                        }
                        else
                        {
                            node.InsertBefore(titleNode, node.FirstChild);
                        }
                    }

                    // Any text already in an existing title child is overwritten by the
                    // attribute's value.
                    titleNode.InnerText = title;
                    XMLQuery.RemoveAttribute(node, StringTable.zd(1595419933));
                }
            }
        }

        /// <summary>
        /// Performs the same title conversion as ReAdjustMetaDataNode, but only while walking
        /// upward from node through each ancestor whose element name matches. Descendants are not
        /// touched.
        /// </summary>
        private void ReAdjustTitleNode(XmlNode node)
        {
            while ((node != null))
            {
                if (!TextOption.TextEquals(node.Name, StringTable.zd(1595418453)))
                {
                    break;
                }

                if (node.Attributes.GetNamedItem(StringTable.zd(1595419933)) != null)
                {
                    string title = XMLQuery.GetAttribute(node, StringTable.zd(1595419933));
                    XmlNode titleNode = XMLQuery.GetSingleChild(node, StringTable.zd(1595419933));

                    if (titleNode == null)
                    {
                        titleNode = node.OwnerDocument.CreateElement(StringTable.zd(1595419933));
                        if (node.FirstChild == null)
                        {
                            node.AppendChild(titleNode);

                            XmlNode nodeClone = XMLQuery.XSelectSingleNode(node.OwnerDocument, StringTable.zd(1595423886));
                            nodeClone = nodeClone.Clone();
                            XMLQuery.SetAttribute(nodeClone, StringTable.zd(1595418605), TextOption.Get34BitGUID());
                            XMLQuery.SetAttribute(nodeClone, StringTable.zd(1595419048), string.Empty);
                            XMLQuery.SetEctdLeafTitle(nodeClone, StringTable.zd(1595416769));
                            node.AppendChild(nodeClone);
                        }
                        else
                        {
                            node.InsertBefore(titleNode, node.FirstChild);
                        }
                    }

                    titleNode.InnerText = title;
                    XMLQuery.RemoveAttribute(node, StringTable.zd(1595419933));
                }

                node = node.ParentNode;
            }
        }

        /// <summary>
        /// Drops the logger and outline references but keeps the request and IsRegional. Any
        /// builder method that reaches the outline fails afterwards.
        /// </summary>
        public void Dispose()
        {
            objLogger = null;
            cTOCOutline = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Makes sure every level of the requested path exists in the matching backbone. It returns
        /// the deepest node of that path, either the existing one or the last level just created.
        /// The request attribute must parse as XML whose root, after exclusions, has at least two
        /// kept children, and the name at list index 1 needs at least two characters.
        /// </summary>
        public XmlNode AddParentSectionIfNotExists(RequestReader request)
        {
            // 1. load the thelast child element name into xml document
            string refspec = request.GetAttributeValue(StringTable.aip(-20702010));

            XmlDocument refSpecDoc = new XmlDocument();
            refSpecDoc.LoadXml(refspec);
            XmlNode thelastChild = refSpecDoc.DocumentElement;

            List<XmlNode> listNodes = new List<XmlNode>();

            // 2. retrieve all child elements from root until thelast element
            for (int i = 0; i < thelastChild.ChildNodes.Count; i++)
            {
                XmlNode child = thelastChild.ChildNodes[i];

                // Children with any of these four names are skipped, and the rest are inserted at
                // the front, so listNodes runs in reverse document order. For kept children P, Q,
                // R the list becomes R, Q, P, and because the walks start at index 1, R is never
                // matched against a backbone.
                if (TextOption.TextEquals(child.Name, StringTable.zd(1595418675)) ||
                    TextOption.TextEquals(child.Name, StringTable.zd(1595423931)) ||
                    TextOption.TextEquals(child.Name, StringTable.zd(1595423905)) ||
                    TextOption.TextEquals(child.Name, StringTable.zd(1595423916))
                    )
                {
                }
                else
                {
                    listNodes.Insert(0, child);
                }
            }

            // 3. find whether module, like mod-1, m2, etc
            string module = listNodes[1].Name.Substring(0, 2);
            // The first two characters of the level-1 element's name pick the backbone: a match
            // with this prefix means regional, anything else means ICH.
            bool isRegional = TextOption.TextEquals(module, StringTable.zd(1595418566));
            IsRegional = isRegional;

            // 4. get template 
            string template = cTOCOutline.GetSubmissionTemplate(request);
            // The template is parsed here and passed on to the insertion routines.
            XmlDocument docTemplate = new XmlDocument();
            docTemplate.LoadXml(template);
            XmlNode siblingNode = null;

            XmlNamespaceManager result = null;

            // 5. if ICH module, call InsertIchNodes to account create title hierarchy
            if (!isRegional)
            {
                // For ICH paths the dictionary supplies sibling order, and the backbone is changed
                // in place without being saved by this method.
                XmlDocument IchICHDictionary = cTOCOutline.GetICHDictionary(request);
                XmlDocument IchXDoc = cTOCOutline.GetIchBackboneWithLock(request);
                siblingNode = InsertIchNodes(IchXDoc, listNodes, docTemplate, IchICHDictionary);
            }
            else
            {
                // Regional paths use the regional dictionary and backbone in the same way, also
                // without a save here.
                XmlDocument dictDoc = cTOCOutline.GetRegionalDictionary(request);
                XmlDocument xdoc = cTOCOutline.GetRegionalBackboneWithLock(request, out result);
                siblingNode = InsertRegionalNodes(xdoc, listNodes, docTemplate, dictDoc);
            }

            return siblingNode;
        }

        /// <summary>
        /// Read-only counterpart of AddParentSectionIfNotExists. It parses the path the same way
        /// and sets IsRegional, then returns the deepest backbone node only when every level
        /// exists, and null otherwise. Nothing is inserted.
        /// </summary>
        public XmlNode GetParentSection(RequestReader request)
        {
            XmlNode xmlNode = null;

            // 1. load the thelast child element name into xml document
            string refspec = request.GetAttributeValue(StringTable.aip(-20702010));
            XmlDocument refSpecDoc = new XmlDocument();
            refSpecDoc.LoadXml(refspec);
            XmlNode thelastChild = refSpecDoc.DocumentElement;

            List<XmlNode> listNodes = new List<XmlNode>();

            // 2. retrieve all child elements from root until thelast element
            for (int i = 0; i < thelastChild.ChildNodes.Count; i++)
            {
                XmlNode childNode = thelastChild.ChildNodes[i];

                if (TextOption.TextEquals(childNode.Name, StringTable.zd(1595418675)) ||
                    TextOption.TextEquals(childNode.Name, StringTable.zd(1595423931)) ||
                    TextOption.TextEquals(childNode.Name, StringTable.zd(1595423905)) ||
                    TextOption.TextEquals(childNode.Name, StringTable.zd(1595423916)))
                {
                }
                else
                {
                    listNodes.Insert(0, childNode);
                }
            }

            // 3. find whether module, like mod-1, m2, etc
            string module = listNodes[1].Name.Substring(0, 2);
            bool isRegional = TextOption.TextEquals(module, StringTable.zd(1595418566));
            IsRegional = isRegional;

            XmlNamespaceManager result = null;

            // 4. if ICH module, call GetIchParentNode to return parent node
            if (!isRegional)
            {
                XmlDocument xdoc = cTOCOutline.GetIchBackboneWithLock(request);
                xmlNode = GetIchParentNode(xdoc, listNodes);
            }
            else
            {
                XmlDocument xdoc = cTOCOutline.GetRegionalBackboneWithLock(request, out result);
                xmlNode = GetRegionalParentNode(xdoc, listNodes);
            }

            return xmlNode;
        }

        /// <summary>
        /// Walks xmlDoc from the document element, matching each path level by name plus
        /// identifying attribute. If all levels exist, the deepest match is returned. Otherwise the
        /// levels from the first miss onward are imported and chained parent to child, the chain's
        /// head is placed under the last match at its dictionary position, and the deepest new node
        /// is returned.
        /// </summary>
        private XmlNode InsertIchNodes(
            XmlDocument xmlDoc,
            List<XmlNode> listNodes,
            XmlDocument docTemplate,
            XmlDocument docICHDictionary)
        {
            eCTDQuery eq = new eCTDQuery();

            XmlNode firstParent = xmlDoc.DocumentElement;
            XmlNode parentNode = firstParent;
            int indexNotMatch = -1;
            string xpath = StringTable.zd(1595420113);
            bool found = false;

            for (int i = 1; (i < listNodes.Count); i++)
            {
                XmlNode node = listNodes[i];

                bool isTitle = TextOption.TextEquals(node.Name, StringTable.zd(1595418675));
                // The identifier compared is the element name with the attribute value appended
                // directly, with no separator.
                string nodeValue = node.Name + XMLQuery.GetAttribute(node, StringTable.zd(1595423835));

                xpath = xpath + StringTable.zd(1595420113) + nodeValue;
                XmlNode chNode = RecursiveCTDFindInner(parentNode, nodeValue, true);

                if (chNode == null)
                {
                    indexNotMatch = i;
                    found = true;
                    break;
                }
                else
                {
                    parentNode = chNode;
                }
            }

            if (!found)
            {
                return parentNode;
            }

            XmlNode refTitle = null;
            XmlNode newParentNode = null;

            if (found)
            {
                for (int i = indexNotMatch; i < listNodes.Count; i++)
                {
                    XmlNode refNode = listNodes[i];

                    // A shallow import copies the element and its attributes but none of its
                    // children, so each level carries only its own data into the chain.
                    refNode = xmlDoc.ImportNode(refNode, false);
                    RecursiveCTDAttributesRemover(refNode);

                    if (newParentNode == null)
                    {
                        newParentNode = refNode;
                    }
                    else
                    {
                        refTitle.AppendChild(refNode);
                    }

                    refTitle = refNode;
                }

                // Example: levels 1 to 3 are A, B, C and the backbone has A under the root but no
                // B. The walk stops at index 2, B and C are imported with C appended inside B, B
                // is inserted under A before the next dictionary sibling present, and C is
                // returned.
                XmlNode siblingNode = GetSiblingNode(parentNode, newParentNode, docICHDictionary);
                if (siblingNode == null)
                {
                    parentNode.AppendChild(newParentNode);
                }
                else
                {
                    parentNode.InsertBefore(newParentNode, siblingNode);
                }

                // This runs after insertion so that the upward walk starting at the chain's head
                // continues into the backbone nodes above it.
                ReAdjustMetaDataNode(newParentNode);
            }

            return refTitle;
        }

        /// <summary>
        /// Follows the same flow as InsertIchNodes with three differences. Level 1 is matched, and
        /// created if missing, under a fixed name from the dictionary's root, or a substitute when
        /// that root has one specific name. Levels whose attribute value begins with a given prefix
        /// are identified by name alone. The search uses the regional identifier rule.
        /// </summary>
        private XmlNode InsertRegionalNodes(
            XmlDocument xmlDoc,
            List<XmlNode> listNodes,
            XmlDocument docTemplate,
            XmlDocument docDictionary)
        {
            eCTDQuery eq = new eCTDQuery();
            XmlNode parentNode = xmlDoc.DocumentElement;
            string childName = docDictionary.DocumentElement.Name;
            XmlNode pNode;
            int indexNotMatch;
            string xpath;
            bool found;

            if (TextOption.TextEquals(childName, StringTable.zd(1595423815))
                )
            {
                childName = StringTable.zd(1595423858);
            }

            pNode = parentNode;
            indexNotMatch = -1;
            xpath = StringTable.zd(1595420113);
            found = false;

            for (int i = 1; (i < listNodes.Count); i++)
            {
                XmlNode node = listNodes[i];

                bool isTitle = TextOption.TextEquals(node.Name, StringTable.zd(1595418675));
                string nodeName = node.Name;
                string attrVal = XMLQuery.GetAttribute(node, StringTable.zd(1595423835));
                if (!attrVal.StartsWith(StringTable.zd(1595423840)))
                {
                    nodeName = nodeName + XMLQuery.GetAttribute(node, StringTable.zd(1595423835));
                }

                // The built xpath keeps the request's own level-1 name, while the backbone
                // comparison uses childName, so the two can differ at the first step.
                if (i == 1)
                {
                    xpath = xpath + StringTable.zd(1595420113) + nodeName;
                    nodeName = childName;
                }
                else
                {
                    xpath = xpath + StringTable.zd(1595420113) + nodeName;
                }

                XmlNode chNode = RecursiveCTDFindInner(pNode, nodeName, false);

                if (chNode == null)
                {
                    indexNotMatch = i;
                    found = true;
                    break;
                }
                else
                {
                    pNode = chNode;
                }
            }

            if (!found)
            {
                return pNode;
            }

            XmlNode refTitle = null;
            XmlNode newParentNode = null;
            if (found)
            {
                for (int i = indexNotMatch; i < listNodes.Count; i++)
                {
                    XmlNode refNode = listNodes[i];

                    if (i == 1)
                    {
                        // A missing level 1 is created fresh under childName instead of being
                        // imported, so none of the request element's attributes carry over.
                        refNode = XMLQuery.XCreateElement(xmlDoc, childName);
                    }
                    else
                    {
                        refNode = xmlDoc.ImportNode(refNode, false);
                    }

                    RecursiveCTDAttributesRemover(refNode);

                    if (newParentNode == null)
                    {
                        newParentNode = refNode;
                    }
                    else
                    {
                        refTitle.AppendChild(refNode);
                    }

                    refTitle = refNode;
                }

                XmlNode siblingNode = GetSiblingNode(pNode, newParentNode, docDictionary);

                if (siblingNode == null)
                {
                    pNode.AppendChild(newParentNode);
                }
                else
                {
                    pNode.InsertBefore(newParentNode, siblingNode);
                }

                ReAdjustMetaDataNode(newParentNode);
            }

            return refTitle;
        }

        /// <summary>
        /// Performs the same walk as InsertIchNodes without changing anything. It returns the
        /// deepest match when every level from index 1 onward exists, and null otherwise.
        /// </summary>
        private XmlNode GetIchParentNode(XmlDocument xmlDoc, List<XmlNode> listNodes)
        {
            eCTDQuery eq = new eCTDQuery();

            XmlNode firstParent = xmlDoc.DocumentElement;
            XmlNode parentNode = firstParent;

            int indexNotMatch = -1;
            string xpath = StringTable.zd(1595420113);
            bool found = false;

            for (int i = 1; (i < listNodes.Count); i++)
            {
                XmlNode node = listNodes[i];

                bool isTitle = TextOption.TextEquals(node.Name, StringTable.zd(1595418675));
                string nodeValue = node.Name + XMLQuery.GetAttribute(node, StringTable.zd(1595423835));

                xpath = xpath + StringTable.zd(1595420113) + nodeValue;
                XmlNode chNode = RecursiveCTDFindInner(parentNode, nodeValue, true);

                if (chNode == null)
                {
                    indexNotMatch = i;
                    found = true;
                    break;
                }
                else
                {
                    parentNode = chNode;
                }
            }

            XmlNode refTitle = null;
            if (found)
            {
                return refTitle;
            }

            return parentNode;
        }

        private XmlNode GetRegionalParentNode(XmlDocument xmlDoc, List<XmlNode> listNodes)
        {
            eCTDQuery eq = new eCTDQuery();

            XmlNode parentNode = xmlDoc.DocumentElement;
            // Without a second root child the level-1 section cannot exist, so null is returned.
            // Index 1 supplies the level-1 name.
            if (xmlDoc.DocumentElement.ChildNodes.Count <= 1)
            {
                return null;
            }

            // ChildNodes counts every node type, so whatever node sits second under the root
            // supplies the level-1 name. The walk below then matches with the ICH identifier rule,
            // unlike InsertRegionalNodes.
            string childName = xmlDoc.DocumentElement.ChildNodes[1].Name;
            XmlNode pNode;
            int indexNotMatch;
            string xpath;
            bool found;

            pNode = parentNode;
            indexNotMatch = -1;
            xpath = StringTable.zd(1595420113);
            found = false;

            for (int i = 1; i < listNodes.Count; i++)
            {
                XmlNode node = listNodes[i];

                bool isTitle = TextOption.TextEquals(node.Name, StringTable.zd(1595418675));
                string nodeName = node.Name;
                string attrVal = XMLQuery.GetAttribute(node, StringTable.zd(1595423835));
                if (!attrVal.StartsWith(StringTable.zd(1595423840)))
                {
                    nodeName = nodeName + XMLQuery.GetAttribute(node, StringTable.zd(1595423835));
                }

                if (i == 1)
                {
                    xpath = xpath + StringTable.zd(1595420113) + nodeName;
                    nodeName = childName;
                }
                else
                {
                    xpath = xpath + StringTable.zd(1595420113) + nodeName;
                }

                XmlNode chNode = RecursiveCTDFindInner(pNode, nodeName, true);

                if (chNode == null)
                {
                    indexNotMatch = i;
                    found = true;
                    break;
                }
                else
                {
                    pNode = chNode;
                }
            }

            XmlNode refTitle = null;


            if (found)
            {
                return refTitle;
            }

            return pNode;
        }

        /// <summary>
        /// Copies a subtree from the template into the ICH backbone and saves it. Each level
        /// carries a flag attribute read as a bool, and a level whose flag is false marks where
        /// copying may start. The walk descends through existing levels and stops at the first
        /// missing one if a start has been marked; otherwise it sets a failure status on the
        /// response and throws. The template subtree for the start level is found by full xpath,
        /// deep-imported, pruned to the requested branch, cleaned, inserted in dictionary order and
        /// saved.
        /// </summary>
        public void IncludeICHSectionsWithTemplate(
            XmlDocument docICH,
            List<XmlNode> listNodes,
            XmlDocument docTemplate,
            XmlDocument docICHDictionary)
        {
            eCTDQuery eq = new eCTDQuery();
            XmlNode parentNode = docICH.DocumentElement;
            XmlNode pNode, selNode, siblingNode;

            int indexNotMatch = -1;
            string xpath = StringTable.zd(1595420113);
            bool found = false;

            for (int i = 1; (i < listNodes.Count); i++)
            {
                XmlNode node = listNodes[i];

                bool newSection = TextOption.GetBoolFromString(XMLQuery.GetAttribute(node, StringTable.zd(1595423853)));
                bool isTitle = TextOption.TextEquals(node.Name, StringTable.zd(1595418675));
                string nodeValue = node.Name + XMLQuery.GetAttribute(node, StringTable.zd(1595423835));

                xpath = xpath + StringTable.zd(1595420113) + nodeValue;
                XmlNode chNode;

                // When a level is missing after a false flag has been seen, copying starts at that
                // missing level. When the whole path exists, it starts at the last level whose
                // flag is false. Example: flags true, false, false with level 1 present and level
                // 2 absent gives index 2, and the copy goes under level 1.
                if (!newSection)
                {
                    indexNotMatch = i;
                    found = true;
                }

                chNode = RecursiveCTDFindInner(parentNode, nodeValue, true);

                if (chNode == null)
                {
                    if (found)
                    {
                        indexNotMatch = i;
                        break;
                    }
                    else
                    {
                        this.request.Response.SetStatusAsFailure(StringTable.zd(1595418252), StringTable.zd(1595423768) + nodeValue, string.Empty);
                        throw new Exception(StringTable.zd(1595423768) + nodeValue);
                    }
                }
                else
                {
                    parentNode = chNode;
                }
            }

            // Reached only when every level existed and every flag was true. The request is marked
            // failed and an exception stops the build.
            if (!found)
            {
                this.request.Response.SetStatusAsFailure(StringTable.zd(1595423795), StringTable.zd(1595424208), string.Empty);
                throw new Exception(StringTable.zd(1595424208));
            }

            XmlNode refNode = listNodes[indexNotMatch];
            // The template must hold an element with the start level's tag whose full section
            // xpath equals the built path. Otherwise pNode is null and the import throws.
            pNode = RecursiveCTDFindInner(docTemplate, refNode, xpath);
            selNode = docICH.ImportNode(pNode, true);
            XmlNode refTitle = selNode;

            // Descends the copy one requested level at a time, removing all other children at each
            // step, so only the requested branch remains. It stops early at the first level the
            // template lacks, leaving that level's children in full.
            for (int i = indexNotMatch + 1; (i < listNodes.Count); i++)
            {
                XmlNode node = listNodes[i];
                bool isTitle = TextOption.TextEquals(node.Name, StringTable.zd(1595418675));
                string nodeValue = node.Name + XMLQuery.GetAttribute(node, StringTable.zd(1595423835));

                XmlNode selTitle = RecursiveCTDFindInner(refTitle, nodeValue, true);

                if (selTitle == null)
                {
                    break;
                }

                RecursiveRemover(refTitle, selTitle);
                refTitle = selTitle;
            }

            List<XmlNode> listNode = new List<XmlNode>();
            // Every node in the copy is then normalised. Elements of one particular name have
            // their title attribute appended as a last child element, and all others go through
            // RecursiveCTDAttributesRemover.
            XMLQuery.TraverseGetResultsAllNodes(selNode, listNode);

            for (int i = 0; i < listNode.Count; i++)
            {
                XmlNode node = listNode[i];

                if (TextOption.TextEquals(node.Name, StringTable.zd(1595418675)))
                {
                    if (XMLQuery.IsAttributeExists(node, StringTable.zd(1595419933)))
                    {
                        XmlNode xmlNode = node.OwnerDocument.CreateElement(StringTable.zd(1595419933));
                        xmlNode.InnerText = XMLQuery.GetAttribute(node, StringTable.zd(1595419933));
                        node.AppendChild(xmlNode);
                        XMLQuery.RemoveAttribute(node, StringTable.zd(1595419933));
                    }
                }
                else
                {
                    RecursiveCTDAttributesRemover(node);
                }
            }

            // The copy is placed under the last matched backbone node in dictionary order before
            // the outline saves the backbone.
            siblingNode = GetSiblingNode(parentNode, selNode, docICHDictionary);
            if (siblingNode == null)
            {
                parentNode.AppendChild(selNode);
            }
            else
            {
                parentNode.InsertBefore(selNode, siblingNode);
            }

            this.cTOCOutline.SaveICHFile(docICH);
        }

        /// <summary>
        /// Regional version of IncludeICHSectionsWithTemplate. It makes sure the backbone root has
        /// at least two child nodes, appending an element when needed, and matches level 1 by that
        /// second child's name. A level named as a title element also marks the start and ends the
        /// walk at once without a search, so the copy goes under the last matched node.
        /// </summary>
        public void IncludeRegionalSectionsWithTemplate(
            XmlDocument docREG,
            List<XmlNode> listNodes,
            XmlDocument docTemplate,
            XmlDocument docRegionalDictionary)
        {
            eCTDQuery eq = new eCTDQuery();
            XmlNode parentNode = docREG.DocumentElement;
            XmlNode pNode, siblingNode;

            if (docREG.DocumentElement.ChildNodes.Count <= 1)
            {
                XmlNode xmlNode = XMLQuery.XCreateElement(docREG, StringTable.zd(1595423858));
                docREG.DocumentElement.AppendChild(xmlNode);
            }

            string childName = docREG.DocumentElement.ChildNodes[1].Name;
            pNode = parentNode;
            int indexNotMatch = -1;
            string xpath = StringTable.zd(1595420113);
            bool found = false;

            for (int i = 1; (i < listNodes.Count); i++)
            {
                XmlNode node = listNodes[i];

                bool newSection = TextOption.GetBoolFromString(XMLQuery.GetAttribute(node, StringTable.zd(1595423853)));
                bool isTitle = TextOption.TextEquals(node.Name, StringTable.zd(1595418675));
                string nodeName = node.Name;
                string attrVal = XMLQuery.GetAttribute(node, StringTable.zd(1595423835));
                if (!attrVal.StartsWith(StringTable.zd(1595423840)))
                {
                    nodeName = nodeName + XMLQuery.GetAttribute(node, StringTable.zd(1595423835));
                }

                if (i == 1)
                {
                    xpath += StringTable.zd(1595420113) + nodeName;
                    nodeName = childName;
                }
                else
                {
                    xpath += StringTable.zd(1595420113) + nodeName;
                }

                // Example: levels 1 to 3 have flags true, true, false, and level 3 is a title
                // element. Levels 1 and 2 are matched, level 3 sets indexNotMatch to 3 and breaks,
                // and the template subtree for level 3 is inserted under level 2's backbone node.
                if (!newSection || isTitle)
                {
                    indexNotMatch = i;
                    found = true;
                    if (isTitle)
                    {
                        break;
                    }
                }

                XmlNode chNode = RecursiveCTDFindInner(pNode, nodeName, true);
                if (chNode == null)
                {
                    if (found)
                    {
                        indexNotMatch = i;
                        break;
                    }
                    else
                    {
                        this.request.Response.SetStatusAsFailure(StringTable.zd(1595418252), StringTable.zd(1595423768) + nodeName, string.Empty);
                        throw new Exception(StringTable.zd(1595423768) + nodeName);
                    }
                }
                else
                {
                    pNode = chNode;
                }
            }

            XmlNode refNode = listNodes[indexNotMatch];
            // The xpath uses the request's level-1 name, not childName, so the template is
            // searched by the request's own naming.
            XmlNode selectedNode = RecursiveCTDFindInner(docTemplate, refNode, xpath);
            selectedNode = docREG.ImportNode(selectedNode, true);
            XmlNode refTitle = selectedNode;

            for (int i = indexNotMatch + 1; (i < listNodes.Count); i++)
            {
                XmlNode node = listNodes[i];

                bool isTitle = TextOption.TextEquals(node.Name, StringTable.zd(1595418675));
                string nodeName = node.Name;
                string attrVal = XMLQuery.GetAttribute(node, StringTable.zd(1595423835));
                if (!attrVal.StartsWith(StringTable.zd(1595423840)))
                {
                    nodeName = nodeName + XMLQuery.GetAttribute(node, StringTable.zd(1595423835));
                }

                XmlNode selTitle = RecursiveCTDFindInner(refTitle, nodeName, true);
                if (selTitle == null)
                {
                    break;
                }

                RecursiveRemover(refTitle, selTitle);
                refTitle = selTitle;
            }

            List<XmlNode> listNode = new List<XmlNode>();
            XMLQuery.TraverseGetResultsAllNodes(selectedNode, listNode);

            for (int i = 0; i < listNode.Count; i++)
            {
                XmlNode node = listNode[i];

                // Title-named elements get both the attribute-to-child conversion, appended last,
                // and the general attribute cleanup.
                if (TextOption.TextEquals(node.Name, StringTable.zd(1595418675)))
                {
                    if (XMLQuery.IsAttributeExists(node, StringTable.zd(1595419933)))
                    {
                        XmlNode xmlNode = XMLQuery.XCreateElement(node.OwnerDocument, StringTable.zd(1595419933));
                        xmlNode.InnerText = XMLQuery.GetAttribute(node, StringTable.zd(1595419933));
                        node.AppendChild(xmlNode);
                        XMLQuery.RemoveAttribute(node, StringTable.zd(1595419933));
                    }

                    RecursiveCTDAttributesRemover(node);
                }
                else
                {
                    RecursiveCTDAttributesRemover(node);
                }
            }

            // The regional backbone is saved through the outline only after the copy has been
            // placed at its dictionary position.
            siblingNode = GetSiblingNode(pNode, selectedNode, docRegionalDictionary);
            if (siblingNode == null)
            {
                pNode.AppendChild(selectedNode);
            }
            else
            {
                pNode.InsertBefore(selectedNode, siblingNode);
            }

            this.cTOCOutline.SaveRegionalFile(docREG);
        }
    }
}
