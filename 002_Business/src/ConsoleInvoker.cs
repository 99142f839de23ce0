using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Validate;
using Prototype.Business.Util;

namespace Prototype.Business.Val
{
	/// <summary>
	/// Runs the console checks of ConsoleManager over a sequence's files: writes the file list the
	/// console reads, runs it in this process, and returns the result document it writes beside
	/// the list. The MD5 run also gives each existing leaf the checksum of its file.
	/// </summary>
	internal class ConsoleInvoker
	{
		private SequenceRunner runner;

		public ConsoleInvoker(SequenceRunner runner)
		{
			this.runner = runner;
		}

		public XmlDocument ValidatePDFsAsConsole(List<ValLeafFileMetadata> leaves, List<FileLite> files)
		{
			return Run(files, false, true);
		}

		public XmlDocument ValidateMD5AsConsole(List<ValLeafFileMetadata> leaves, List<FileLite> files)
		{
			XmlDocument result = Run(files, true, false);

			Dictionary<string, string> checksums = new Dictionary<string, string>();
			foreach (XmlNode fileNode in result.DocumentElement.ChildNodes)
			{
				string path = XMLQuery.GetAttribute(fileNode, "SeqPath").ToLower();
				if (!checksums.ContainsKey(path))
					checksums.Add(path, XMLQuery.GetAttribute(fileNode, "MD5ChecksumValue"));
			}

			foreach (ValLeafFileMetadata leaf in leaves)
			{
				string path = leaf.Doc.FilePath.ToLower();
				if (leaf.Doc.exists && checksums.ContainsKey(path))
					leaf.Checksum = checksums[path];
			}
			return result;
		}

		private XmlDocument Run(List<FileLite> files, bool checkSum, bool pdfValidation)
		{
			string folder = runner.GetSubmissionFrame().sequenceFolderPath;

			XmlDocument request = new XmlDocument();
			XmlElement root = request.CreateElement("Files");
			root.SetAttribute("SeqPath", folder);
			root.SetAttribute("ProdProps", string.Empty);
			root.SetAttribute("EctdFolder", folder);
			request.AppendChild(root);
			foreach (FileLite file in files)
			{
				XmlElement fileNode = request.CreateElement(_ECTDRequest.NodeFile);
				fileNode.SetAttribute("SeqPath", file.FilePath);
				root.AppendChild(fileNode);
			}

			string requestPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml");
			request.Save(requestPath);
			try
			{
				new ConsoleManager().ExecuteXML(requestPath, checkSum, pdfValidation, new ConcurrentBag<string>(), new ConcurrentQueue<string>());

				XmlDocument result = new XmlDocument();
				result.Load(requestPath + "_console");
				return result;
			}
			finally
			{
				File.Delete(requestPath);
				File.Delete(requestPath + "_console");
			}
		}
	}
}
