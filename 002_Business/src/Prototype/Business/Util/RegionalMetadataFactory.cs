/*
 * Maps an application's region code to a new IRegionalMetadata object; a fresh instance is created
 * on each call. The choice depends only on the region code, matched through TextOption.TextEquals
 * in a fixed order. The first match wins.
 */
using System;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Util
{
    public class RegionalMetadataFactory
    {
        public RegionalMetadataFactory()
        {
        }

        /// <summary>
        /// Return the configured implementation object to process the regional metadata.
        /// </summary>
        /// <param name="regionCode">The region code of the application</param>
        /// <param name="dtdVersion">The version of the regional metadata.</param>
        public static IRegionalMetadata GetImplementationObject(string regionCode, string dtdVersion)
        {
            if (TextOption.TextEquals(regionCode, "US"))
            {
                return new CreateRegionalMetadataUS();
            }
            else if (TextOption.TextEquals(regionCode, StringTable.zd(1595437372)))
            {
                return new CreateRegionalMetadataCA();
            }
            else if (TextOption.TextEquals(regionCode, StringTable.zd(1595437769)))
            {
                return new CreateRegionalMetadataZA();
            }
            else if (TextOption.TextEquals(regionCode, StringTable.zd(1595437778)))
            {
                return new CreateRegionalMetadataCH();
            }
            else if (TextOption.TextEquals(regionCode, StringTable.zd(1595437787)))
            {
                return new CreateRegionalMetadataAU();
            }
            else if (TextOption.TextEquals(regionCode, StringTable.zd(1595437760)))
            {
                return new CreateRegionalMetadataGC();
            }
            else if (TextOption.TextEquals(regionCode, StringTable.zd(1595437367)))
            {
                return new CreateRegionalMetadataEU();
            }
            else
            {
                // In CreateNewSubmissionSequence, this exception for an unrecognised region is
                // caught by the general handler, which logs it and turns it into a failure status.
                throw new Exception("Unsupported Regional Factory");
            }
        }
    }
}
