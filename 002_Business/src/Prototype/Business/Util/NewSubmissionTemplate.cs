/*
 * Builds a new submission sequence in a temp work folder from an ICH backbone document and a
 * regional document, both loaded through TemplateManager. CreateNewSubmissionSequence first has
 * FillICHDocument expand cloned template nodes for each product, substance, indication,
 * manufacturer and excipient read from the request. It then sets the regional leaf and hands the
 * regional document to the IRegionalMetadata object chosen by RegionalMetadataFactory. Last, it
 * stamps identifiers, writes and validates both files, and checks the sequence folder. The Add*
 * helpers share one pattern: deep-clone a template node, set its attributes, substitute
 * placeholders in leaf titles and hrefs, and insert the clone next to the template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Logger;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Util
{
    public class NewSubmissionTemplate
    {
        /// <summary>
        /// Created once per instance and shared by both methods that log errors.
        /// </summary>
        private AuditLogger _Logger = null;

        public NewSubmissionTemplate()
        {
            // The logger name comes from the runtime type, so a derived class logs under its own
            // name.
            _Logger = new AuditLogger(GetType().ToString());
        }

        /// <summary>
        /// Returns true only when every step finishes and all checks pass. Any exception, including
        /// one rethrown from FillICHDocument, is logged with the session user name, turned into a
        /// failure status, and reported as false.
        /// </summary>
        public bool CreateNewSubmissionSequence(RequestReader request, PBSubmissionRecord submission)
        {
            TemplateManager templateManager = new TemplateManager(request);

            try
            {
                string workFolderName = request.GetAttributeValue(StringTable.zd(1595419385));
                string ichVersion = request.GetAttributeValue(StringTable.zd(1595419245));
                string regionalVersion = request.GetAttributeValue(StringTable.zd(1595419167));

                string ichDefaultFolder;
                string regionalDefaultFolder;
                string regionalFileName;

                // The default folders returned here are used later to find the support folders
                // copied into the work folder. regionalFileName is the relative path under which
                // the regional document is saved.
                XmlDocument ichDocument = templateManager.GetICHDefaultDocument(ichVersion, out ichDefaultFolder);
                XmlDocument ichTemplate = templateManager.GetICHTemplateDocument(ichVersion);
                XmlDocument regionalDocument = templateManager.GetRegionalDefaultDocument(submission.Application.Region, regionalVersion, out regionalDefaultFolder, out regionalFileName);

                // FillICHDocument changes ichDocument in place and rethrows on error, so a failure
                // here skips every later step.
                FillICHDocument(ichDocument, ichTemplate, request);
                SetRegionalLeaf(ichDocument, submission.Application.Region);

                IRegionalMetadata regionalMetadata = RegionalMetadataFactory.GetImplementationObject(submission.Application.Region, regionalVersion);
                // When generation reports false, this method returns false without setting a
                // failure status of its own.
                bool generated = regionalMetadata.GeneratateRegionalMetadata(regionalDocument, regionalVersion, request);

                if (!generated)
                {
                    return false;
                }

                // This runs after the filling step because CloneNode copies attributes. Every
                // cloned node would otherwise carry the template's identifier; restamping gives
                // each matched node its own value.
                XmlNodeList nodes = ichDocument.SelectNodes(StringTable.zd(1595423886));
                for (int i = 0; i < nodes.Count; i++)
                {
                    XMLQuery.SetAttribute(nodes[i], StringTable.zd(1595418605), TextOption.Get34BitGUID());
                }

                // The regional document gets the same restamping, but through
                // XMLQuery.XSelectNodes rather than XmlDocument.SelectNodes.
                nodes = XMLQuery.XSelectNodes(regionalDocument, StringTable.zd(1595423886));
                for (int i = 0; i < nodes.Count; i++)
                {
                    XMLQuery.SetAttribute(nodes[i], StringTable.zd(1595418605), TextOption.Get34BitGUID());
                }

                string tempFolder = ConfigUtil.TempFolder;
                // The work folder name comes from the request, so the combined path is checked
                // before anything is created. A name that resolves outside the temp folder raises
                // ArgumentException, which the catch below turns into a failure status.
                string workFolder = PathOptions.Combine(tempFolder, workFolderName);

                if (!PathOptions.IsInsideFolder(tempFolder, workFolder))
                {
                    throw new ArgumentException("The work folder must be located inside the temp folder.");
                }

                FileSystemOptions.CreateFolder(workFolder);

                // Support folders are taken from the same subfolder name under each default
                // folder; the regional one is copied first, then the ICH one.
                string regionalSupportFolder = PathOptions.Combine(regionalDefaultFolder, StringTable.zd(1595418954));
                string ichSupportFolder = PathOptions.Combine(ichDefaultFolder, StringTable.zd(1595418954));
                FileSystemOptions.CopyFolder(workFolder, regionalSupportFolder);
                FileSystemOptions.CopyFolder(workFolder, ichSupportFolder);

                // The ICH document always gets the same file name. The regional file name may
                // contain subfolders, so its parent folder is created first, because
                // XmlDocument.Save does not create missing directories.
                string ichFilePath = PathOptions.Combine(workFolder, StringTable.zd(1595419090));
                string regionalFilePath = PathOptions.Combine(workFolder, regionalFileName);
                string regionalFolder = PathOptions.GetFolderPath(regionalFilePath);
                FileSystemOptions.CreateFolder(regionalFolder);

                ichDocument.Save(ichFilePath);
                regionalDocument.Save(regionalFilePath);

                // The ICH file is always checked against its DTD. The regional file is checked
                // against a schema when the document declares one, and against its DTD otherwise.
                XMLValidator ichValidator = new XMLValidator();
                bool ichValid = ichValidator.ValidateXMLConfirmsToDTD(ichFilePath);

                XMLValidator regionalValidator = new XMLValidator();
                bool regionalValid = false;

                if (XMLQuery.IsSchemaUsed(regionalDocument))
                {
                    regionalValid = regionalValidator.ValidateXMLConfirmsToSchema(regionalFilePath);
                }
                else
                {
                    regionalValid = regionalValidator.ValidateXMLConfirmsToDTD(regionalFilePath);
                }

                // This check runs after both files are written and validated, and it is reported
                // first. When the sequence folder already exists, that failure hides any
                // validation result.
                if (FileSystemOptions.VerifyFolderExists(submission.SequenceFolderPath))
                {
                    request.Response.SetStatusAsFailure(StringTable.zd(1595409635), StringTable.zd(1595409540), string.Empty);
                    return false;
                }

                // Failures are reported in a fixed order: existing sequence folder, then invalid
                // ICH file, then invalid regional file. Only the first one found is reported.
                if (!ichValid)
                {
                    request.Response.SetStatusAsFailure(StringTable.zd(1595449659), StringTable.zd(1595450079), string.Empty);
                    return false;
                }

                if (!regionalValid)
                {
                    request.Response.SetStatusAsFailure(StringTable.zd(1595449996), StringTable.zd(1595449936), string.Empty);
                    return false;
                }

                // Reached only when every check has passed.
                FileSystemOptions.CopyFolder(submission.ApplicationFolderPath, workFolder);
            }
            catch (Exception ex)
            {
                _Logger.Error(StringTable.zd(1595409714), request.session.UserName, ex.ToString());
                // FillICHDocument sets this same failure status before rethrowing, so on that path
                // the status is set twice with the same values.
                request.Response.SetStatusAsFailure(StringTable.zd(1595411202), StringTable.zd(1595411236), string.Empty);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Exceptions here are logged, a failure status is set, and they are rethrown, so the
        /// caller stops instead of carrying on with a partially filled document.
        /// </summary>
        private void FillICHDocument(XmlDocument document, XmlDocument template, RequestReader request)
        {
            // Counts are parsed outside the try block, so a parse exception here is not logged by
            // this method and reaches the caller's catch instead. A count of zero or less makes
            // the matching loop run no times; indexed attributes are numbered from 0.
            int productCount = TextOption.GetIntFromText(request.GetAttributeValue(StringTable.zd(1595409413)));
            int substanceCount = TextOption.GetIntFromText(request.GetAttributeValue(StringTable.zd(1595409466)));
            int indicationCount = TextOption.GetIntFromText(request.GetAttributeValue(StringTable.zd(1595409448)));
            int excipientCount = TextOption.GetIntFromText(request.GetAttributeValue(StringTable.zd(1595409880)));

            try
            {
                // Manufacturers are grouped by a lower-cased, trimmed key, so "Acme " and "acme"
                // share one group. The list keeps the spelling seen first. The three dictionaries
                // always gain keys together, so the later lookup by key cannot miss.
                List<string> manufacturers = new List<string>();
                Dictionary<string, List<string>> productNamesByManufacturer = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> dosageFormsByManufacturer = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> substancesByManufacturer = new Dictionary<string, List<string>>();

                // The first pass collects product names and dosage forms for each manufacturer;
                // substance lists are only created here.
                for (int i = 0; i < productCount; i++)
                {
                    string productName = request.GetAttributeValue(StringTable.zd(1595409890) + i.ToString());
                    string dosageForm = request.GetAttributeValue(StringTable.zd(1595409902) + i.ToString());
                    string manufacturer = request.GetAttributeValue(StringTable.zd(1595409816) + i.ToString());
                    string key = manufacturer.ToLower().Trim();

                    List<string> productNames = null;
                    List<string> dosageForms = null;
                    List<string> substances = null;

                    if (productNamesByManufacturer.ContainsKey(key))
                    {
                        productNames = productNamesByManufacturer[key];
                        dosageForms = dosageFormsByManufacturer[key];
                        substances = substancesByManufacturer[key];
                    }
                    else
                    {
                        productNames = new List<string>();
                        dosageForms = new List<string>();
                        substances = new List<string>();
                        productNamesByManufacturer.Add(key, productNames);
                        dosageFormsByManufacturer.Add(key, dosageForms);
                        substancesByManufacturer.Add(key, substances);
                        manufacturers.Add(manufacturer);
                    }

                    productNames.Add(productName);
                    dosageForms.Add(dosageForm);
                }

                // A manufacturer that appears only on substances ends up with empty product and
                // dosage-form lists.
                for (int i = 0; i < substanceCount; i++)
                {
                    string substanceName = request.GetAttributeValue(StringTable.zd(1595409838) + i.ToString());
                    string manufacturer = request.GetAttributeValue(StringTable.zd(1595409749) + i.ToString());
                    string key = manufacturer.ToLower().Trim();

                    List<string> productNames = null;
                    List<string> dosageForms = null;
                    List<string> substances = null;

                    if (productNamesByManufacturer.ContainsKey(key))
                    {
                        productNames = productNamesByManufacturer[key];
                        dosageForms = dosageFormsByManufacturer[key];
                        substances = substancesByManufacturer[key];
                    }
                    else
                    {
                        productNames = new List<string>();
                        dosageForms = new List<string>();
                        substances = new List<string>();
                        productNamesByManufacturer.Add(key, productNames);
                        dosageFormsByManufacturer.Add(key, dosageForms);
                        substancesByManufacturer.Add(key, substances);
                        manufacturers.Add(manufacturer);
                    }

                    substances.Add(substanceName);
                }

                // Every template node must be present in the document. A missing one leads to a
                // null dereference below, which the catch logs and rethrows.
                XmlNode summarySubstanceTemplate = document.SelectSingleNode(StringTable.zd(1595451321));
                XmlNode qualitySubstanceTemplate = document.SelectSingleNode(StringTable.zd(1595451227));
                XmlNode summaryIndicationTemplate = document.SelectSingleNode(StringTable.zd(1595451253));
                XmlNode studyIndicationTemplate = document.SelectSingleNode(StringTable.zd(1595451137));
                XmlNode summaryProductTemplate = document.SelectSingleNode(StringTable.zd(1595449563));
                XmlNode qualityProductTemplate = document.SelectSingleNode(StringTable.zd(1595449591));
                XmlNode firstManufacturerTemplate = document.SelectSingleNode(StringTable.zd(1595449491));
                XmlNode secondManufacturerTemplate = document.SelectSingleNode(StringTable.zd(1595449529));
                XmlNode excipientLeafTemplate = document.SelectSingleNode(StringTable.zd(1595449456));

                // Next siblings are captured before any insertion. Clones then go after the
                // template and after earlier clones, in request order. Example: template T
                // followed by N, with products P0 and P1, gives T, P0, P1, N. A null sibling makes
                // InsertBefore append at the end.
                XmlNode summaryProductNext = summaryProductTemplate.NextSibling;
                XmlNode qualityProductNext = qualityProductTemplate.NextSibling;

                for (int i = 0; i < productCount; i++)
                {
                    string productName = request.GetAttributeValue(StringTable.zd(1595409890) + i.ToString());
                    string dosageForm = request.GetAttributeValue(StringTable.zd(1595409902) + i.ToString());
                    string manufacturer = request.GetAttributeValue(StringTable.zd(1595409816) + i.ToString());
                    string productFolder = request.GetAttributeValue(StringTable.zd(1595409803) + i.ToString());
                    string productExcipients = request.GetAttributeValue(StringTable.zd(1595409849) + i.ToString());

                    // Emptiness is tested on the raw value, before it is wrapped in delimiters.
                    bool hasExcipients = productExcipients.Trim().Length > 0;
                    // The product's excipient list and each excipient name are lower-cased,
                    // trimmed and wrapped in the same delimiter string. Contains therefore matches
                    // case-insensitively and only where the delimiter surrounds the name inside
                    // the list.
                    productExcipients = StringTable.zd(1595420121) + productExcipients.ToLower().Trim() + StringTable.zd(1595420121);

                    AddProductNode(summaryProductTemplate, productName, dosageForm, manufacturer, productFolder, summaryProductNext);
                    // Only the quality-section clone is returned and used. Its nested excipient
                    // template is filled; the summary clone keeps its template structure
                    // untouched.
                    XmlNode productNode = AddProductNode(qualityProductTemplate, productName, dosageForm, manufacturer, productFolder, qualityProductNext);
                    XmlNode excipientTemplate = productNode.SelectSingleNode(StringTable.zd(1595432837));

                    if (hasExcipients)
                    {
                        // The sibling is captured before inserting, so matching excipients keep
                        // request order after the nested template.
                        XmlNode excipientNext = excipientTemplate.NextSibling;

                        for (int j = 0; j < excipientCount; j++)
                        {
                            string excipientName = request.GetAttributeValue(StringTable.zd(1595409680) + j.ToString());
                            string excipientFolder = request.GetAttributeValue(StringTable.zd(1595409692) + j.ToString());
                            string excipientKey = StringTable.zd(1595420121) + excipientName.ToLower().Trim() + StringTable.zd(1595420121);

                            if (productExcipients.Contains(excipientKey))
                            {
                                AddExcipientNode(excipientTemplate, excipientName, excipientFolder, excipientNext);
                            }
                        }
                    }

                    // The nested excipient template is removed from every product clone. A product
                    // with no matching excipients ends up with no excipient entries.
                    excipientTemplate.ParentNode.RemoveChild(excipientTemplate);
                }

                // Substance clones are inserted before the product templates, not before their own
                // templates' next siblings. Each product template must share a parent with its
                // substance template, or InsertBefore throws. Once the product templates are
                // removed, substances sit directly before the product clones.
                for (int i = 0; i < substanceCount; i++)
                {
                    string substanceName = request.GetAttributeValue(StringTable.zd(1595409838) + i.ToString());
                    string manufacturer = request.GetAttributeValue(StringTable.zd(1595409749) + i.ToString());
                    string substanceFolder = request.GetAttributeValue(StringTable.zd(1595409735) + i.ToString());

                    AddSubstanceNode(summarySubstanceTemplate, substanceName, manufacturer, substanceFolder, summaryProductTemplate);
                    AddSubstanceNode(qualitySubstanceTemplate, substanceName, manufacturer, substanceFolder, qualityProductTemplate);
                }

                XmlNode summaryIndicationNext = summaryIndicationTemplate.NextSibling;
                XmlNode studyIndicationNext = studyIndicationTemplate.NextSibling;

                for (int i = 0; i < indicationCount; i++)
                {
                    string indication = request.GetAttributeValue(StringTable.zd(1595409780) + i.ToString());
                    string indicationFolder = request.GetAttributeValue(StringTable.zd(1595409763) + i.ToString());

                    AddIndicationNode(summaryIndicationTemplate, indication, indicationFolder, summaryIndicationNext);
                    AddIndicationNode(studyIndicationTemplate, indication, indicationFolder, studyIndicationNext);
                }

                // The list is sorted with the default culture-sensitive string comparison, using
                // the spelling first seen for each manufacturer.
                manufacturers.Sort();

                XmlNode firstManufacturerNext = firstManufacturerTemplate.NextSibling;
                XmlNode secondManufacturerNext = secondManufacturerTemplate.NextSibling;

                for (int i = 0; i < manufacturers.Count; i++)
                {
                    string manufacturer = manufacturers[i];
                    string key = manufacturer.ToLower().Trim();

                    List<string> productNames = productNamesByManufacturer[key];
                    List<string> dosageForms = dosageFormsByManufacturer[key];
                    List<string> substances = substancesByManufacturer[key];

                    string allProductNames = TextOption.GetAllText(productNames, StringTable.zd(1595420148), true);
                    string allDosageForms = TextOption.GetAllText(dosageForms, StringTable.zd(1595420148), true);
                    string allSubstances = TextOption.GetAllText(substances, StringTable.zd(1595420148), true);
                    // The folder is the manufacturer name lower-cased but not trimmed, whereas the
                    // grouping key is trimmed.
                    string manufacturerFolder = manufacturer.ToLower();

                    AddManufacturerNode(firstManufacturerTemplate, manufacturer, manufacturerFolder, allProductNames, allDosageForms, allSubstances, firstManufacturerNext);
                    AddManufacturerNode(secondManufacturerTemplate, manufacturer, manufacturerFolder, allProductNames, allDosageForms, allSubstances, secondManufacturerNext);
                }

                // One excipient leaf is appended per excipient, independent of which products
                // reference it.
                for (int i = 0; i < excipientCount; i++)
                {
                    string excipientName = request.GetAttributeValue(StringTable.zd(1595409680) + i.ToString());
                    string excipientFolder = request.GetAttributeValue(StringTable.zd(1595409692) + i.ToString());

                    AddExcipientLeaf(excipientLeafTemplate, excipientName, excipientFolder);
                }

                // Templates are removed only after all loops, because they serve as clone sources
                // and as insertion anchors. Substances, for example, are inserted before the
                // product templates.
                summaryIndicationTemplate.ParentNode.RemoveChild(summaryIndicationTemplate);
                studyIndicationTemplate.ParentNode.RemoveChild(studyIndicationTemplate);
                summarySubstanceTemplate.ParentNode.RemoveChild(summarySubstanceTemplate);
                qualitySubstanceTemplate.ParentNode.RemoveChild(qualitySubstanceTemplate);
                summaryProductTemplate.ParentNode.RemoveChild(summaryProductTemplate);
                qualityProductTemplate.ParentNode.RemoveChild(qualityProductTemplate);
                firstManufacturerTemplate.ParentNode.RemoveChild(firstManufacturerTemplate);
                secondManufacturerTemplate.ParentNode.RemoveChild(secondManufacturerTemplate);
                excipientLeafTemplate.ParentNode.RemoveChild(excipientLeafTemplate);
            }
            catch (Exception ex)
            {
                _Logger.Error(StringTable.zd(1595449866), request.session.UserName, ex.ToString());
                request.Response.SetStatusAsFailure(StringTable.zd(1595411202), StringTable.zd(1595411236), string.Empty);
                throw;
            }
        }

        /// <summary>
        /// Fills in one substance clone. The manufacturer placeholder in a title is replaced only
        /// when that title also contains the substance placeholder. In hrefs, only the combined
        /// "substance placeholder + separator + manufacturer placeholder" sequence is replaced as a
        /// whole by the folder value.
        /// </summary>
        private void AddSubstanceNode(XmlNode template, string substanceName, string manufacturer, string folder, XmlNode insertBefore)
        {
            XmlNode node = template.CloneNode(true);
            XmlElement element = (XmlElement)node;
            element.SetAttribute(StringTable.zd(1595432627), substanceName);
            element.SetAttribute(StringTable.zd(1595432698), manufacturer);

            string substancePlaceholder = StringTable.zd(1595449375);
            string manufacturerPlaceholder = StringTable.zd(1595449357);
            string folderPlaceholder = substancePlaceholder + StringTable.zd(1595422785) + manufacturerPlaceholder;

            XmlNodeList leaves = node.SelectNodes(StringTable.zd(1595452064));

            for (int i = 0; i < leaves.Count; i++)
            {
                XmlNode leaf = leaves[i];
                string title = XMLQuery.GetEctdLeafTitle(leaf);
                string href = XMLQuery.GetEctdLeafHref(leaf);

                if (title.Contains(substancePlaceholder))
                {
                    title = title.Replace(substancePlaceholder, substanceName);
                    title = title.Replace(manufacturerPlaceholder, manufacturer);
                    XMLQuery.SetEctdLeafTitle(leaf, title);
                }

                if (href.Contains(folderPlaceholder))
                {
                    href = href.Replace(folderPlaceholder, folder);
                    XMLQuery.SetAttribute(leaf, StringTable.zd(1595419048), href);
                }
            }

            // The clone goes into the template's parent; insertBefore must be a child of that
            // parent or null.
            template.ParentNode.InsertBefore(node, insertBefore);
        }

        /// <summary>
        /// One placeholder serves both purposes: it becomes the indication text in titles and the
        /// folder value in hrefs.
        /// </summary>
        private void AddIndicationNode(XmlNode template, string indication, string folder, XmlNode insertBefore)
        {
            XmlNode node = template.CloneNode(true);
            XmlElement element = (XmlElement)node;
            element.SetAttribute(StringTable.zd(1595432462), indication);

            string placeholder = StringTable.zd(1595449382);
            XmlNodeList leaves = node.SelectNodes(StringTable.zd(1595452064));

            for (int i = 0; i < leaves.Count; i++)
            {
                XmlNode leaf = leaves[i];
                string title = XMLQuery.GetEctdLeafTitle(leaf);
                string href = XMLQuery.GetEctdLeafHref(leaf);

                if (title.Contains(placeholder))
                {
                    title = title.Replace(placeholder, indication);
                    XMLQuery.SetEctdLeafTitle(leaf, title);
                }

                if (href.Contains(placeholder))
                {
                    href = href.Replace(placeholder, folder);
                    XMLQuery.SetAttribute(leaf, StringTable.zd(1595419048), href);
                }
            }

            template.ParentNode.InsertBefore(node, insertBefore);
        }

        /// <summary>
        /// Returns the inserted clone so the caller can reach its nested excipient template.
        /// </summary>
        private XmlNode AddProductNode(XmlNode template, string productName, string dosageForm, string manufacturer, string folder, XmlNode insertBefore)
        {
            XmlNode node = template.CloneNode(true);
            XmlElement element = (XmlElement)node;
            element.SetAttribute(StringTable.zd(1595427213), productName);
            element.SetAttribute(StringTable.zd(1595432666), dosageForm);
            element.SetAttribute(StringTable.zd(1595432698), manufacturer);

            string productPlaceholder = StringTable.zd(1595449813);
            string dosageFormPlaceholder = StringTable.zd(1595449806);
            string manufacturerPlaceholder = StringTable.zd(1595449357);
            // Two href forms are supported: product+dosage+manufacturer and product+dosage. The
            // full form must be replaced first because the short form is its prefix. In reverse
            // order, an href of P·D·M would become folder·M, leaving the separator and
            // manufacturer placeholder behind.
            string fullFolderPlaceholder = productPlaceholder + StringTable.zd(1595422785) + dosageFormPlaceholder + StringTable.zd(1595422785) + manufacturerPlaceholder;
            string shortFolderPlaceholder = productPlaceholder + StringTable.zd(1595422785) + dosageFormPlaceholder;

            XmlNodeList leaves = node.SelectNodes(StringTable.zd(1595452064));

            for (int i = 0; i < leaves.Count; i++)
            {
                XmlNode leaf = leaves[i];
                string title = XMLQuery.GetEctdLeafTitle(leaf);
                string href = XMLQuery.GetEctdLeafHref(leaf);

                if (title.Contains(productPlaceholder))
                {
                    title = title.Replace(productPlaceholder, productName);
                    title = title.Replace(dosageFormPlaceholder, dosageForm);
                    title = title.Replace(manufacturerPlaceholder, manufacturer);
                    XMLQuery.SetEctdLeafTitle(leaf, title);
                }

                // The short form is contained in both forms, so this one test covers hrefs in
                // either form.
                if (href.Contains(shortFolderPlaceholder))
                {
                    href = href.Replace(fullFolderPlaceholder, folder);
                    href = href.Replace(shortFolderPlaceholder, folder);
                    XMLQuery.SetAttribute(leaf, StringTable.zd(1595419048), href);
                }
            }

            template.ParentNode.InsertBefore(node, insertBefore);
            return node;
        }

        /// <summary>
        /// Works like AddIndicationNode: one placeholder becomes the excipient name in titles and
        /// the folder in hrefs.
        /// </summary>
        private void AddExcipientNode(XmlNode template, string excipientName, string folder, XmlNode insertBefore)
        {
            XmlNode node = template.CloneNode(true);
            XmlElement element = (XmlElement)node;
            element.SetAttribute(StringTable.zd(1595432795), excipientName);

            string placeholder = StringTable.zd(1595449853);
            XmlNodeList leaves = node.SelectNodes(StringTable.zd(1595452064));

            for (int i = 0; i < leaves.Count; i++)
            {
                XmlNode leaf = leaves[i];
                string title = XMLQuery.GetEctdLeafTitle(leaf);
                string href = XMLQuery.GetEctdLeafHref(leaf);

                if (title.Contains(placeholder))
                {
                    title = title.Replace(placeholder, excipientName);
                    XMLQuery.SetEctdLeafTitle(leaf, title);
                }

                if (href.Contains(placeholder))
                {
                    href = href.Replace(placeholder, folder);
                    XMLQuery.SetAttribute(leaf, StringTable.zd(1595419048), href);
                }
            }

            template.ParentNode.InsertBefore(node, insertBefore);
        }

        /// <summary>
        /// The template is itself a leaf, so its own title and href are edited rather than those of
        /// nested leaves.
        /// </summary>
        private void AddExcipientLeaf(XmlNode template, string excipientName, string folder)
        {
            XmlNode leaf = template.CloneNode(true);

            string placeholder = StringTable.zd(1595449853);
            string title = XMLQuery.GetEctdLeafTitle(leaf);
            string href = XMLQuery.GetEctdLeafHref(leaf);

            if (title.Contains(placeholder))
            {
                title = title.Replace(placeholder, excipientName);
                XMLQuery.SetEctdLeafTitle(leaf, title);
            }

            if (href.Contains(placeholder))
            {
                href = href.Replace(placeholder, folder);
                XMLQuery.SetAttribute(leaf, StringTable.zd(1595419048), href);
            }

            // Appended as the parent's last child, so the leaves follow in request order after any
            // existing children.
            template.ParentNode.AppendChild(leaf);
        }

        private void AddManufacturerNode(XmlNode template, string manufacturer, string folder, string productNames, string dosageForms, string substances, XmlNode insertBefore)
        {
            XmlNode node = template.CloneNode(true);
            XmlElement element = (XmlElement)node;

            // Product, dosage-form and substance attributes copied from the template are removed
            // first. A null argument therefore leaves that attribute absent instead of keeping the
            // template's value.
            XMLQuery.RemoveAttribute(element, StringTable.zd(1595427213));
            XMLQuery.RemoveAttribute(element, StringTable.zd(1595432666));
            XMLQuery.RemoveAttribute(element, StringTable.zd(1595432627));
            element.SetAttribute(StringTable.zd(1595432698), manufacturer);

            if (productNames != null)
            {
                element.SetAttribute(StringTable.zd(1595427213), productNames);
            }

            if (dosageForms != null)
            {
                element.SetAttribute(StringTable.zd(1595432666), dosageForms);
            }

            if (substances != null)
            {
                element.SetAttribute(StringTable.zd(1595432627), substances);
            }

            string placeholder = StringTable.zd(1595449357);
            XmlNodeList leaves = node.SelectNodes(StringTable.zd(1595452064));

            // Only hrefs are substituted here; leaf titles keep their template text.
            for (int i = 0; i < leaves.Count; i++)
            {
                XmlNode leaf = leaves[i];
                string href = XMLQuery.GetEctdLeafHref(leaf);

                if (href.Contains(placeholder))
                {
                    href = href.Replace(placeholder, folder);
                    XMLQuery.SetAttribute(leaf, StringTable.zd(1595419048), href);
                }
            }

            template.ParentNode.InsertBefore(node, insertBefore);
        }

        /// <summary>
        /// For any region other than US, the leaf's href is built from the lower-cased region code,
        /// which is inserted twice, and its title from the upper-cased code plus a fixed suffix.
        /// Example: "EU" gives prefix + "eu" + middle + "eu" + suffix. For US the leaf is left as
        /// the template has it.
        /// </summary>
        private void SetRegionalLeaf(XmlDocument document, string region)
        {
            if (!TextOption.TextEquals(region, "US"))
            {
                region = region.ToLower();
                XmlNode leaf = document.SelectSingleNode(StringTable.zd(1595449894));
                string href = StringTable.zd(1595450345) + region + StringTable.zd(1595420113) + region + StringTable.zd(1595417935);
                XMLQuery.SetEctdLeafHref(leaf, href);
                string title = region.ToUpper().Trim() + StringTable.zd(1595450263);
                XMLQuery.SetEctdLeafTitle(leaf, title);
            }
        }
    }
}
