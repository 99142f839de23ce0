/*
 * Fills an existing regional XML document in place with values read from a request, and picks one
 * of two filling routines by the DTD version string. GeneratateRegionalMetadata is the entry
 * point: "3.3" goes to Create_REGV1, "2.3" goes to Create_REGV2, and any other version throws
 * before the document is touched. Each routine reads all of its request attributes first. It then
 * finds fixed nodes by XPath through XMLQuery and overwrites their text, or their display-name or
 * xml:lang attributes, so the document must already contain the nodes it targets. The
 * document-based AddNodeAfter swaps an element for a filled copy in the same position.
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
    /// <summary>
    /// The class has no fields, so each call changes only the XmlDocument passed to it.
    /// </summary>
    public class CreateRegionalMetadataAU : IRegionalMetadata
    {
        public CreateRegionalMetadataAU()
        {
        }

        /// <summary>
        /// An unsupported version is reported by throwing an Exception, not by returning false.
        /// </summary>
        public bool GeneratateRegionalMetadata(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            bool done = false;

            if (TextOption.TextEquals(regDTDVersion, "3.3"))
                Create_REGV1(docREG, regDTDVersion, request);
            else if (TextOption.TextEquals(regDTDVersion, "2.3"))
                Create_REGV2(docREG, regDTDVersion, request);
            else
                throw new Exception("New version arrived, update the code.");

            // done becomes true only after the chosen routine returns, so any exception raised
            // while filling propagates instead of producing a result.
            done = true;
            return done;
        }

        /// <summary>
        /// Version 3.3 filling. The sequence-number, the two transmission attributes and comment
        /// are used through InnerText with no null check, so they must exist. event/applicationRef
        /// is optional and is skipped when absent.
        /// </summary>
        private bool Create_REGV1(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            string node = null;
            XmlNode child = null;

            string sequence = request.GetAttributeValue("sequence-number");
            string referenceID = request.GetAttributeValue("reference-identification");
            string regionalProduct = request.GetAttributeValue("regional-product");
            string applicationRef = request.GetAttributeValue("applicationRef");
            // If the request has no applicationRef, the sequence number is used instead; for
            // example an empty applicationRef with sequence "0001" writes "0001".
            if (TextOption.IsEmpty(applicationRef))
                applicationRef = sequence;
            string contentChecksum = request.GetAttributeValue("content-checksum");
            string COA = request.GetAttributeValue("center-of-authority");
            string centerActionRef = request.GetAttributeValue("center-action-ref");
            string centerRef = request.GetAttributeValue("center-ref");
            string sponsorActionRef = request.GetAttributeValue("sponsor-action-ref");
            string sponsorRef = request.GetAttributeValue("sponsor-ref");
            string noteToRev = request.GetAttributeValue("note-to-reviewer");

            node = "transmission/sequence-number";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            child.InnerText = regionalProduct;

            // An XPath ending in @name selects the attribute node itself, so setting its InnerText
            // rewrites the attribute's value.
            node = "transmission/@regional-product";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            child.InnerText = referenceID;

            node = "transmission/@reference-identification";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            child.InnerText = sequence;
            node = "event/applicationRef";
            child = XMLQuery.XSelectSingleNode(docREG, node);

            if (child != null)
                child.InnerText = applicationRef;

            // Each call replaces one element with a copy that holds the given text. Every path is
            // looked up on its own, and the replacement keeps the element name, so the order of
            // these calls does not matter.
            AddNodeAfter(docREG, "transmission/centerActionRef", centerRef);
            AddNodeAfter(docREG, "transmission/centerRef", sponsorActionRef);
            AddNodeAfter(docREG, "transmission/sponsorActionRef", sponsorRef);

            node = "transmission/contact";
            // These three writes set the display-name attribute of contact, sponsor and center,
            // not their text.
            XMLQuery.SetAttribute(XMLQuery.XSelectSingleNode(docREG, node), "display-name", contentChecksum);

            node = "transmission/sponsor";
            XMLQuery.SetAttribute(XMLQuery.XSelectSingleNode(docREG, node), "display-name", centerActionRef);

            node = "transmission/center";
            XMLQuery.SetAttribute(XMLQuery.XSelectSingleNode(docREG, node), "display-name", COA);

            node = "transmission/comment";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            // The language tag is fixed to en-AU, and setting InnerText replaces all existing
            // child content of comment with the single text value.
            XMLQuery.SetAttribute(child, "xml:lang", "en-AU");
            child.InnerText = noteToRev;

            return true;
        }

        /// <summary>
        /// Version 2.3 filling follows the same pattern as 3.3, with these differences: five
        /// elements are replaced through AddNodeAfter, display-name goes on agent instead of
        /// sponsor, an applicant attribute on transmission is set, and the reviewer note goes into
        /// justify.
        /// </summary>
        private bool Create_REGV2(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            string node = null;
            XmlNode child = null;

            string sequence = request.GetAttributeValue("sequence-number");
            string referenceID = request.GetAttributeValue("reference-identification");
            string regionalProduct = request.GetAttributeValue("regional-product");
            string applicationRef = request.GetAttributeValue("applicationRef");
            if (TextOption.IsEmpty(applicationRef))
                applicationRef = sequence;
            string contentChecksum = request.GetAttributeValue("content-checksum");
            string COA = request.GetAttributeValue("center-of-authority");
            string attach = request.GetAttributeValue("attachment");
            string centerActionRef = request.GetAttributeValue("center-action-ref");
            string description = request.GetAttributeValue("description");
            string sponsorActionRef = request.GetAttributeValue("sponsor-action-ref");
            string sponsorRef = request.GetAttributeValue("sponsor-ref");
            string anydesc = request.GetAttributeValue("any-description");
            string noteatt = request.GetAttributeValue("any-attachment");
            string noteToRev = request.GetAttributeValue("note-to-reviewer");

            node = "transmission/sequence-number";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            child.InnerText = regionalProduct;

            node = "transmission/@regional-product";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            child.InnerText = referenceID;

            node = "transmission/@reference-identification";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            child.InnerText = sequence;

            node = "event/applicationRef";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            if (child != null)
                child.InnerText = applicationRef;

            AddNodeAfter(docREG, "transmission/centerActionRef", description);
            AddNodeAfter(docREG, "transmission/centerRef", sponsorActionRef);
            AddNodeAfter(docREG, "transmission/sponsorActionRef", sponsorRef);
            AddNodeAfter(docREG, "transmission/sponsorRef", anydesc);
            // AddNodeAfter needs each of these five paths, transmission/note included, to resolve
            // to an element, because it clones the result directly.
            AddNodeAfter(docREG, "transmission/note", noteatt);

            node = "transmission/contact";
            XMLQuery.SetAttribute(XMLQuery.XSelectSingleNode(docREG, node), "display-name", contentChecksum);

            node = "transmission/agent";
            XMLQuery.SetAttribute(XMLQuery.XSelectSingleNode(docREG, node), "display-name", centerActionRef);

            node = "transmission/center";
            XMLQuery.SetAttribute(XMLQuery.XSelectSingleNode(docREG, node), "display-name", COA);

            // @applicant is an attribute of transmission, so its value becomes the attachment
            // request value.
            node = "transmission/@applicant";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            child.InnerText = attach;

            node = "transmission/justify";
            child = XMLQuery.XSelectSingleNode(docREG, node);
            XMLQuery.SetAttribute(child, "xml:lang", "en-AU");
            child.InnerText = noteToRev;

            return true;


        }

        /// <summary>
        /// The filled deep copy is inserted before the original, and then the original is removed.
        /// The net effect is an in-place swap: the element keeps its name, its attributes and its
        /// place among its siblings, and its content becomes the single text value. The insert must
        /// come before the removal, because the original is the insertion anchor and its ParentNode
        /// is needed for both steps.
        /// </summary>
        private void AddNodeAfter(XmlDocument docREG, string node, string value)
        {
            XmlNode elem = XMLQuery.XSelectSingleNode(docREG, node);
            XmlNode newNode = elem.CloneNode(true);
            XmlElement element = (XmlElement)(newNode);
            newNode.InnerText = value;
            elem.ParentNode.InsertBefore(newNode, elem);
            elem.ParentNode.RemoveChild(elem);
        }

        /// <summary>
        /// Inserts a deep copy of myNode just before it, sets xml:lang on the copy to nodename and
        /// its text to value, and leaves the original in place. The cast requires myNode to be an
        /// element.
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
