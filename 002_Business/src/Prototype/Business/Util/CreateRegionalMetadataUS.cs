/*
 * Fills the applicant contact and submission description of a US REG template from request
 * attributes. GeneratateRegionalMetadata picks the v3.0 or v2.0 writer by DTD name and throws for
 * any other. The v3.0 writer uses the refnum element as a template, inserting one filled copy per
 * application before it and then deleting it. The v2.0 writer only sets text and attributes on
 * fixed nodes. Nodes are found with SelectSingleNode, which returns null for a missing path, so
 * the template must contain every node the chosen writer touches.
 */
using System;
using System.Xml;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Lib;

namespace Prototype.Business.Util
{
    public class CreateRegionalMetadataUS : IRegionalMetadata
    {
        public CreateRegionalMetadataUS()
        { }


        /// Main interface Method
        public bool GeneratateRegionalMetadata(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {

            // Schema version 3.0
            if (TextOption.TextEquals(regDTDVersion, "ich-reg-v3_0.dtd"))
            {
                this.UpdateSchema30(docREG, regDTDVersion, request);

                return true;
            }
            // Schema version 2.0
            else if (TextOption.TextEquals(regDTDVersion, "ich-reg-v2_0.dtd"))
            {
                this.UpdateSchema20(docREG, regDTDVersion, request);

                return true;
            }
            else
            {
                // Both supported versions return true, so false is never returned; an unsupported
                // DTD is reported only by this exception.
                throw new Exception("REG Schema Version Unsupported");
            }

        }

        private bool UpdateSchema30(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            // Get values
            string contact_fax = request.GetAttributeValue("partner_contact_fax");
            string contact_phone = request.GetAttributeValue("partner_contact_phone");
            string contact_name = request.GetAttributeValue("partner_contact_name");
            string us_agent = request.GetAttributeValue("us_agent");
            string applicationType = request.GetAttributeValue("us_applicationType");
            // The application count bounds the refnum loop below; a value of 0 or less adds no
            // copies, but the refnum template is still deleted.
            int numApp = TextOption.GetIntFromText(request.GetAttributeValue("num_applicationNumer"));

            // When the parse gives null, the submission-date text is left as the template has it;
            // otherwise the local time is converted to UTC before it is written.
            DateTime? lastDateChanged = TextOption.ParseTimeStampFromStringToLocalDS(request.GetAttributeValue("fp_lastdatechanged"));
            if (lastDateChanged != null)
                lastDateChanged = lastDateChanged.Value.ToUniversalTime();



            // Assign values
            XmlNode nNode;
            nNode = docREG.SelectSingleNode("/ich-reg/applicant/applicant-contact/name");
            nNode.InnerText = contact_name;

            nNode = docREG.SelectSingleNode("/ich-reg/applicant/applicant-contact/submission-date");
            // The date is written only when the last-changed timestamp parsed; the round-trip
            // "o" format writes the UTC time with its offset.
            if (lastDateChanged != null)
                nNode.InnerText = lastDateChanged.Value.ToString("o");

            nNode = docREG.SelectSingleNode("/ich-reg/applicant/applicant-contact/telephone");
            nNode.InnerText = contact_phone;

            nNode = docREG.SelectSingleNode("/ich-reg/applicant/applicant-contact/fax");
            nNode.InnerText = contact_fax;

            nNode = docREG.SelectSingleNode("/ich-reg/submission-description/tracking-request/correspondance-data");
            XMLQuery.SetAttribute(nNode, "type", applicationType);

            nNode = docREG.SelectSingleNode("/ich-reg/submission-description/us-agent");
            XMLQuery.SetAttribute(nNode, "num", us_agent);

            // The refnum node is the template for the application list. Each pass inserts a filled
            // copy before it, so applications 0, 1 and 2 end up in that order ahead of it, and it
            // is deleted after the loop.
            nNode = docREG.SelectSingleNode("/ich-reg/submission-description/us-agent/refnum");
            for (int loop = 0; loop < numApp; loop++)
            {
                // Both key prefixes come from StringTable and get the application index appended,
                // so each application is read from its own pair of attributes.
                string appType = request.GetAttributeValue(StringTable.zd(1595450507) + loop.ToString());
                string appNumber = request.GetAttributeValue(StringTable.zd(1595450556) + loop.ToString());
                this.UpdateSchema30(nNode, appType, appNumber);
            }

            // Delete ref num
            nNode.ParentNode.RemoveChild(nNode);


            return true;
        }

        /// <summary>
        /// Writes the v2.0 fields onto single existing nodes only; unlike the v3.0 writer it adds
        /// or removes no elements, and several paths and request keys are read from StringTable.
        /// </summary>
        private bool UpdateSchema20(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            // Get values
            string newApplicationText = request.GetAttributeValue(StringTable.zd(1595450449));
            string contact_phone = request.GetAttributeValue("partner_contact_phone");
            string contact_name = request.GetAttributeValue("partner_contact_name");
            string us_agent = request.GetAttributeValue("us_agent");
            string applicationType = request.GetAttributeValue("us_applicationType");
            string newApplication = request.GetAttributeValue("us_newApplication");
            string contactText = request.GetAttributeValue(StringTable.zd(1595429512));
            string applicantText = request.GetAttributeValue(StringTable.zd(1595450484));
            string agentText = request.GetAttributeValue(StringTable.zd(1595450471));

            // Assign values
            XmlNode nNode;
            nNode = docREG.SelectSingleNode(StringTable.zd(1595437864));
            nNode.InnerText = applicantText;

            nNode = docREG.SelectSingleNode("/ich-reg/applicant/applicant-contact/name");
            nNode.InnerText = contact_name;

            nNode = docREG.SelectSingleNode(StringTable.zd(1595428074));
            nNode.InnerText = contactText;

            nNode = docREG.SelectSingleNode(StringTable.zd(1595450377));
            nNode.InnerText = contact_phone;
            XMLQuery.SetAttribute(nNode, "type", applicationType);

            nNode = docREG.SelectSingleNode("/ich-reg/submission-description/us-agent");
            nNode.InnerText = agentText;
            XMLQuery.SetAttribute(nNode, "num", us_agent);

            // New Application 
            nNode = docREG.SelectSingleNode("ich-reg/submission-description/ich-regional-information/ich-region-attr/new-application");
            nNode.InnerText = newApplicationText;
            XMLQuery.SetAttribute(nNode, "id", newApplication);


            return true;
        }

        /// <summary>
        /// Clones the given template node, sets the copy's type attribute and text, and inserts it
        /// before the template, which stays in place as the anchor for the next copy. The cast
        /// throws InvalidCastException if the node is not an element.
        /// </summary>
        private void UpdateSchema30(XmlNode docREG
            , string type
            , string applicationNumber)
        {
            XmlNode nClone = docREG.CloneNode(true);
            XmlElement e = (XmlElement)nClone;

            // Set the type value
            e.SetAttribute("type", type);

            // Set the value of the node
            nClone.InnerText = applicationNumber;

            docREG.ParentNode.InsertBefore(nClone, docREG);

        }
    }
}
