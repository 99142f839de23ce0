using System;
using Prototype.Business.Model.Lib;

namespace Prototype.Business
{
    /// <summary>
    /// XPath queries, element and attribute names and path parts of the submission template reader.
    /// </summary>
    public static class XmlPath
    {
        public const string ChildLeaf = ".//leaf";
        public const string DosageForm = "dosageform";
        public const string Empty = "";
        public const string Excipient = "excipient";
        public const string ExcipientProxy = "ExcipientProxy";
        public const string ExcipientsProxy = "ExcipientsProxy";
        public const string FolderParentPotencyString = "FolderParentPotencyString";
        public const string FolderParentProdReg = "FolderParentProdReg";
        public const string FolderParentString = "FolderParentString";
        public const string FolderProxyForm = "FolderProxyForm";
        public const string FolderProxyInd = "FolderProxyInd";
        public const string FolderProxyMan = "FolderProxyMan";
        public const string FolderProxyName = "FolderProxyName";
        public const string FolderProxyProd = "FolderProxyProd";
        public const string FolderProxySub = "FolderProxySub";
        public const string ICHProxyFile = "ICHProxyFile";
        public const string ICHProxyLeaf = "ICHProxyLeaf";
        public const string IchProxyRegion = "IchProxyRegion";
        public const string Indication = "indication";
        public const string IndsDataProxy = "IndsDataProxy";
        public const string IndsProxy = "IndsProxy";
        public const string Label = "title";
        public const string Leaf = "//leaf";
        public const string LeafUtilPathFull = "LeafUtilPathFull";
        public const string MANProxyFolder = "MANProxyFolder";
        public const string Manufacturer = "manufacturer";
        public const string ManufacturerAttribute = "ManufacturerAttribute";
        public const string ManufacturerDataProxy = "ManufacturerDataProxy";
        public const string ManufacturerProxy = "ManufacturerProxy";
        public const string ManufacturerProxyFile = "ManufacturerProxyFile";
        public const string ManufacturerProxyFolder = "ManufacturerProxyFolder";
        public const string ManufacturerProxyLeaf = "ManufacturerProxyLeaf";
        public const string ManufacturerProxyRegion = "ManufacturerProxyRegion";
        public const string Module = "m1-administrative-information-and-prescribing-information";
        public const string NoManufacturer = "NoManufacturer";
        public const string NoRegionalManufacturer = "NoRegionalManufacturer";
        public const string PotProxyFolder = "PotProxyFolder";
        public const string PotencyAttribute = "PotencyAttribute";
        public const string Product = "product-name";
        public const string ProductsDataProxy = "ProductsDataProxy";
        public const string ProductsProxy = "ProductsProxy";
        public const string RegProxyFile = "RegProxyFile";
        public const string RegionalProxyRegion = "RegionalProxyRegion";
        public const string SimpleRegion = "SimpleRegion";
        public const string SubPathAppender = "/";
        public const string SubsDataProxy = "SubsDataProxy";
        public const string SubsProxy = "SubsProxy";
        public const string Substance = "substance";
        public const string ToBackupPathShort = "ToBackupPathShort";
        public const string UUID = "ID";
        public static readonly string XLinkHref = Xlink.HREF_SIMP;
        public const string XMLDatasheetManufacturerAttribute = "XMLDatasheetManufacturerAttribute";
    }
}
