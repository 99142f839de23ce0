/*
 * Pairs an eCTD section node with its module, normalised to lower case and trimmed. It is a plain
 * holder with no checks of its own.
 */
using System;
using System.Xml;
using Prototype.Business.Model.Lib;

namespace Prototype.Business.Val
{
   public class ValSectionMetadata
    {
        private XmlNode leafNode;
        private String module;
      
        /// <summary>
        /// A null module throws at the ToLower call.
        /// </summary>
        public ValSectionMetadata(XmlNode node, String module)
        {
            Secion = node;

            Module = module.ToLower().Trim();
        }

        public XmlNode Secion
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

    }
}
