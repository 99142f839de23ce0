/*
 * Builds the regional XML for DTD version "3.3". It clones the transmission/event element once per
 * requested object, fills each copy from request attributes prefixed content0, content1 and so on,
 * and then removes the original. ReplaceRegionalObjectValues then uses the collected object names
 * to multiply more elements: attachment/href nodes, the technicalAttachment children of each
 * parent, and attachment leaves whose href contains note-to-reviewer. Each copy is tagged or has
 * its href rewritten for its object name. The names list built in Create_REGV1 is the one input
 * shared by both stages, and its order sets the order of every copy.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Xml.XPath;
using System.Xml;
using System.Linq;
using System.Security.Cryptography;

namespace Prototype.Business.Util
{
    public class CreateRegionalMetadataEU : IRegionalMetadata
    {

        public CreateRegionalMetadataEU()
        {
        }

        /// <summary>
        /// Only "3.3" is accepted; any other version throws before the document changes.
        /// </summary>
        public bool GeneratateRegionalMetadata(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            bool done = false;

            if (TextOption.TextEquals(regDTDVersion, "3.3"))
                Create_REGV1(docREG, regDTDVersion, request);
            else
                throw new Exception("New version arrived, update the code.");

            done = true;
            return done;
        }

        /// <summary>
        /// num-objects must parse as an integer, or Int32.Parse throws. With 0, the event element
        /// is still removed and no copies remain.
        /// </summary>
        private bool Create_REGV1(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            List<string> regObjects = new List<string>();

            int numObjects = Int32.Parse(request.GetAttributeValue("num-objects"));

            XmlNode applicationNode = XMLQuery.XSelectSingleNode(docREG, "transmission/event");

            for (int i = 0; i < numObjects; i++)
            {

                // For object i the prefix is "content" plus i; for example i = 2 reads the
                // sequence number from content2sequence-number.
                string prefix = "content" + i.ToString() + "";
                string regObject = request.GetAttributeValue(prefix + "object");
                regObjects.Add(regObject);

                // Each copy is appended at the end of the original's parent and filled after it is
                // attached. The original must stay in place until the loop ends, because every
                // pass clones from it.
                XmlNode objectNode = applicationNode.CloneNode(true);

                XMLQuery.SetAttribute(objectNode, "object", regObject);
                applicationNode.ParentNode.AppendChild(objectNode);

                string sequence = request.GetAttributeValue(prefix + "sequence-number");
                string referenceID = request.GetAttributeValue(prefix + "reference-identification");
                string regionalProduct = request.GetAttributeValue(prefix + "regional-product");
                string applicationRef = request.GetAttributeValue(prefix + "applicationRef");
                string checksum = request.GetAttributeValue(prefix + "content-checksum");
                string procedureType = request.GetAttributeValue(prefix + "procedure-type");
                string creatorLanguage = request.GetAttributeValue(prefix + "creator-language");
                string transmissionType = request.GetAttributeValue(prefix + "transmission-type");
                string centerActionRef = request.GetAttributeValue(prefix + "center-action-ref");
                string applicantId = request.GetAttributeValue(prefix + "applicant-id");
                string applicationNumber = request.GetAttributeValue(prefix + "applicationNumber");
                string applicantAddress = request.GetAttributeValue(prefix + "applicant-address");
                string attachment = request.GetAttributeValue(prefix + "attachment");

                XmlNode child = XMLQuery.GetSingleChild(objectNode, "regional-product");
                child.InnerText = regionalProduct;

                child = XMLQuery.GetSingleChild(objectNode, "regional-product");
                child.InnerText = regionalProduct;

                child = XMLQuery.GetSingleChild(objectNode, "procedure-type");
                XMLQuery.SetAttribute(child, "display-name", procedureType);

                // contentChecksum gets checksum in xml:lang and attachment in type, and its value
                // child gets the sequence number. child then moves down to contentChecksum/file,
                // so the next lookup is relative to that file element.
                child = XMLQuery.GetSingleChild(objectNode, "contentChecksum");
                XMLQuery.SetAttribute(child, "xml:lang", checksum);
                XMLQuery.SetAttribute(child, "type", attachment);

                XmlNode checksumValue = XMLQuery.GetSingleChild(child, "value");
                checksumValue.InnerText = sequence;

                child = XMLQuery.GetSingleChild(child, "file");
                XmlNode fileValue = XMLQuery.GetSingleChild(child, "value");
                fileValue.InnerText = referenceID;

                child = XMLQuery.GetSingleChild(objectNode, "ectdDocCreator/org");
                XMLQuery.SetAttribute(child, "xml:lang", creatorLanguage);

                child = XMLQuery.GetSingleChild(objectNode, "transmission-type");
                XMLQuery.SetAttribute(child, "xml:lang", transmissionType);

                child = XMLQuery.GetSingleChild(objectNode, "href/value");
                child.InnerText = sequence;

                child = XMLQuery.GetSingleChild(objectNode, "thirdPartyID/entityIdentifier");
                child.InnerText = centerActionRef;

                child = XMLQuery.GetSingleChild(objectNode, "applicantID/entityIdentifier");
                child.InnerText = applicantId;

                child = XMLQuery.GetSingleChild(objectNode, "application-number");
                child.InnerText = applicationNumber;

                child = XMLQuery.GetSingleChild(objectNode, "applicantAddressDetails");
                child.InnerText = applicantAddress;

                child = XMLQuery.GetSingleChild(objectNode, "applicationReference");
                child.InnerText = applicationRef;
            }

            // Removing the original last is needed because every pass of the loop above clones
            // from applicationNode.
            applicationNode.ParentNode.RemoveChild(applicationNode);

            // Passes the object names in request order, so later copies follow the same order.
            ReplaceRegionalObjectValues(docREG, regObjects);
            
            return true;
        }

        /// <summary>
        /// Replaces the element at the path with a deep copy that holds value as its only text. The
        /// insert comes before the removal, so the copy keeps the original's position and
        /// attributes.
        /// </summary>
        private void CreateNodeWithValue(XmlDocument docREG, string node, string value)
        {
            XmlNode elem = XMLQuery.XSelectSingleNode(docREG, node);
            XmlNode newNode = elem.CloneNode(true);
            XmlElement element = (XmlElement)(newNode);
            newNode.InnerText = value;
            elem.ParentNode.InsertBefore(newNode, elem);
            elem.ParentNode.RemoveChild(elem);
        }

        /// <summary>
        /// Makes three passes over the document, each keyed by the object names in values. First,
        /// each transmission/attachment/href is replaced by one copy per name. Second, every
        /// distinct parent of technicalAttachment nodes gets per-name copies of those children, and
        /// then loses the originals. Third, attachment leaves are scanned: hrefs are normalised,
        /// and leaves that still mention note-to-reviewer are multiplied per name.
        /// </summary>
        private void ReplaceRegionalObjectValues(XmlDocument docREG, List<string> values)
        {
            XmlNodeList nodes = XMLQuery.XSelectNodes(docREG, "transmission/attachment/href");

            for(int i=0; i<nodes.Count; i++)
            {
                // Copies of each href are appended to the end of its parent with the object
                // attribute set and leaf hrefs rewritten, and the original is removed only after
                // all of its copies.
                XmlNode node = nodes[i];
                XmlNode parentNode = node.ParentNode;

                for (int j=0; j<values.Count; j++)
                {
                    string value = values[j];
                    XmlNode newnode = node.CloneNode(true);
                    XMLQuery.SetAttribute(newnode, "object", value);
                    List<XmlNode> leafNodes = new List<XmlNode>();
                    XMLQuery.TraverseGetResults(newnode, leafNodes, "attachment");
                    UpdateTransTypeCode(leafNodes, value);
                    parentNode.AppendChild(newnode);
                }

                parentNode.RemoveChild(node);
            }

            List<XmlNode> regionalAttachments = new List<XmlNode>();
            List<XmlNode> attachmentParents = new List<XmlNode>();

            XMLQuery.TraverseGetResults(docREG.DocumentElement, regionalAttachments, "technicalAttachment");

            // Each parent is recorded once, compared by reference, so siblings that share a parent
            // are expanded together rather than once per technicalAttachment.
            for (int i = 0; i < regionalAttachments.Count; i++)
            {
                XmlNode newNode = regionalAttachments[i].ParentNode;
                if (!attachmentParents.Contains(newNode))
                    attachmentParents.Add(newNode);
            }

            for (int i = 0; i < attachmentParents.Count; i++)
            {
                XmlNode node = attachmentParents[i];
                // The original children are captured before copying, so copies appended for one
                // name are not copied again for the next. Example: two children t1, t2 and names
                // [a, b] leave t1a, t2a, t1b, t2b after the originals are removed.
                List<XmlNode> regionalNodes = XMLQuery.GetMultipleChildren(node, "technicalAttachment");

                for (int j = 0; j < values.Count; j++)
                {
                    string value = values[j];
                    AddRegionalObjectNodes(node, regionalNodes, value);
                }

                for (int j = 0; j < regionalNodes.Count; j++)
                {
                    XmlNode rnode = regionalNodes[j];
                    node.RemoveChild(rnode);
                }
            }

            List<XmlNode> nodeToReviewNodes = new List<XmlNode>();
            List<XmlNode> nodeToReviewAllNodes = new List<XmlNode>();

            // The scan runs after both expansions, so it also visits the copies. Leaves inside
            // those copies already had note-to-reviewer replaced by their object name, so matches
            // here come mostly from leaves outside them.
            XMLQuery.TraverseGetResults(docREG.DocumentElement, nodeToReviewAllNodes, "attachment");

            for (int i = 0; i < nodeToReviewAllNodes.Count; i++)
            {
                XmlNode newNode = nodeToReviewAllNodes[i];
                string id = XMLQuery.GetEctdLeafHref(newNode);
                if (id.Contains("note-to-reviewer"))
                    nodeToReviewNodes.Add(newNode);

                // In this step eu-reg1-spl is removed and EU-REGIONAL is lower-cased.
                // eu-rooutine-action only triggers the write-back and is left unchanged here.
                if (id.Contains("EU-REGIONAL") || id.Contains("eu-rooutine-action"))
                {
                    id = id.Replace("EU-REGIONAL", "eu-regional");
                    id = id.Replace("eu-reg1-spl", string.Empty);

                    XMLQuery.SetEctdLeafHref(newNode, id);
                }
            }

            UpdateTransTypeCode(nodeToReviewNodes, values);
        }

        /// <summary>
        /// Appends one copy of every node in nodes to parentNode, with object set to value and leaf
        /// hrefs rewritten for that value. Removing the originals is left to the caller.
        /// </summary>
        private void AddRegionalObjectNodes(XmlNode parentNode, List<XmlNode> nodes, string value)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode node = nodes[i];
                XmlNode newNode = node.CloneNode(true);
                XMLQuery.SetAttribute(newNode, "object", value);
                List<XmlNode> leafNodes = new List<XmlNode>();
                XMLQuery.TraverseGetResults(newNode, leafNodes, "attachment");
                UpdateTransTypeCode(leafNodes, value);
                parentNode.AppendChild(newNode);
            }
        }

        /// <summary>
        /// Rewrites each leaf href in place: note-to-reviewer becomes the lower-cased, trimmed
        /// value, eu-rooutine-action becomes routine-action, EU-REGIONAL becomes eu-regional, and
        /// eu-reg1-spl is removed. Example: value "Cover" with
        /// "m1/EU-REGIONAL/note-to-reviewer.pdf" gives "m1/eu-regional/cover.pdf". Replace is
        /// case-sensitive.
        /// </summary>
        private void UpdateTransTypeCode(List<XmlNode> nodes, string value)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode node = nodes[i];
                string id = XMLQuery.GetEctdLeafHref(node);
                id = id.Replace("note-to-reviewer", value.ToLower().Trim());
                id = id.Replace("eu-rooutine-action", "ROUTINE-ACTION".ToLower().Trim());
                id = id.Replace("EU-REGIONAL", "eu-regional");
                id = id.Replace("eu-reg1-spl", string.Empty);
                XMLQuery.SetEctdLeafHref(node, id);
            }
        }

        /// <summary>
        /// Replaces each collected leaf with one copy per value, appended at the end of its parent,
        /// where only note-to-reviewer in the href is swapped for the lower-cased, trimmed value.
        /// The original leaf is removed after its copies are added, which is why the parent is
        /// captured first.
        /// </summary>
        private void UpdateTransTypeCode(List<XmlNode> nodes, List<string> values)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode node = nodes[i];
                XmlNode parentNode = node.ParentNode;
                for (int j = 0; j < values.Count; j++)
                {
                    string value = values[j];
                    XmlNode clone = node.CloneNode(true);
                    string id = XMLQuery.GetEctdLeafHref(clone);
                    id = id.Replace("note-to-reviewer", value.ToLower().Trim());
                    XMLQuery.SetEctdLeafHref(clone, id);
                    parentNode.AppendChild(clone);
                }

                parentNode.RemoveChild(node);
            }
        }
    }
}
