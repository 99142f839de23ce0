/*
 * Holds the validation limits for one submission: maximum href and file-name lengths, size caps in
 * KB, and the allowed extension lists. All of these are tuned by the submission's region. The
 * constructor sets defaults and then applies region overrides. The extension lists become
 * dot-bounded strings, so each Is... check wraps the queried extension in dots and does a
 * substring search. The checksum list XML is loaded lazily and kept for later calls.
 */
using System;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
 
namespace Prototype.Business.Val
{
    public class ValSettingsFrame
    {
        // In KB
        private int maxLengthHref;
        private int maxFileNameLength;
        private int maxSizeNormlFile;
        private int maxSizeDataSets;
        private string normalExtention;
        private string dataSetExtention;
        private string allAllowedExtensions;
        private string m1Extensions;

        private string ichExtensions;
        /// <summary>
        /// This is a public field rather than a property and is not changed by region.
        /// </summary>
        public int MaxTextDataLength = 512;  // means limits TEXT data chars to 512

        /// <summary>
        /// The allowed PDF versions come from a tag constant and are searched as-is, with no dot
        /// wrapping.
        /// </summary>
        private string allowedPDFVers = GlobalTags.AllowedPdfVersions;

        /// <summary>
        /// This starts null and is filled on the first call to GetChecksumListXML.
        /// </summary>
        private XmlDocument checksumListXML = null;

        public ValSettingsFrame(eCTDBackbone Submission)
        {
            // These defaults stay in force when the region code matches none of the cases in
            // updateLimitsByRegion. That means 400 KB for normal files, 1000 KB for datasets and
            // 230 characters for an href.
            MaxLengthHref = 230;
            MaxFileNameLength = 64;
            // In KB
            MaxSizeNormlFile = 400;
            MaxSizeDataSets = 1000;
            NormalExtention = GlobalConstants.strnormalExtention;
            DataSetExtention = GlobalConstants.strdataSetExtention;


            // Stray commas at either end are trimmed, the text is lower-cased and then wrapped in
            // dots. For example, a list reading "pdf.xml" becomes ".pdf.xml.", so the first and
            // last entries can be found as ".pdf." and ".xml.".
            NormalExtention = "." + NormalExtention.ToLower().Trim(new char[] { ',' }) + ".";
            DataSetExtention = "." + DataSetExtention.ToLower().Trim(new char[] { ',' }) + ".";


            // This is stored unwrapped here. updateLimitsByRegion adds the dots, so it must run
            // after this assignment.
            AllAllowedExtensions = GlobalConstants.strAllAllowedExtensions;

            // The region overrides are applied last, so they replace the defaults above.
            updateLimitsByRegion(Submission);
        }
        /// <summary>
        /// Max h:href allowed in a sub
        /// </summary>
        public int MaxLengthHref
        {
            get
            {
                return maxLengthHref;
            }
            set
            {
                maxLengthHref = value;
            }
        }

        /// <summary>
        /// Max allowed length of the file name ( not including the extension ) defined by context and region limits
        /// </summary>
        public int MaxFileNameLength
        {
            get
            {
                return maxFileNameLength;
            }
            set
            {
                maxFileNameLength = value;
            }
        }

        /// <summary>
        /// Maximum allowed file size in kbytes for all submission files. Submission files are .pdf
        /// </summary>
        public int MaxSizeNormlFile
        {
            get
            {
                return maxSizeNormlFile;
            }
            set
            {
                maxSizeNormlFile = value;
            }
        }

        /// <summary>
        /// Maximum allowed file size in kbytes for dataset files
        /// </summary>
        public int MaxSizeDataSets
        {
            get
            {
                return maxSizeDataSets;
            }
            set
            {
                maxSizeDataSets = value;
            }
        }

        /// <summary>
        /// Allowed extentions for normal formatted submission files
        /// </summary>
        public string NormalExtention
        {
            get
            {
                return normalExtention;
            }
            set
            {
                normalExtention = value;
            }
        }

        /// <summary>
        /// Allowed extentions for dataset
        /// </summary>
        public string DataSetExtention
        {
            get
            {
                return dataSetExtention;
            }
            set
            {
                dataSetExtention = value;
            }
        }

        /// <summary>
        /// All allowed extensions
        /// </summary>
        public string AllAllowedExtensions
        {
            get
            {
                return allAllowedExtensions;
            }
            set
            {
                allAllowedExtensions = value;
            }
        }

        /// <summary>
        /// All extensions allowed as per M! specifications 
        /// </summary>
        public string m1AllowedExtensions
        {
            get
            {
                return m1Extensions;
            }
            set
            {
                m1Extensions = value;
            }
        }


        /// <summary>
        /// All ICH extensions allowed as per specifications 
        /// </summary>
        public string ichAllowedExtensions
        {
            get
            {
                return ichExtensions;
            }
            set
            {
                ichExtensions = value;
            }
        }

        /// <summary>
        /// Loads all the file size and file extensions allowed for M1 submissions
        /// </summary>
        /// <param name="Submission">eCTD backbone to get RegionCode from</param>
        private void updateLimitsByRegion(eCTDBackbone Submission)
        {
            // Each branch sets the normal and dataset size caps, the href limit and both module 1
            // and ICH extension lists. MaxFileNameLength is never changed per region.
            if (TextOption.TextEquals(Submission.RegionCode, GlobalTextOptions.CodeRegionJAPAN))
            {
                MaxSizeNormlFile = 200;
                MaxSizeDataSets = 1000;
                MaxLengthHref = 180;
                m1AllowedExtensions = GlobalConstants.strJapanAllowedExtensions;
                ichAllowedExtensions = GlobalConstants.strJapanIchAllowedExtensions;
            }
            else if (TextOption.TextEquals(Submission.RegionCode, GlobalTextOptions.CodeRegionAUSTRALIA))
            {
                MaxSizeNormlFile = 200;
                MaxSizeDataSets = 1000;
                MaxLengthHref = 200;
                m1AllowedExtensions = GlobalConstants.strAuArgEUAllowedExtensions;
                ichAllowedExtensions = GlobalConstants.strICHBasicAllowedExtensions;
            }
            else if (TextOption.TextEquals(Submission.RegionCode, GlobalTextOptions.CodeRegionCANADA))
            {
                MaxSizeNormlFile = 100;
                MaxSizeDataSets = 1000;
                MaxLengthHref = 180;
                m1AllowedExtensions = GlobalConstants.strJapanAllowedExtensions;
                ichAllowedExtensions = GlobalConstants.strICHBasicAllowedExtensions;
            }
            else if (TextOption.TextEquals(Submission.RegionCode, GlobalTextOptions.CodeRegionARGENTINA))
            {
                MaxSizeNormlFile = 200;
                MaxSizeDataSets = 1000;
                MaxLengthHref = 200;
                m1AllowedExtensions = GlobalConstants.strAuArgEUAllowedExtensions;
                ichAllowedExtensions = GlobalConstants.strICHBasicAllowedExtensions;
            }
            else if (TextOption.TextEquals(Submission.RegionCode, GlobalTextOptions.CodeRegionBRAZIL))
            {
                MaxSizeNormlFile = 200;
                MaxSizeDataSets = 1000;
                MaxLengthHref = 230;
                m1AllowedExtensions = GlobalConstants.strAuArgEUAllowedExtensions;
                ichAllowedExtensions = GlobalConstants.strICHBasicAllowedExtensions;
            }
            else if (TextOption.TextEquals(Submission.RegionCode, GlobalTextOptions.CodeRegionEUROPE))
            {
                MaxSizeNormlFile = 200;
                MaxSizeDataSets = 1000;
                MaxLengthHref = 230;
                m1AllowedExtensions = GlobalConstants.strAuArgEUAllowedExtensions;
                ichAllowedExtensions = GlobalConstants.strICHBasicAllowedExtensions;
            }
            // An unmatched region leaves the module 1 and ICH lists null. They become "..", so any
            // non-empty extension is then rejected for those checks.
            AllAllowedExtensions = AllAllowedExtensions ?? string.Empty;
            m1AllowedExtensions = m1AllowedExtensions ?? string.Empty;
            ichAllowedExtensions = ichAllowedExtensions ?? string.Empty;

            // This avoids poeples tricky costming 
            AllAllowedExtensions = "." + AllAllowedExtensions.ToLower().Trim(new char[] { ',' }) + ".";
            m1AllowedExtensions = "." + m1AllowedExtensions.ToLower().Trim(new char[] { ',' }) + ".";
            ichAllowedExtensions = "." + ichAllowedExtensions.ToLower().Trim(new char[] { ',' }) + ".";
        }

        /// <summary>
        /// The first call loads the list from configuration, and later calls return the same
        /// document.
        /// </summary>
        public XmlDocument GetChecksumListXML()
        {
            if (checksumListXML == null)
                checksumListXML = ConfigUtil.GetChecksumListXML();
            return checksumListXML;
        }

        /// <summary>
        /// Dots are trimmed from both ends and the extension is lower-cased and re-wrapped. So
        /// "PDF", ".pdf" and "pdf." all search for ".pdf.".
        /// </summary>
        public bool IsAllowedExtension(String extension)
        {
            bool ret = false;

            extension = extension.ToLower().Trim(new char[] { '.' });

            extension = "." + extension + ".";

            ret = AllAllowedExtensions.Contains(extension);

            return ret;
        }

        /// <summary>
        /// This uses the same normalisation as IsAllowedExtension but checks the region's ICH list
        /// instead.
        /// </summary>
        public bool IsAllowedExtensionForICH(String extension)
        {
            bool ret = false;

            extension = extension.ToLower().Trim(new char[] { '.' });

            extension = "." + extension + ".";

            ret = ichAllowedExtensions.Contains(extension);

            return ret;
        }

        /// <summary>
        /// This checks against the region's module 1 list. For a region with no match that list is
        /// "..", so the result is false.
        /// </summary>
        public bool IsAllowedExtensionForModule1(String extension)
        {
            bool ret = false;

            extension = extension.ToLower().Trim(new char[] { '.' });

            extension = "." + extension + ".";

            ret = m1AllowedExtensions.Contains(extension);

            return ret;
        }

        /// <summary>
        /// The normal-file cap is the default, and a dataset extension switches to the dataset cap.
        /// For example, with the Japan settings a dataset returns 1000 and any other extension
        /// returns 200.
        /// </summary>
        public int GetMaxFileSizeLimit(String extension)
        {
            int ret = maxSizeNormlFile;

            extension = extension.ToLower().Trim(new char[] { '.' });

            extension = "." + extension + ".";

            // This searches the wrapped dataset list with the same ".ext." test as
            // IsDataSetExtension.
            if (DataSetExtention.Contains(extension))
            {
                ret = maxSizeDataSets;
            }

            return ret;
        }

        /// <summary>
        /// This is a plain substring test on the raw version text, with no case folding or
        /// delimiter wrapping.
        /// </summary>
        public bool IsAllowedPDFVersion(String version)
        {
            bool ret = allowedPDFVers.Contains(version);

            return ret;
        }

        /// <summary>
        /// Dots are trimmed and the extension is lower-cased and wrapped before the search in the
        /// dot-bounded dataset list.
        /// </summary>
        public bool IsDataSetExtension(String extension)
        {
            bool ret = false;

            extension = extension.ToLower().Trim(new char[] { '.' });

            extension = "." + extension + ".";

            ret = DataSetExtention.Contains(extension);

            return ret;
        }

        /// <summary>
        /// This checks against the normal-file list built in the constructor, using the same
        /// ".ext." normalisation.
        /// </summary>
        public bool IsNormalFileExtension(String extension)
        {
            bool ret = false;

            extension = extension.ToLower().Trim(new char[] { '.' });

            extension = "." + extension + ".";

            ret = NormalExtention.Contains(extension);

            return ret;
        }
    }
}
