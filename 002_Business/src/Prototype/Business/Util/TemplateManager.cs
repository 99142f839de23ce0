/*
 * Loads the ICH and regional template and default XML documents, taking each file path from
 * ConfigUtil and parsing it into a new XmlDocument on every call. The default loaders also return,
 * through out parameters, path details of the file they loaded.
 */
using Prototype.Business.Util;
using Prototype.Business.Model.Transport;
using Prototype.Business.Model.Config;
using System.Xml;
using Prototype.Business.Model.Lib;

namespace Prototype.Business.Util
{
	public class TemplateManager
	{
		public TemplateManager(RequestReader request)
		{
			//NOP
		}

		public XmlDocument GetICHTemplateDocument(string version)
		{
			string ichTemplateFilePath = ConfigUtil.GetICHTemplateFilePath("ich");

			XmlDocument ichTemplate = new XmlDocument();
			ichTemplate.Load(ichTemplateFilePath);

			return ichTemplate;
		}

		public XmlDocument GetRegionalTemplateDocument(string regionCode, string version)
		{
			string regionalTemplateFilePath = ConfigUtil.GetRegionalTemplateFilePath(regionCode, version);

			XmlDocument regionalTemplate = new XmlDocument();
			regionalTemplate.Load(regionalTemplateFilePath);

			return regionalTemplate;
		}

		public XmlDocument GetICHDefaultDocument(string version, out string folderPath)
		{
			string ichDefaultFilePath = ConfigUtil.GetICHDefaultXMLFilePath("ich");
			folderPath = PathOptions.GetFolderPath(ichDefaultFilePath);

			XmlDocument ichDefault = new XmlDocument();
			ichDefault.Load(ichDefaultFilePath);

			return ichDefault;
		}

		public XmlDocument GetRegionalDefaultDocument(string regionCode, string version, out string folderPath, out string relativeFilePath)
		{
			string regionalDefaultFilePath = ConfigUtil.GetRegionalDefaultFilePath(regionCode, version);
			string fileName = PathOptions.GetLowestPathEntry(regionalDefaultFilePath);

			// Each step takes the lowest entry of folderPath and then moves folderPath one level
			// up. For example, root/V1/regional/def.xml gives fileName def.xml, relativeFolder
			// regional and version_XX V1. This leaves folderPath as root, three levels above the
			// file, and relativeFilePath as V1, regional and def.xml combined.
			folderPath = PathOptions.GetFolderPath(regionalDefaultFilePath);
			string relativeFolder = PathOptions.GetLowestPathEntry(folderPath);

			folderPath = PathOptions.GetFolderPath(folderPath);
			string version_XX = PathOptions.GetLowestPathEntry(folderPath);

			folderPath = PathOptions.GetFolderPath(folderPath);
			relativeFilePath = PathOptions.Combine(version_XX, relativeFolder, fileName);

			// The file is loaded only after both out values are set, and it is read from the full
			// configured path.
			XmlDocument regionalDefault = new XmlDocument();
			regionalDefault.Load(regionalDefaultFilePath);

			return regionalDefault;
		}
	}
}
