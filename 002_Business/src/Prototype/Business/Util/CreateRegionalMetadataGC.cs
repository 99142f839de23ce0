/*
 * Expands the GC part of a REG template document from flat request attributes.
 * GeneratateRegionalMetadata accepts only the v3.0 DTD and hands off to UpdateSchema30.
 * UpdateSchema30 reads gc_region_cnt regions and clones the gc-publisher-product template once per
 * region. It then clones that copy once per route of administration, fills the product clones and
 * removes the template. The regulatory types gathered there drive UpdateSchema30MetaData, which
 * clones each gc-publisher-attr per country and rewrites leaf hrefs through ReplaceMetadataValue,
 * then rewrites the remaining regional leaves and fans the global-geography leaves out per country
 * through ModifyOtherNodes. The document is changed in place, so its template nodes are used up by
 * one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using System.Xml.Serialization;
using System.Collections;


namespace Prototype.Business.Util
{
    /// Creates the GC Regional Metadata using the Request Information and the base REG
    /// document.
    public class CreateRegionalMetadataGC : IRegionalMetadata
    {
        /// Def Ctor
        public CreateRegionalMetadataGC()
        {
        }

        /// Main interface method to generate the Regional Metadata for GC
        /// REG Template document
        /// DTD version
        /// The submit request data
        /// Returns true if REG has been successfully updated
        public bool GeneratateRegionalMetadata(XmlDocument docREG, string regDTDVersion, RequestReader request)
        {
            // Any DTD other than v3.0 throws, so this method never returns false; callers see
            // either true or an exception.
            if (TextOption.TextEquals(regDTDVersion, "ich-reg-v3_0.dtd"))
            {
                UpdateSchema30(docREG, regDTDVersion, request);
            }
            else
            {
                throw new Exception("REG Schema Version Unsupported");
            }
            return true;
        }


        /// <summary>
        /// Region attributes are named gc_region_&lt;n&gt;_..., and route attributes add the route
        /// index as well, e.g. gc_region_0_1_strength for region 0, route 1.
        /// </summary>
        private bool UpdateSchema30(
            XmlDocument docREG
            , string regDDTVersion
            , RequestReader request)
        {

            // Holds each region's regulatoryType in request order; this list later decides how
            // many copies of each metadata template are made and which country code each copy
            // gets.
            List<string> regionsToAdd = new List<string>(); 

            // Get the total regions
            int count = Int32.Parse(request.GetAttributeValue("gc_region_cnt"));

            // Cache the template region
            XmlNode tmplRegion = XMLQuery.XSelectSingleNode(docREG
                , "/ich-reg/ich-region-metadata/regional-information/gc-regional-attr/gc-publisher-product");


            // Now loop thru all the regions and create the
            //  region tags from the template
            for (int loop = 0; loop < count; loop++)
            {
                // Int32.Parse above throws on a missing or non-numeric gc_region_cnt. A count of 0
                // skips this loop, yet the template is still removed afterwards and the metadata
                // templates are removed without replacements. The prefix for the third region is
                // gc_region_2_.
                string attribStart = "gc_region_" + loop.ToString() + "_";

                // The regulatory type doubles as the country code: it goes into the countryCode
                // attribute here and into the hrefs later.
                string reg = request.GetAttributeValue(attribStart + "regulatoryType");

                regionsToAdd.Add(reg);

                // Clone the template
                XmlNode newRegion = tmplRegion.CloneNode(true);

                // Set the attributes
                XMLQuery.SetAttribute(newRegion, "countryCode", reg);

                // Finally, add this node to the XML
                tmplRegion.ParentNode.AppendChild(newRegion);


                // These region-level values are shared by every product clone made for this
                // region; manufacturingsite fills three elements and inn fills two.
                string inn = request.GetAttributeValue(attribStart + "productinn");
                string manufacturingsite = request.GetAttributeValue(attribStart + "productmanufacturingsite");
                string packtype = request.GetAttributeValue(attribStart + "productpacktype");
                string packsize = request.GetAttributeValue(attribStart + "productpacksize");
                string caution = request.GetAttributeValue(attribStart + "caution");

                string numAdmin = request.GetAttributeValue(attribStart + "numRoutesOfAdmin");
                // Int32.Parse throws if numRoutesOfAdmin is missing or not a number; with 0 routes
                // the region gets only its countryCode-stamped clone and no product clones.
                int numberOfRoutes = Int32.Parse(numAdmin);

                // The five lists stay index-aligned: entry r of each holds route r's value, which
                // the selection loop below relies on when it picks an index.
                ArrayList alRouteOfAdmin = new ArrayList();
                ArrayList alDosageForm = new ArrayList();
                ArrayList alMktAuthHolder = new ArrayList();
                ArrayList alMktAuth = new ArrayList();
                ArrayList alStrength = new ArrayList();
                for (int inner = 0; inner < numberOfRoutes; inner++)
                {
                    string routeStart = attribStart + inner.ToString();

                    alRouteOfAdmin.Add(request.GetAttributeValue(routeStart + "_routeadmin"));
                    alDosageForm.Add(request.GetAttributeValue(routeStart + "_dosageform"));
                    alMktAuthHolder.Add(request.GetAttributeValue(routeStart + "_mktauthholder"));
                    alMktAuth.Add(request.GetAttributeValue(routeStart + "_mktauthnum"));
                    alStrength.Add(request.GetAttributeValue(routeStart + "_strength"));
                }

                // One product clone per route is made from newRegion rather than the template, so
                // each inherits the countryCode set above along with the template's child
                // elements.
                for (int inner = 0; inner < numberOfRoutes; inner++)
                {
                    StringBuilder routeAdminSB = new StringBuilder();
                    StringBuilder dosageFormSB = new StringBuilder();
                    StringBuilder mktAuthHoldrSB = new StringBuilder();
                    StringBuilder mktAuthSB = new StringBuilder();
                    StringBuilder strengthSB = new StringBuilder();

                    // Each product gets the values of its own route; with routes A, B and C, the
                    // product for B is written with "B".
                    for (int mktProdCnt = 0; mktProdCnt < numberOfRoutes; mktProdCnt++)
                    {
                        if (mktProdCnt == inner)
                        {
                            routeAdminSB.Append((string)alRouteOfAdmin[mktProdCnt] + ", ");
                            dosageFormSB.Append((string)alDosageForm[mktProdCnt] + ", ");
                            mktAuthHoldrSB.Append((string)alMktAuthHolder[mktProdCnt] + ", ");
                            mktAuthSB.Append((string)alMktAuth[mktProdCnt] + ", ");
                            strengthSB.Append((string)alStrength[mktProdCnt] + ", ");
                        }
                    }

                    // The trailing ", " is cut off; with no route appended every joined value is
                    // empty.
                    string routeAdmin = routeAdminSB.Length >= 2 ? routeAdminSB.ToString().Substring(0, routeAdminSB.Length - 2) : string.Empty;
                    string dosageForm = dosageFormSB.Length >= 2 ? dosageFormSB.ToString().Substring(0, dosageFormSB.Length - 2) : string.Empty;
                    string mktAuthHoldr = mktAuthHoldrSB.Length >= 2 ? mktAuthHoldrSB.ToString().Substring(0, mktAuthHoldrSB.Length - 2) : string.Empty;
                    string mktAuth = mktAuthSB.Length >= 2 ? mktAuthSB.ToString().Substring(0, mktAuthSB.Length - 2) : string.Empty;
                    string strength = strengthSB.Length >= 2 ? strengthSB.ToString().Substring(0, strengthSB.Length - 2) : string.Empty;

                    // Clone the template
                    XmlNode newProduct = newRegion.CloneNode(true);

                    // Each child is looked up on the fresh clone; the assignments below use every
                    // result without a null check, so the template is expected to carry all of
                    // these elements.
                    XmlNode codeName = XMLQuery.GetSingleChild(newProduct, "codename");
                    XmlNode codeNameStructured = XMLQuery.GetSingleChild(newProduct, "codename-structured");
                    XmlNode prodManufacturingsite = XMLQuery.GetSingleChild(newProduct, "localproductdescription");
                    XmlNode prodProductPackType = XMLQuery.GetSingleChild(newProduct, "mahpackdescription");
                    XmlNode prodProductPackSize = XMLQuery.GetSingleChild(newProduct, "mahpacksize");
                    XmlNode prodCaution = XMLQuery.GetSingleChild(newProduct, "caution");

                    XmlNode prodProName = XMLQuery.GetSingleChild(newProduct, "pronameelements");
                    XmlNode prodGenericName = XMLQuery.GetSingleChild(newProduct, "genericname");

                    XmlNode prodRouteOfAdmin = XMLQuery.GetSingleChild(newProduct, "routeofadministration");
                    XmlNode prodDoseageForm = XMLQuery.GetSingleChild(newProduct, "doseageform");

                    XmlNode prodMAH = XMLQuery.GetSingleChild(newProduct, "marketingauthorisationholder-m");
                    XmlNode prodMarketingAuthority = XMLQuery.GetSingleChild(newProduct, "marketingauthority");

                    XmlNode prodStrength = XMLQuery.GetSingleChild(newProduct, "strength");

                    prodMarketingAuthority.InnerText = mktAuth;
                    prodRouteOfAdmin.InnerText = routeAdmin;
                    prodDoseageForm.InnerText = dosageForm;
                    prodMAH.InnerText = mktAuthHoldr;
                    prodStrength.InnerText = strength;
                    codeName.InnerText = inn;
                    codeNameStructured.InnerText = manufacturingsite;
                    prodProName.InnerText = manufacturingsite;
                    prodGenericName.InnerText = inn;
                    prodManufacturingsite.InnerText = manufacturingsite;
                    prodProductPackType.InnerText = packtype;
                    prodProductPackSize.InnerText = packsize;
                    prodCaution.InnerText = caution;

                    // Finally, add this node to the XML
                    tmplRegion.ParentNode.AppendChild(newProduct);
                }
            }

            // The template is removed only after the loop because every clone is appended through
            // tmplRegion.ParentNode, which is null once the node is detached; newRegion and the
            // product clones remain as its replacements.
            tmplRegion.ParentNode.RemoveChild(tmplRegion);

            // Runs after the region loop so that regionsToAdd already holds every country code, in
            // request order, before the metadata templates are multiplied.
            UpdateSchema30MetaData(docREG, regionsToAdd);

            return true;
        }

        private void UpdateSchema30MetaData(XmlDocument docREG, string regElement, string count)
        {

            // Cache the template file
            XmlNode nodeTemplate = XMLQuery.XSelectSingleNode(docREG, regElement);

            XmlNode nodeMainline = nodeTemplate.CloneNode(true);

            XmlElement elementMainline = (XmlElement)nodeMainline;             

            nodeMainline.InnerText = count;

            nodeTemplate.ParentNode.InsertBefore(nodeMainline, nodeTemplate);

            nodeTemplate.ParentNode.RemoveChild(nodeTemplate);

        }

        /// <summary>
        /// Replaces each gc-publisher-attr template with one clone per country, then adjusts leaf
        /// hrefs in the ich-region-metadata part. With regions A and B and one template, the parent
        /// gains an A clone and a B clone after its other children, and the template is removed.
        /// </summary>
        private void UpdateSchema30MetaData(XmlDocument docREG
            , List<string> regsToAdd)
        {
            // Cache the template for each prod
            XmlNodeList nlRegion = XMLQuery.XSelectNodes(docREG, "/ich-reg/ich-region-metadata/regional-information/gc-regional-attr/gc-publisher-attr");

            // Traverse the templare nodes.  For each template, add new prod info
            //  then remove the prod node
            for (int loop = 0; loop < nlRegion.Count; loop++)
            {

                // Cache the test n get the parent.  We need the parent to replicate the node
                XmlNode nRegion = nlRegion[loop];
                // The parent is cached before any clone is appended because it is needed for the
                // final RemoveChild of the template.
                XmlNode pRegion = nRegion.ParentNode;

                for (int inner = 0; inner < regsToAdd.Count; inner++)
                {
                    string nextCountry = regsToAdd[inner];

                    XmlNode nClone = nRegion.CloneNode(true);

                    // First we set the country id
                    XMLQuery.SetAttribute(nClone, "countryCode", nextCountry);

                    // Get teh marketed product info and replace the holder elements
                    List<XmlNode> reg = new List<XmlNode>();
                    // The gc-publisher nodes are gathered from the clone, not the template. Each
                    // country's hrefs are therefore rewritten separately, and the template keeps
                    // its placeholders for the next clone.
                    XMLQuery.TraverseGetResults(nClone, reg, "gc-publisher");

                    ReplaceMetadataValue(reg, nextCountry);

                    // Finally, append this prod to the int holder
                    pRegion.AppendChild(nClone);
                }

                // Finally remove the prod node
                pRegion.RemoveChild(nRegion);
            }


            // Now process all other nodes
            List<XmlNode> otherTemplateList = new List<XmlNode>();
            List<XmlNode> otherList = new List<XmlNode>();
            // This search runs after the gc-publisher-attr clones were appended and the templates
            // removed, so it sees the document as that first pass left it.
            XMLQuery.TraverseGetResults(docREG.DocumentElement, otherList, "ich-region-metadata");

            for (int loop = 0; loop < otherList.Count; loop++)
            {
                XmlNode n = otherList[loop];

                // Get the node name
                string nodeName = XMLQuery.GetEctdLeafHref(n);

               

                // Hrefs containing geography/global are only collected here and are expanded per
                // country after the loop, in ModifyOtherNodes.
                if (nodeName.Contains("geography/global"))
                {
                    otherTemplateList.Add(n);
                }

                // Both checks run on every node, so one href can be both collected and rewritten.
                // The rewrite fills <region> and drops any ./<ich-region-attr/> segment. For
                // example, "./gc-regional-information/<region>.xml" becomes
                // "./gc-regional-information/gc-regional-information.xml".
                if (nodeName.Contains("./gc-regional-information"))
                {
                    nodeName = nodeName.Replace("<region>", "gc-regional-information");
                    nodeName = nodeName.Replace("./<ich-region-attr/>", string.Empty);
                    XMLQuery.SetEctdLeafHref(n, nodeName);
                }

            }

            // Traverse the templare nodes.  For each template, add new met info
            //  then remove the prod node
            ModifyOtherNodes(otherTemplateList, regsToAdd);


        }

        /// <summary>
        /// Rewrites the leaf href of each given node for one country, and the order of the
        /// replacements matters. &lt;ich-region-attr/&gt; is first renamed to
        /// &lt;gc-regional-information/&gt;, so a ./&lt;ich-region-attr/&gt; segment then matches
        /// the third replacement and disappears. With country " AB ",
        /// "x/&lt;country&gt;/./&lt;ich-region-attr/&gt;y" becomes "x/ab/y".
        /// </summary>
        private void ReplaceMetadataValue(List<XmlNode> list, string replacementValue)
        {
            for (int loop = 0; loop < list.Count; loop++)
            {
                XmlNode node = list[loop];

                // Get the namespace
                string href = XMLQuery.GetEctdLeafHref(node);
                href = href.Replace("<country>", replacementValue.ToLower().Trim());
                href = href.Replace("<ich-region-attr/>", "<gc-regional-information/>");
                href = href.Replace("./<gc-regional-information/>", string.Empty);
                XMLQuery.SetEctdLeafHref(node, href);

            }

        }



        /// <summary>
        /// Fans each template leaf out into one clone per country, with &lt;country&gt; in its href
        /// replaced by the lowercased, trimmed code. The clones are appended to the template's
        /// parent and the template is then removed, so with an empty country list the template
        /// simply disappears.
        /// </summary>
        private void ModifyOtherNodes(List<XmlNode> list, List<string> regsToAdd)
        {
            for (int loop = 0; loop < list.Count; loop++)
            {
                XmlNode n = list[loop];
                XmlNode nParent = n.ParentNode;

                for (int inner = 0; inner < regsToAdd.Count; inner++)
                {
                    string nextCountry = regsToAdd[inner];

                    XmlNode nClone = n.CloneNode(true);

                    // Get the namespace
                    string href = XMLQuery.GetEctdLeafHref(nClone);
                    href = href.Replace("<country>", nextCountry.ToLower().Trim());
                    XMLQuery.SetEctdLeafHref(nClone, href);

                    // Finally, append this prod to the int holder
                    nParent.AppendChild(nClone);
                }


                nParent.RemoveChild(n);

            }
        }
    }
}
