using System;
using System.Collections.Generic;
using System.Xml;
using UglyToad.PdfPig;
using UglyToad.PdfPig.AcroForms;
using UglyToad.PdfPig.AcroForms.Fields;

/// <summary>
/// One PDF of a submission, read through PdfPig: whether it carries form fields, the application
/// number, submission date and application type filled in its form, and its document
/// properties. What it reads is written onto the given element as attributes.
/// </summary>
internal sealed class XPDFDocument
{
    private PdfDocument document = null;
    private XmlElement element = null;

    public XPDFDocument(string filePath, string relativePath, XmlElement element, string applicationFolder, string sequence)
    {
        this.element = element;
        this.element.SetAttribute("path", relativePath);
        this.element.SetAttribute("application", applicationFolder);
        this.element.SetAttribute("sequence", sequence);
        this.document = PdfDocument.Open(filePath);
    }

    private List<AcroFieldBase> GetFormFields()
    {
        List<AcroFieldBase> fields = new List<AcroFieldBase>();
        AcroForm form;
        if (this.document.TryGetForm(out form))
        {
            fields.AddRange(form.GetFields());
        }
        return fields;
    }

    public bool IsFormFieldExists()
    {
        int count = GetFormFields().Count;
        this.element.SetAttribute("formFieldCount", count.ToString());
        return count > 0;
    }

    /// <summary>
    /// The values of the form fields named for the application number, the submission date and
    /// the application type (the name compared without case, spaces, '_' and '-'); null when the
    /// form has no such field.
    /// </summary>
    public void ReadFormFieldAppNumSubDate(string regionVersion, out string appNumber, out string subDate, out string appType)
    {
        appNumber = null;
        subDate = null;
        appType = null;
        List<AcroFieldBase> fields = GetFormFields();
        for (int i = 0; i < fields.Count; i++)
        {
            string name = (fields[i].Information.PartialName ?? string.Empty).ToLowerInvariant().Replace(" ", string.Empty).Replace("_", string.Empty).Replace("-", string.Empty);
            string value = fields[i].GetFieldValue().Value;
            if (appNumber == null && (name.Contains("applicationnumber") || name.Contains("appnumber")))
                appNumber = value;
            else if (subDate == null && name.Contains("submissiondate"))
                subDate = value;
            else if (appType == null && (name.Contains("applicationtype") || name.Contains("apptype")))
                appType = value;
        }
        this.element.SetAttribute("regionVersion", regionVersion ?? string.Empty);
        this.element.SetAttribute("applicationNumber", appNumber ?? string.Empty);
        this.element.SetAttribute("submissionDate", subDate ?? string.Empty);
        this.element.SetAttribute("applicationType", appType ?? string.Empty);
    }

    /// <summary>
    /// Writes the PDF version, the page count, whether it is encrypted and its title, author,
    /// producer and creator.
    /// </summary>
    public void ReadProperties_Aspose()
    {
        this.element.SetAttribute("version", this.document.Version.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
        this.element.SetAttribute("pageCount", this.document.NumberOfPages.ToString());
        this.element.SetAttribute("encrypted", this.document.IsEncrypted.ToString());
        this.element.SetAttribute("title", this.document.Information.Title ?? string.Empty);
        this.element.SetAttribute("author", this.document.Information.Author ?? string.Empty);
        this.element.SetAttribute("producer", this.document.Information.Producer ?? string.Empty);
        this.element.SetAttribute("creator", this.document.Information.Creator ?? string.Empty);
    }

    public void close()
    {
        this.document.Dispose();
    }
}
