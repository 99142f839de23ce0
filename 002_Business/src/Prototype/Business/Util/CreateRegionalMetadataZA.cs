/*
 * Writes the ZA applicant contact, MRP type, three caution texts and two attributes into a v3.0
 * REG template from request attributes; any other DTD throws. Every change sets text or an
 * attribute on an existing node, and only the MRP type node is checked for null before use.
 */
using System;
using System.Xml;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Lib;

namespace Prototype.Business.Util
{
    public class CreateRegionalMetadataZA : IRegionalMetadata
    {
        public CreateRegionalMetadataZA()
        { }


        /// Main interface Method
        public bool GeneratateRegionalMetadata(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {

            // Schema version 3.0
            if (TextOption.TextEquals(regDTDVersion, "ich-reg-v3_0.dtd"))
            {
                this.UpdateSchema30(docREG, regDTDVersion, request);
            }
            else
            {
                throw new Exception("REG Schema Version Unsupported");
            }

            return true;

        }

        private bool UpdateSchema30(
            XmlDocument docREG
            , string regDTDVersion
            , RequestReader request)
        {
            // Get values
            string contact_fax = request.GetAttributeValue("partner_contact_fax");
            string contact_phone = request.GetAttributeValue("partner_contact_phone");
            string contact_name = request.GetAttributeValue("partner_contact_name");
            string mrpType = request.GetAttributeValue("mrp_type");

            // When TextOption.IsEmpty reports mrp_type as empty, the literal "mrp-type" is written
            // instead.
            if(TextOption.IsEmpty(mrpType))
            {
                mrpType = "mrp-type";
            }

            string mrpLocalRefNum = request.GetAttributeValue("mrp_localReferenceNumber");
            string mrpPackSize = request.GetAttributeValue("mrp_packsize");
            // The three caution values come from separate request keys and go to three separate
            // nodes whose paths are read from StringTable below.
            string strCaution = request.GetAttributeValue("applicant_caution");
            string strPubCaution = request.GetAttributeValue("product_caution");
            string strMktCaution = request.GetAttributeValue("applicant_caution2");

            XmlNode nNode;
            nNode = XMLQuery.XSelectSingleNode(docREG, "/ich-reg/applicant/applicant-contact/name");
            nNode.InnerText = contact_name;

            nNode = XMLQuery.XSelectSingleNode(docREG, "/ich-reg/applicant/applicant-contact/telephone");
            nNode.InnerText = contact_phone;

            nNode = XMLQuery.XSelectSingleNode(docREG, "/ich-reg/applicant/applicant-contact/fax");
            nNode.InnerText = contact_fax;

            nNode = XMLQuery.XSelectSingleNode(docREG, StringTable.zd(1595450672));
            // This node may be absent from the template, in which case the MRP type is skipped;
            // the nodes after it are used without such a check.
            if (nNode != null)
            {
                nNode.InnerText = mrpType;
            }

            nNode = XMLQuery.XSelectSingleNode(docREG, StringTable.zd(1595451073));
            nNode.InnerText = strCaution;

            nNode = XMLQuery.XSelectSingleNode(docREG, StringTable.zd(1595451114));
            nNode.InnerText = strMktCaution;

            nNode = XMLQuery.XSelectSingleNode(docREG, StringTable.zd(1595451018));
            nNode.InnerText = strPubCaution;

            nNode = XMLQuery.XSelectSingleNode(docREG, StringTable.zd(1595451042));
            // The local reference number is written as the type attribute rather than as text, on
            // the node whose path comes from StringTable.
            XMLQuery.SetAttribute(nNode, "type", mrpLocalRefNum);

            nNode = XMLQuery.XSelectSingleNode(docREG, StringTable.zd(1595450973));
            XMLQuery.SetAttribute(nNode, "mrp_packsize", mrpPackSize);

            return true;
        }


        private void UpdateSchema30(XmlNode docREG, string type, string count)
        {

            XmlNode nodeMainline = docREG.CloneNode(true);

            XmlElement elementMainline = (XmlElement)nodeMainline;

            elementMainline.SetAttribute("type", type);
            nodeMainline.InnerText = count;


            docREG.ParentNode.InsertBefore(nodeMainline, docREG);

        }
    }
}
