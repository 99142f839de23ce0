/*
 * Fills an existing regional XML document for DTD version "2.3" only, using values from a request;
 * any other version throws before anything changes. Create_REVV2_3 reads nine request attributes
 * and then overwrites the text of fixed element and attribute nodes under transmission, one lookup
 * at a time. Every target except the center-ref attribute is used without a null check, so it must
 * exist.
 */
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System;
using System.Data.Odbc;
using System.Xml.XPath;
using System.Xml;
using System.Security.Cryptography;

namespace Prototype.Business.Util
{
    public class CreateRegionalMetadataCA : IRegionalMetadata
    {
        public CreateRegionalMetadataCA()
        {
        }

        /// <summary>
        /// Returns true once filling completes; an unrecognised version throws instead of returning
        /// false.
        /// </summary>
        public bool GeneratateRegionalMetadata(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            bool done = false;

            if (TextOption.TextEquals(regDTDVersion, "2.3"))
                Create_REVV2_3(docREG, regDTDVersion, request);
            else
                throw new Exception("New version arrived, update the code.");

            done = true;
            return done;
        }

        private bool Create_REVV2_3(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            string sequence = request.GetAttributeValue("sequence-number");
            string referenceID = request.GetAttributeValue("reference-identification");
            string regionalProduct = request.GetAttributeValue("regional-product");
            string noteToRevWithDesc = request.GetAttributeValue("note-to-reviewer-with-desc");
            string COA = request.GetAttributeValue("center-of-authority");
            string language = request.GetAttributeValue("language");
            string appEmail = request.GetAttributeValue("applicant-email-address");
            string centerActionRef = request.GetAttributeValue("center-action-ref");
            string applicationRef = request.GetAttributeValue("applicationRef");

            XmlNode node = XMLQuery.XSelectSingleNode(docREG, "transmission/sequence-number");
            node.InnerText = regionalProduct;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/centerActionRef");
            node.InnerText = appEmail;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/centerRef");
            node.InnerText = referenceID;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/@reference-identification");
            node.InnerText = language;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/sponsorActionRef");
            node.InnerText = noteToRevWithDesc;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/sponsorRef");
            node.InnerText = COA;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/@regional-product");
            node.InnerText = sequence;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/@center-action-ref");
            node.InnerText = centerActionRef;
            node = XMLQuery.XSelectSingleNode(docREG, "transmission/@center-ref");
            // center-ref is the only optional target; when it is absent, applicationRef is not
            // written anywhere.
            if (node != null)
                node.InnerText = applicationRef;

            return true;

        }

        /// <summary>
        /// Inserts a deep copy of myNode just before it, with xml:lang set to nodename and the text
        /// set to value. The original stays in place, so each call adds one sibling.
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
