using System;

namespace Prototype.Business.Model
{
    /// <summary>
    /// XPath queries over the navigation tree (product family, product, indication, region,
    /// application) that the general read controller builds.
    /// </summary>
    public static class XmlXPathQuery
    {
        /// <summary>Every application node of the tree.</summary>
        public static readonly string ListProduct = "//*[@" + XmlAttributes.TrackBy + "='" + XmlElements.App + "']";

        /// <summary>Every product family, product, indication and region node of the tree.</summary>
        public static readonly string ListProductAll = "//" + XmlElements.Product;
    }
}
