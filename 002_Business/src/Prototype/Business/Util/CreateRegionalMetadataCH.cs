/*
 * Fills an existing regional XML document for DTD version "3.3" with request values, then expands
 * two object elements into one copy per requested object. First the single-valued fields are
 * written. Next, the event/object element is cloned num-objects times and each copy gets its own
 * type, role, ID and version. The types collected in that loop then drive a second expansion of
 * transmission/object, and UpdateTransTypeCode rewrites the link hrefs of each copy for its type.
 * Each original element is removed only after all of its copies are in place.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Xml.XPath;
using System.Xml;
using System.Security.Cryptography;

namespace Prototype.Business.Util
{
    public class CreateRegionalMetadataCH : IRegionalMetadata
    {
        public CreateRegionalMetadataCH()
        {
        }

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
        /// num-objects must parse as an integer, because Int32.Parse throws on null, empty or
        /// non-numeric text. A value of 0 still removes both original object elements, which leaves
        /// no objects at all.
        /// </summary>
        private bool Create_REGV1(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            string sequence = request.GetAttributeValue("sequence-number");
            string referenceID = request.GetAttributeValue("reference-identification");
            string regionalProduct = request.GetAttributeValue("regional-product");
            string applicationRef = request.GetAttributeValue("applicationRef");

            // A missing applicationRef falls back to the fixed text BL_application, not to the
            // sequence number.
            if (TextOption.IsEmpty(applicationRef))
                applicationRef = "BL_application";

            string language = request.GetAttributeValue("language");
            string applicationType = request.GetAttributeValue("application-type");
            string applicationNumber = request.GetAttributeValue("application-number");
            string productName = request.GetAttributeValue("product-name");
            string dosageForm = request.GetAttributeValue("dosage-form");
            string submissionType = request.GetAttributeValue("submission-type");
            string submissionDescription = request.GetAttributeValue("submission-description");
            string centerActionRef = request.GetAttributeValue("center-action-ref");
            string mimeType = request.GetAttributeValue("mime-type");
            int numObjects = Int32.Parse(request.GetAttributeValue("num-objects"));

            XmlNode node = XMLQuery.XSelectSingleNode(docREG, "transmission/sequence-number");
            node.InnerText = regionalProduct;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/centerActionRef");
            node.InnerText = referenceID;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/centerRef");
            node.InnerText = sequence;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/@reference-identification");
            if (node != null)
                node.InnerText = applicationRef;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/sponsorActionRef");
            node.InnerText = centerActionRef;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/sponsorRef");
            node.InnerText = applicationType;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/@regional-product");
            node.InnerText = applicationNumber;

            // Only the xml:lang attribute of event/applicationRef is set here; its text is left as
            // it was.
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/event/applicationRef");
            XMLQuery.SetAttribute(node, "xml:lang", language);
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/mimeType");
            node.InnerText = mimeType;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/submissionType");
            node.InnerText = submissionType;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/submissionDescription");
            node.InnerText = submissionDescription;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/productName");
            node.InnerText = productName;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/dosageForm");
            node.InnerText = dosageForm;

            // repeat business processing for 1~n regional objects
            XmlNode objectNode = XMLQuery.XSelectSingleNode(docREG, "transmission/event/object");
            // The following sibling and the parent are captured before the loop, so every clone is
            // inserted before that sibling and the clones end up in index order. Example: with the
            // original T followed by X and numObjects 2, the order is T, c0, c1, X, and after T is
            // removed it is c0, c1, X. If T is the last child, nextNode is null and InsertBefore
            // appends.
            XmlNode nextNode = objectNode.NextSibling;
            XmlNode parentNode = objectNode.ParentNode;
            List<string> regObjects = new List<string>();

            for (int i = 0; i < numObjects; i++)
            {
                // Per-object values use indexed names such as type-0 and object-role-0. The
                // content-checksum-i value ends up in the version attribute of objectID.
                string objType = request.GetAttributeValue("type-" + i);
                string regionalObject = request.GetAttributeValue("object-" + i);
                string objRole = request.GetAttributeValue("object-role-" + i);
                string objStatus = request.GetAttributeValue("content-checksum-" + i);

                XmlNode newObject = objectNode.CloneNode(true);
                XMLQuery.SetAttribute(newObject, "type", objType);

                // The cloned object must have categoryCode and objectID children, because both are
                // written without a null check.
                XmlNode newReg = XMLQuery.GetSingleChild(newObject, "categoryCode");
                XmlNode newObjectIdNode = XMLQuery.GetSingleChild(newObject, "objectID");
                newReg.InnerText = objRole;
                newObjectIdNode.InnerText = regionalObject;
                XMLQuery.SetAttribute(newObjectIdNode, "version", objStatus);
                parentNode.InsertBefore(newObject, nextNode);

                // The types are kept in index order so the second expansion produces its copies in
                // the same order.
                regObjects.Add(objType);
            }
            parentNode.RemoveChild(objectNode);

            // replace the template node under transmission with a node for each regional object
            objectNode = XMLQuery.XSelectSingleNode(docREG, "transmission/object");
            parentNode = objectNode.ParentNode;

            for (int i = 0; i < regObjects.Count; i++)
            {
                string objType = regObjects[i];

                XmlNode newObject = objectNode.CloneNode(true);
                XMLQuery.SetAttribute(newObject, "type", objType);
                UpdateTransTypeCode(newObject, objType);
                parentNode.AppendChild(newObject);
            }

            // The original is removed only after the loop, because every copy is cloned from it.
            parentNode.RemoveChild(objectNode);

            return true;
        }

        /// <summary>
        /// Rewrites the href of each event/metaDataNode/metaDataElement/value under one object
        /// copy: the literal eu-rooutine-action becomes the lower-cased, trimmed type, and
        /// EU-REGIONAL becomes eu-regional. Example: type " Labeling " with href
        /// "x/eu-rooutine-action/EU-REGIONAL.xml" gives "x/labeling/eu-regional.xml". Replace is
        /// case-sensitive, so other spellings stay unchanged.
        /// </summary>
        private void UpdateTransTypeCode(XmlNode node, string value)
        {
            string textFix = value.ToLower().Trim();
            XmlNodeList elems = node.SelectNodes("event/metaDataNode/metaDataElement/value");

            for (int i = 0; i < elems.Count; i++)
            {
                XmlNode elem = elems[i];
                string newHREF = XMLQuery.GetEctdLeafHref(elem);
                newHREF = newHREF.Replace("eu-rooutine-action", textFix);
                newHREF = newHREF.Replace("EU-REGIONAL", "eu-regional");
                XMLQuery.SetAttribute(elem, "xlink:href", newHREF);
            }
        }

        /// <summary>
        /// Inserts a deep copy of myNode just before it, with xml:lang set to nodename and the text
        /// set to value, and keeps the original.
        /// </summary>
        private void AddNodeAfter(XmlNode myNode, string nodename, string value)
        {
            // create a new node based on the default node
            XmlNode newNode = myNode.CloneNode(true);
            XmlElement newElem = (XmlElement)(newNode);
            newElem.SetAttribute("xml:lang", nodename);
            newNode.InnerText = value;
            myNode.ParentNode.InsertBefore(newNode, myNode);
        }

    }
}
