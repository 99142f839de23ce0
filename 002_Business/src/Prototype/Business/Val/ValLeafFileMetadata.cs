/*
 * Wraps one eCTD leaf node with the module it belongs to and the data gathered about its file
 * (path, existence, checksum, a generated id), and classifies the leaf from its module and flag.
 * The constructor sets the module and the ICH special flag, and the three classification methods
 * all read that flag first. As a result a leaf is either ICH special, regional or ICH, never two
 * of these.
 */
using System;
using System.Xml;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;

namespace Prototype.Business.Val
{
    public class ValLeafFileMetadata
    {
        private XmlNode leafNode;
        private String module;
        private String href;
        private String flags = string.Empty;
        private bool fileExists = false;
        private String guid = string.Empty;
        private String checksum;
        private int ichCounter;
        private FileLite file;

        /// <summary>
        /// Module is lower-cased and trimmed, so a null module throws here. The later "m1" tests
        /// run against this normalised value.
        /// </summary>
        public ValLeafFileMetadata(XmlNode node, String module, bool isICH, int counter)
        {
            Doc = new FileLite();

            ICHCounter = counter;

            Leaf = node;

            Module = module.ToLower().Trim();

            Flag = string.Empty;

            // The flag is decided once, from the module as passed in. So an m1 leaf in an ICH
            // context is marked special and will not count as regional.
            if (isICH && TextOption.TextEquals(module, "m1")) // we need this flag to treat icw clinical extensions, the regional checks are meaningless here
                Flag = GlobalConstants.flagICHSpecialRegionalModule;

            Checksum = string.Empty;
            // Each instance gets a new lower-cased id when it is built. Href is not set here and
            // must be assigned before IsSTFXMLLeaf is called.
            Guid = TextOption.Get34BitGUID().ToLower();
        }

        public XmlNode Leaf
        {
            get
            {
                return leafNode;
            }
            set
            {
                leafNode = value;
            }
        }

        public String Module
        {
            get
            {
                return module;
            }
            set
            {
                module = value;
            }
        }

        public String Href
        {
            get
            {
                return href;
            }
            set
            {
                href = value;
            }
        }

        public String Flag
        {
            get
            {
                return flags;
            }
            set
            {
                flags = value;
            }
        }

        public bool FileExists
        {
            get
            {
                return fileExists;
            }
            set
            {
                fileExists = value;
            }
        }

        public String Guid
        {
            get
            {
                return guid;
            }
            set
            {
                guid = value;
            }
        }

        public String Checksum
        {
            get
            {
                return checksum;
            }
            set
            {
                checksum = value;
            }
        }

        private int ICHCounter
        {
            get
            {
                return ichCounter;
            }
            set
            {
                ichCounter = value;
            }
        }

        public FileLite Doc
        {
            get
            {
                return file;
            }
            set
            {
                file = value;
            }
        }

        /// <summary>
        /// An ICH special leaf returns false. Otherwise this is true only for module m1.
        /// </summary>
        public bool IsRegionalLeaf()
        {
            bool ret = false;

            // Special case for ICH we need to nail all ICH extensions here first

            if (!IsICHSpecialRegionalLeaf())
            {
                ret = TextOption.TextEquals(Module, "m1");
            }

            return ret;
        }

        /// <summary>
        /// This is the complement of IsRegionalLeaf outside the special case. For example, an m2
        /// leaf without the flag gives true, an m1 leaf gives false, and a flagged leaf gives
        /// false.
        /// </summary>
        public bool IsICHLeaf()
        {
            bool ret = false;

            if (!IsICHSpecialRegionalLeaf()) // this method MUST be called after checking if this is ICHSpecialRegionalLeaf()
            {
                ret = !TextOption.TextEquals(Module, "m1");
            }

            return ret;
        }

        /// <summary>
        /// This is true only when the constructor set the flag, or a caller later assigned the same
        /// constant to Flag.
        /// </summary>
        public bool IsICHSpecialRegionalLeaf()
        {
            bool ret = TextOption.TextEquals(Flag, GlobalConstants.flagICHSpecialRegionalModule);

            return ret;
        }

        /// <summary>
        /// Only leaves in modules 2 or 3 can qualify. The href must contain an "/ectd/" folder
        /// segment and end with the configured XML extension.
        /// </summary>
        public bool IsSTFXMLLeaf()
        {
            bool ret = false;

            if (TextOption.TextEquals(Module, GlobalTags.TagModule2) ||
                TextOption.TextEquals(Module, GlobalTags.TagModule3))
            {
                // The STF can only be in a folder named ectd, no .. before it to climb to upfolders
                String location = Href.Replace('\\', '/').ToLower();

                if (location.Contains("/ectd/") && location.EndsWith(GlobalConstants.strxmlExtention))
                {
                    ret = true;
                }
            }
            return ret;
        }
    }
}
