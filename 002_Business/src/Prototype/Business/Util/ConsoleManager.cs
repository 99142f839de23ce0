/*
 * Validates the files listed in an XML manifest and writes the results to a second XML file next
 * to it. ExecuteXML reads the sequence path, product properties and eCTD folder from the manifest
 * root. For each child file it may run PDF property checks and an MD5 checksum, recording the
 * results or error messages as attributes on a result element. Progress goes to the caller through
 * the concurrent counter and the status queue.
 */
using System;
using System.Collections.Concurrent;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Validate;



namespace Prototype.Business.Util
{
    public class ConsoleManager
    {
        public ConsoleManager()
        {

        }

        /// <summary>
        /// Returns the elapsed time as TimeSpan text, such as "00:00:12.5000000", and throws if the
        /// manifest or one of the three root attributes is missing.
        /// </summary>
        public string ExecuteXML(string path, bool bCheckSum, bool bPDFValidation, ConcurrentBag<string> gValCounter, ConcurrentQueue<string> gValStatus)
        {
            DateTime dStartTime                     = System.DateTime.Now;
            XmlDocument doc1                        = new XmlDocument();
            doc1.Load(path);
            XmlNodeList xmlFileCollection           = doc1.DocumentElement.ChildNodes;
            string productName                      = doc1.DocumentElement.Attributes.GetNamedItem("SeqPath").Value.Trim();
            string ProdProps                        = doc1.DocumentElement.Attributes.GetNamedItem("ProdProps").Value.Trim();
            string folder                           = doc1.DocumentElement.Attributes.GetNamedItem("EctdFolder").Value.Trim();

            string strXML                           = "<Result />";
            XmlDocument doc2                        = new XmlDocument();
            doc2.LoadXml(strXML);
            doc2.DocumentElement.SetAttribute("SeqPath", productName);

            int count                               = 0;
            for (int i = 0; i < xmlFileCollection.Count; i++)
            {
                #region Console Validation
                string xmlFilePath = xmlFileCollection[i].Attributes.GetNamedItem("SeqPath").Value.Trim();
                // The relative path drops the root SeqPath prefix by length and then any leading
                // backslashes. Root "C:\sub\0001" and file "C:\sub\0001\m1\a.pdf" give "m1\a.pdf",
                // and a file path shorter than the root throws.
                string RelativePath = xmlFilePath.Substring(productName.Length);
                RelativePath = RelativePath.TrimStart(@"\".ToCharArray());
                // One index entry is added to the counter for each file before any check runs.
                gValCounter.Add(i.ToString());

                /// Backbone Validation will be considers the .pdf type as well
                bool IsPDFFileValidated = (xmlFilePath.ToLower().EndsWith(".pdf") && (bPDFValidation == true)) || (bCheckSum == true);

                XmlElement valElement = doc2.CreateElement(_ECTDRequest.NodeFile);
                valElement.SetAttribute("SeqPath", xmlFilePath);
                // The element joins the result only when this file gets a check, so files that are
                // not checked are absent from the output.
                if (IsPDFFileValidated == true)
                {
                    doc2.DocumentElement.AppendChild(valElement);
                }

                /// validate the pdf file with the checksum mentioned in .xml file
                if (bPDFValidation == true)
                {
                    if (xmlFilePath.ToLower().EndsWith(".pdf"))
                    {
                        try
                        {
                            // Errors from the PDF reader are stored as PdfValidationError on the
                            // element and do not stop the run.
                            gValStatus.Enqueue(_Prototype.PDFlValidate + RelativePath);

                            XPDFDocument pdf            = new XPDFDocument(xmlFilePath, RelativePath, valElement, ProdProps, folder);
                            pdf.ReadProperties_Aspose();
                            pdf.close();
                        }
                        catch (Exception ex)
                        {
                            valElement.SetAttribute("PdfValidationError", ex.Message);
                        }
                    }
                }
                /// Create a MD5 Checksum for the selected file...
                if (bCheckSum == true)
                {
                    try
                    {
                        gValStatus.Enqueue(_Prototype.PDFlCalculateMD5 + RelativePath);

                        if (xmlFilePath.ToLower().EndsWith(".pdf"))
                        {
                            /// Don't calculate the checksum for files > 500MB.
                            double fileSizeMB           = FileSystemOptions.GetFileSizeInMB(xmlFilePath);
                            // A PDF over 500 MB gets ValidationBypassed, and continue moves
                            // straight to the next file, so count is not incremented for it.
                            if (fileSizeMB > 500)
                            {
                                valElement.SetAttribute("MD5ChecksumValue", "ValidationBypassed");
                                continue;
                            }
                        }
                        ChecksumOptions md5Checksum     = new ChecksumOptions();
                        string actualMd5                = md5Checksum.GetMD5OfFile(xmlFilePath);
                        valElement.SetAttribute("MD5ChecksumValue", actualMd5);
                    }
                    catch (Exception ex)
                    {
                        // Checksum errors are stored as MD5ValidationError on the element and do
                        // not stop the run.
                        valElement.SetAttribute("MD5ValidationError", ex.Message);
                    }
                }
                #endregion
                count++;
            }

            TimeSpan ts                             = System.DateTime.Now - dStartTime;

            // Results are saved to the manifest path with "_console" appended, so "list.xml"
            // becomes "list.xml_console".
            doc2.Save(path + "_console");
            return ts.ToString();
        }
    }
}
