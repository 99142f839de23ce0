namespace Prototype.Business.Model.Config
{
    /// <summary>
    /// The constants the business part reads: the file types a validation allows per region
    /// (entries separated by '.'), the separator of key lists, and folder and file names.
    /// </summary>
    public partial class GlobalConstants
    {
        public static readonly string SPLITOR = StringTable.aip(-20654842);

        public const string DOCSDATASTORE_FOLDER = "Data";

        public const string LocalMessageDocName = "LocalMessage.xml";

        public const string flagICHSpecialRegionalModule = "ICHSpecialRegionalModule";
        public const string strxmlExtention = ".xml";
        public const string strnormalExtention = "pdf";
        public const string strdataSetExtention = "xpt";
        public const string strICHBasicAllowedExtensions = "pdf.xml.xsd.xsl.dtd.jpg.gif.png.svg.xpt";
        public const string strAuArgEUAllowedExtensions = "pdf.xml.xsd.xsl.dtd.doc.docx.rtf";
        public const string strJapanAllowedExtensions = "pdf.xml.xsd.xsl.dtd";
        public const string strJapanIchAllowedExtensions = "pdf.xml.xsd.xsl.dtd.jpg.gif.png.svg.xpt";
        public const string strAllAllowedExtensions = "pdf.xml.xsd.xsl.dtd.jpg.gif.png.svg.xpt.doc.docx.rtf";
    }
}
