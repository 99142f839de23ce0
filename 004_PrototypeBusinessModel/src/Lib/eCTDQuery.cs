/*
 * Answers questions about a submission tree on disk and about nodes of its XML backbone. The
 * folder methods find four-digit sequence folders under an application folder, sort them
 * numerically, and test them for index.xml, regional backbone files and study tagging files. The
 * XML methods build a path-like identifier for a node by walking from it up to, but not including,
 * the document element and joining one identifier per level. GetSectionFullXpath writes attributes
 * onto every node it visits and removes leaf title children, while GetSectionFullXpathReadOnly
 * builds a similar string without changing the document. The remaining methods return fixed tables
 * of region codes and version strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using log4net;
using Prototype;

namespace Prototype.Business.Model.Lib
{
   /// <summary>
   /// Keeps no state: every method works only from its arguments, the file system and the XML nodes
   /// passed in. A new instance can therefore be made wherever one is needed, as
   /// GetSectionIdentifier itself does.
   /// </summary>
   public class eCTDQuery
   {
      public eCTDQuery()
      {
      }
      /// <summary>
      /// Returns the direct subfolders of appFolder that pass Is4DigitSequence, in ascending
      /// numeric order and in four-digit form; subfolders 0010, 0002, abc and 0001 give 0001, 0002,
      /// 0010. Sorting the parsed integers rather than the strings keeps the order numeric. A
      /// missing appFolder makes DirectoryInfo.GetDirectories throw, and the exception reaches the
      /// caller. A folder with no matching subfolders gives an empty list.
      /// </summary>
      public List<string> Get4DigitSequenceFolders(string appFolder)
      {
         List<string> seqFolders = new List<string>();
         List<int> sortedFolders = new List<int>();

         DirectoryInfo appInfo = new DirectoryInfo(appFolder);
         DirectoryInfo[] folders = appInfo.GetDirectories();
         if (folders != null && folders.Length > 0)
         {
            for (int i = 0; i < folders.Length; i++)
            {
               string folderName = folders[i].Name;
               if (Is4DigitSequence(folderName))
               {
                  // int.Parse accepts the surrounding white space that Is4DigitSequence trimmed
                  // away, so a name that passed the check parses here.
                  sortedFolders.Add(int.Parse(folderName));
               }
            }
         }
         sortedFolders.Sort();
         for (int i = 0; i < sortedFolders.Count; i++)
         {
            // Formatting with 0000 restores the leading zeros lost by parsing, so 2 comes back as
            // 0002; the returned text is this normalized form rather than the raw folder name.
            string item = sortedFolders[i].ToString("0000");
            seqFolders.Add(item);
         }

         return seqFolders;
      }
      
      /// <summary>
      /// Performs the same filter and sort as Get4DigitSequenceFolders, but over a caller-supplied
      /// list of names instead of a directory listing. A null or empty list yields an empty result,
      /// and names that fail Is4DigitSequence are dropped. Duplicates are kept, so 0003, 0001, 0003
      /// gives 0001, 0003, 0003.
      /// </summary>
      public List<string> GetSortedSequences(List<string> list)
      {
         List<string> seqFolders = new List<string>();
         List<int> sortedFolders = new List<int>();

         if (list != null && list.Count > 0)
         {
            for (int i = 0; i < list.Count; i++)
            {
               string folderName = list[i];
               if (Is4DigitSequence(folderName))
               {
                  sortedFolders.Add(int.Parse(folderName));
               }
            }
         }
         sortedFolders.Sort();
         for (int i = 0; i < sortedFolders.Count; i++)
         {
            string item = sortedFolders[i].ToString("0000");
            seqFolders.Add(item);
         }

         return seqFolders;
      }


      /// <summary>
      /// Accepts a name only if, after trimming, it is exactly four characters and equals its own
      /// integer value formatted as 0000. Traces: 0007 parses to 7 and formats to 0007, so it is
      /// accepted; 7 also formats to 0007 but has length 1, so it is rejected. -001 parses to -1
      /// and formats to -0001, so it is rejected, and 12345 fails the length test. Any exception,
      /// from Trim on null or int.Parse on non-numeric text, is swallowed and reported as false.
      /// </summary>
      public bool Is4DigitSequence(string sequenceFolderName)
      {
         bool result = false;
         try
         {
            sequenceFolderName = sequenceFolderName.Trim();
            int val = int.Parse(sequenceFolderName);
            string valStr = val.ToString("0000");
            if (sequenceFolderName.Length == 4 && TextOption.TextEquals(valStr, sequenceFolderName))
               result = true;
         }
         catch { }
         return result;
      }

      /// <summary>
      /// Keeps only those sequence folders that contain an index.xml file directly inside them, in
      /// the ascending order given by Get4DigitSequenceFolders.
      /// </summary>
      public List<string> GetSubmissionWithICHBackbone(string appFolder)
      {
         List<string> fourdigitList = new List<string>();

         List<string> sequences = Get4DigitSequenceFolders(appFolder);
         for (int i = 0; i < sequences.Count; i++)
         {
            string seq = sequences[i];
            string sequenceFolder = PathOptions.Combine(appFolder, seq);
            string ichFile = PathOptions.Combine(sequenceFolder, "index.xml");
            bool exists = FileSystemOptions.VerifyFileExists(ichFile);
            if (exists)
            {
               fourdigitList.Add(seq);
            }
         }
         return fourdigitList;
      }

      /// <summary>
      /// Tries each entry of GetRegionList in order and stops at the first whose file exists in
      /// sequenceFolder, returning true with regionCode and regionBackboneFilePath set. Each entry
      /// is broken on the :: delimiter by TextOption.ParseStringComponentsFromDelimeter. Component
      /// 0 becomes the code, component 1 is joined to sequenceFolder as the file to look for, and
      /// later components are not read here. When nothing matches, both out values stay null and
      /// the result is false. When several files exist, the list order decides which one is
      /// reported.
      /// </summary>
      public bool GetRegionFromFolder(string sequenceFolder, out string regionCode, out string regionBackboneFilePath)
      {
         bool found = false;
         regionCode = null;
         regionBackboneFilePath = null;
         List<string> regionList = GetRegionList();
         for (int i = 0; i < regionList.Count; i++)
         {
            string codeFile = regionList[i];
            List<string> list = TextOption.ParseStringComponentsFromDelimeter(codeFile, "::", false);
            string code = list[0];
            string backboneFile = list[1];
            string filePath = PathOptions.Combine(sequenceFolder, backboneFile);
            bool exists = FileSystemOptions.VerifyFileExists(filePath);
            if (exists)
            {
               regionCode = code;
               regionBackboneFilePath = filePath;
               found = true;
               break;
            }
         }
         return found;
      }
      /// <summary>
      /// Builds a fresh list on each call, so a caller may change the returned list without
      /// affecting later calls. Each entry is a ::-separated record. GetRegionCodeList reads its
      /// first component, and GetRegionFromFolder reads its first two, so every entry must contain
      /// at least one ::.
      /// </summary>
      public List<string> GetRegionList()
      {
         List<string> map = new List<string>();
         map.Add("ectd-us-22::product003::gov.fda.lesp::department::30-day-notice");
         map.Add("ectd-us-221::product003::gov.fda.ansda::department::annual-report-for-adadas");
         map.Add("ectd-us-222::promotional-materials::gov.fda.nda::department::promotional-materials-correspondence-for-nda-and-bla");
         map.Add("ectd-us-223::promotional-materials::gov.fda.anda::department::promotional-materials-correspondence-for-anda-and-aada");
         map.Add("ectd-us-224::promotional-materials::gov.fda.bla::department::promotional-materials-linked-to-bla");
         map.Add("ectd-us-225::product003::gov.fda.mf::department::type-iii-drug-master-files");
         map.Add("ectd-us-226::product003::gov.fda.ind::department::type-b-type-2a-type-2b-meeting-requests-and-minutes");
         map.Add("ectd-us-227::product004::gov.fda.ind::department::type-c-type-2-type-3-meeting-requests-and-minutes");
         map.Add("ectd-us-228::promotional-materials::gov.fda.ind::department::promotional-materials-correspondence-for-ind");
         map.Add("ectd-us-229::product004::gov.fda.esub::department::other-correspondence-and-submission-related-to-amendments-and-supplements");
         map.Add("ectd-us-22A::product003::gov.fda.meddev::department::general-correspondence-for-medical-devices");
         map.Add("ectd-us-22B::product002::gov.fda.meddev::department::meddev-master-files");

         return map;
      }
      /// <summary>
      /// Takes the text before the first :: of each GetRegionList entry, trims and lowercases it,
      /// and adds it only if it is not already present, so first-seen order is kept; ectd-us-22A
      /// becomes ectd-us-22a. An entry without :: would make IndexOf return -1, and Substring would
      /// throw.
      /// </summary>
      public List<string> GetRegionCodeList()
      {
         List<string> list = new List<string>();
         List<string> map = GetRegionList();
         for (int i = 0; i < map.Count; i++)
         {
            string mapValue = map[i];
            string code = mapValue.Substring(0, mapValue.IndexOf("::"));
            code = code.Trim().ToLower();
            if(!list.Contains(code))
               list.Add(code);
         }
         return list;
      }
      /// <summary>
      /// Reports an application folder only when its lowest-numbered four-digit subfolder holds an
      /// index.xml. Later sequences are not checked, so if the first sequence lacks the file the
      /// result is false even when others have one. With no sequence subfolders the result is
      /// false.
      /// </summary>
      public bool IseCTDAppFolder(string folder)
      {
         List<string> list = Get4DigitSequenceFolders(folder);
         bool detected = false;
         if (list.Count > 0)
         {
            // With a first sequence of 0001 this checks folder/0001/index.xml.
            string file = PathOptions.Combine(folder, list[0], "index.xml");
            bool exists = FileSystemOptions.VerifyFileExists(file);
            if (exists)
               detected = true;
         }
         return detected;
      }

      /// <summary>
      /// Checks only for index.xml directly inside folder, without looking at the folder's name or
      /// the file's contents.
      /// </summary>
      public bool IseCTDSubmissionFolder(string folder)
      {
         bool detected = false; 
         string indexpath = PathOptions.Combine(folder, "index.xml");
         bool exists = FileSystemOptions.VerifyFileExists(indexpath);
         if (exists)
            detected = true;
         return detected;
      }

      /// <summary>
      /// Returns the trimmed text of the title child found by XMLQuery.GetSingleChild. Returns an
      /// empty string when the node is null, has no children or has no such child.
      /// </summary>
      public string GetLeafTitle(XmlNode node)
      {
         string stag = string.Empty;
         if (node != null && node.ChildNodes.Count > 0)
         {
             // get the title as text value of title node inside each leaf
            XmlNode titleNode = XMLQuery.GetSingleChild(node, "title");
            if (titleNode != null)
            {
               stag = titleNode.InnerText.Trim();
            }
         }
         return stag;
      }
      /// <summary>
      /// Differs from GetLeafTitle in two ways a caller can observe: the text is returned
      /// untrimmed, and a missing node or title gives null instead of an empty string.
      /// </summary>
      public string GetOriginalLeafTitle(XmlNode node)
      {
         string stag = null;
         if (node != null && node.ChildNodes.Count > 0)
         {
            XmlNode titleNode = XMLQuery.GetSingleChild(node, "title");
            if (titleNode != null)
            {
               stag = titleNode.InnerText;
            }
         }
         return stag;
      }
      /// <summary>
      /// Looks for stf-r2.xml first and stf-v4.xml second, so when both exist the result is STF_R2.
      /// The two returned strings use different separators, an underscore in STF_R2 and a hyphen in
      /// STF-v4, and callers comparing against them must match that spelling. When neither file is
      /// present the result is an empty string.
      /// </summary>
      public string GetSTFVersionFromFolder(string sequenceFolder)
      {
         string stfVersion = string.Empty;
         string filePath_14_2 = PathOptions.Combine(sequenceFolder, "stf-r2.xml");
         string filePath_14_0 = PathOptions.Combine(sequenceFolder, "stf-v4.xml");
         bool exists = FileSystemOptions.VerifyFileExists(filePath_14_2);
         if (exists)
         {
            stfVersion = "STF_R2";
         }
         else
         {
            exists = FileSystemOptions.VerifyFileExists(filePath_14_0);
            if (exists)
            {
               stfVersion = "STF-v4";
            }
         }
         return stfVersion;
      }

      /// <summary>
      /// Turns arbitrary text into a folder name of at most 64 characters. The text is trimmed and
      /// lowercased, and each slash, backslash, colon, asterisk, question mark, double quote, angle
      /// bracket, vertical bar and space becomes a hyphen. It is then cut to 64 characters, runs of
      /// hyphens are collapsed, and leading or trailing hyphens are removed. Because the cut comes
      /// before the collapse, the result can be shorter than 64. For example, Study Report: A/B
      /// becomes study-report--a-b and then study-report-a-b. A null argument throws in Trim.
      /// </summary>
      public string Get64BitFolderName(string text)
      {
         text = text.Trim().ToLower();
         text = text.Replace('/', '-');
         text = text.Replace('\\', '-');
         text = text.Replace(':', '-');
         text = text.Replace('*', '-');
         text = text.Replace('?', '-');
         text = text.Replace('\"', '-');
         text = text.Replace('<', '-');
         text = text.Replace('>', '-');
         text = text.Replace('|', '-');
         text = text.Replace(' ', '-');
         if (text.Length > 64)
            text = text.Substring(0, 64);
         // Repeated until no double hyphen remains, because one Replace pass turns three hyphens
         // into two rather than one.
         while (text.Contains("--"))
         {
            text = text.Replace("--", "-");
         }
         text = text.Trim(new char[] { '-' });
         return text;
      }


      /// <summary>
      /// Returns true for exactly eight codes, eu, us, ja, au, ca, ch, sg and xx, each compared
      /// through TextOption.TextEquals; any other value gives false.
      /// </summary>
      public bool IsRegionSupportedInPublisher(string regionCode)
      {
         bool ret = TextOption.TextEquals(regionCode, "eu") || 
            TextOption.TextEquals(regionCode, "us") ||
           TextOption.TextEquals(regionCode, "ja") ||
           TextOption.TextEquals(regionCode, "au") ||
           TextOption.TextEquals(regionCode, "ca") ||
           TextOption.TextEquals(regionCode, "ch") ||
           TextOption.TextEquals(regionCode, "sg") ||
           TextOption.TextEquals(regionCode, "xx");
         return ret;
      }

      /// <summary>
      /// Always returns the single string 3.2.
      /// </summary>
      public string GetICHVersionsInPublisher()
      {
          string list = "3.2";
         return list;
      }
      // there will be only one version for each region for NOW
      public string GetRegionalVersionsInPublisher(string regionCode)
      {
         // Maps each of the eight codes accepted by IsRegionSupportedInPublisher to one version
         // string. eu, au and ch give 3.2.2; ja, ca and sg give 3.2; us gives 3.3; and xx gives
         // 0.0. Any other code leaves the result empty.
         string list = string.Empty;
         if (TextOption.TextEquals(regionCode, "eu"))
            list = "3.2.2";
         else if (TextOption.TextEquals(regionCode, "us"))
             list = "3.3";
         else if (TextOption.TextEquals(regionCode, "ja"))
             list = "3.2";
         else if (TextOption.TextEquals(regionCode, "au"))
             list = "3.2.2";
         else if (TextOption.TextEquals(regionCode, "ca"))
             list = "3.2";
         else if (TextOption.TextEquals(regionCode, "ch"))
             list = "3.2.2";
         else if (TextOption.TextEquals(regionCode, "sg"))
             list = "3.2";
         else if (TextOption.TextEquals(regionCode, "xx"))
             list = "0.0";
         return list;
      }
      public string GetSTFVersionsInPublisher(string regionCode)
      {
          // Yields STF-v4 for every region code, because the eu branch assigns the same value as
          // the default.
          string list = "STF-v4" ;
         if (TextOption.TextEquals(regionCode, "eu"))
             list = "STF-v4" ;
         return list;
      }
      /// <summary>
      /// Builds the identifier for one level of a path and also writes to the node itself. For a
      /// leaf it copies the trimmed title text into a title attribute and removes the title child.
      /// For every node it sets the ich and status_attribute attributes, plus ichsisd when that
      /// text is non-empty. The result is the element name followed by a bracketed, lowercased
      /// attribute summary, or the bare name when no summary applies. The ich flag picks between
      /// two tables of element names, and status is replace only for lc, otherwise new.
      /// </summary>
      public string GetSectionIdentifier(XmlNode section, bool ich)
      {
         string fullSectionXpath = string.Empty;

         string name = section.Name;
         string status = "new";
         if (TextOption.TextEquals(name, "lc"))
         {
            status = "replace";
         }
         // Because the title child is removed here, a later call on the same leaf finds no title
         // element, and the empty string from GetLeafTitle is then written over the title
         // attribute.
         if (TextOption.TextEquals(name, "leaf"))
         {
            // now lets add the leaf tilte text value to the title attribute
            eCTDQuery ecqry = new eCTDQuery();
            string stag = ecqry.GetLeafTitle(section);
            XMLQuery.SetAttribute(section, "title", stag);

            if (section != null && section.ChildNodes.Count > 0)
            {
               XmlNode titleNode = XMLQuery.GetSingleChild(section, "title");
               if (titleNode != null)
               {
                  section.RemoveChild(titleNode);
               }
            }
         }
         if (ich)
         {

            string ichsisd = string.Empty;
            if (TextOption.TextEquals(name, "leaf") || TextOption.TextEquals(name, "cond_characteristic"))
            {

               // In ICH mode a leaf or cond_characteristic is identified by its link, checksum and
               // checksum type. With xlink:href a.pdf, checksum AB and checksum-type md5, a leaf
               // returns leaf[xlink:href="a.pdf" checksum="ab" checksum-type="md5"].
               fullSectionXpath =  
                   "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"" +
				   " checksum=\"" + XMLQuery.GetAttribute(section, "checksum") + "\"" +
				   " checksum-type=\"" + XMLQuery.GetAttribute(section, "checksum-type") + "\"";


                // ichsisd holds the same three values separated by slashes and is not lowercased,
                // so the same leaf gets ichsisd [a.pdf/AB/md5].
                ichsisd = "[" + XMLQuery.GetAttribute(section, "xlink:href") +
                   "/" + XMLQuery.GetAttribute(section, "checksum") +
                   "/" + XMLQuery.GetAttribute(section, "checksum-type") + "]";
                                        
                
            }
            else if (TextOption.TextEquals(name, "cond_subset") || TextOption.TextEquals(name, "cond_subset_container"))
            {
               
                  fullSectionXpath = 
                  "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"" +
				  " checksum-type=\"" + XMLQuery.GetAttribute(section, "checksum-type") + "\"";

                 ichsisd = "[" + XMLQuery.GetAttribute(section, "xlink:href") +
                  "/" + XMLQuery.GetAttribute(section, "checksum-type") + "]";
            }
            else if (TextOption.TextEquals(name, "sectionListRef") || TextOption.TextEquals(name, "sectionContentsRef"))
            {
               fullSectionXpath = "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";

               ichsisd = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(name, "t-education") || TextOption.TextEquals(name, "m5-report"))
            {

                // This summary starts with <t-education for both t-education and m5-report nodes,
                // so an m5-report reaching this branch returns m5-report[<t-education
                // checksum-type=...].
                fullSectionXpath =  
                    "<t-education checksum-type=\"" + XMLQuery.GetAttribute(section, "checksum-type") + "\"";


                ichsisd = "[" + XMLQuery.GetAttribute(section, "checksum-type") + "]";
            }
            else if (TextOption.TextEquals(name, "t-instructions"))
            {
                fullSectionXpath =
                    "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";

                ichsisd = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(name, "leaf"))
            {
               fullSectionXpath = 
                   "title=\"" + XMLQuery.GetAttribute(section, "title") + "\"";
               status = "new";
            }
            else if (TextOption.TextEquals(name, "sectionList"))
            {
               fullSectionXpath = "<sectionList " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
               status = "new";
            }
            else if (TextOption.TextEquals(name, "sectionContents"))
            {
               fullSectionXpath = "<sectionContents " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
               status = "new";
            }
            else if (TextOption.TextEquals(name, "m5-report"))
            {
               fullSectionXpath = "<m5-report " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
               status = "new";
            }
            else if (TextOption.TextEquals(name, "sectionListRef"))
            {
               status = "new";
               XMLQuery.SetAttribute(section, "status_attribute", status);
            }
            else if (TextOption.TextEquals(name, "m5-reports"))
            {
               status = "new";
               XMLQuery.SetAttribute(section, "status_attribute", status);
               fullSectionXpath = "<m5-reports " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
            }
            else
            {
               // Element names absent from this table keep an empty summary, so the identifier is
               // just the element name, for example m1 for a node named m1.
               XMLQuery.SetAttribute(section, "status_attribute", status);
            }
            // Brackets are added only around a non-empty summary. The whole summary, including
            // file paths and attribute values, is lowercased, so two links differing only in
            // letter case give the same identifier.
            if (!TextOption.IsEmpty(fullSectionXpath))
            {
                fullSectionXpath = "[" + fullSectionXpath.Trim().ToLower() +   "]";
            }
            // ich is written even when empty, which overwrites any value left by an earlier call
            // on the same node; status_attribute is written here again after any branch that
            // already set it.
            XMLQuery.SetAttribute(section, "ich", fullSectionXpath);
            XMLQuery.SetAttribute(section, "status_attribute", status);
            if (!TextOption.IsEmpty(ichsisd))
            {
                XMLQuery.SetAttribute(section, "ichsisd", ichsisd);
            }
         }
         else
         {
            // Regional mode, chosen for paths whose outermost section name starts with body.
            // Operation elements are identified by their normalized value: trimmed, lowercased,
            // with hyphens turned into underscores, so Foo-Bar becomes foo_bar.
            string sisd = string.Empty;
            if (TextOption.TextEquals(name, "leaf.operation"))
            {
               string sValue = XMLQuery.GetAttribute(section, "value");
               sValue = sValue.Trim().ToLower().Replace("-", "_");
               fullSectionXpath = "<leaf.operation.attribute " + "value=\"" + sValue + "\"" +
                  " xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"" +
				  " checksum=\"" + XMLQuery.GetAttribute(section, "checksum") + "\"";

               sisd = "[" + sValue + "/" + XMLQuery.GetAttribute(section, "xlink:href") +
                  "/" + XMLQuery.GetAttribute(section, "checksum") + "]";
               status = "new";
            }
            else if (TextOption.TextEquals(name, "leaf.operation.attribute"))
            {
               string sValue = XMLQuery.GetAttribute(section, "value");
               // Copies the raw value into the title attribute before normalizing, so the
               // attribute keeps the original spelling while the identifier uses the normalized
               // form.
               XMLQuery.SetAttribute(section, "title", XMLQuery.GetAttribute(section, "value"));
               sValue = sValue.Trim().ToLower().Replace("-", "_");
               fullSectionXpath = "<leaf.operation.attribute " + "value=\"" + sValue + "\"";
               status = "new";
            }
            else if (TextOption.TextEquals(name, "sectionListRef"))
            {
               fullSectionXpath = "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";
               sisd = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(name, "cond_subset"))
            {
               fullSectionXpath = 
                   "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";

               sisd = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(name, "cond_characteristic"))
            {
                fullSectionXpath =
                   "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";

                // ichsisd is set only when the node carries an attribute found under the qualified
                // name xlink:href; otherwise it is not written in this call.
                if (section.Attributes.GetNamedItem("xlink:href") != null)
                {
                   sisd = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
                }
            }
            else if (TextOption.TextEquals(name, "m5-report"))
            {
               fullSectionXpath = "<m5-report " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
               sisd = "[" + XMLQuery.GetAttribute(section, "ID") + "]";
            }
            else if (TextOption.TextEquals(name, "sectionContentsRef"))
            {
               // Here sectionContentsRef puts link, checksum and checksum type into the
               // identifier, but only the link into ichsisd.
               fullSectionXpath = "<sectionContentsRef " +
                  "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"" +
				  " checksum=\"" + XMLQuery.GetAttribute(section, "checksum") + "\"" +
				  " checksum-type=\"" + XMLQuery.GetAttribute(section, "checksum-type") + "\"";
               sisd = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(name, "leaf"))
            {
               // Reads the title attribute written earlier in this same call, so a leaf is
               // identified by its trimmed title text, for example leaf[title="cover letter"].
               fullSectionXpath = "title=\"" + XMLQuery.GetAttribute(section, "title") + "\"";
               status = "new";
            }
            else if (TextOption.TextEquals(name, "lc"))
            {
               // lc keeps status replace, and its identifier holds only the link.
               fullSectionXpath = "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";
               status = "replace";
            }
            else if (TextOption.TextEquals(name, "m5-reports"))
            {
               status = "new";
               XMLQuery.SetAttribute(section, "status_attribute", status);
            }
            else
            {
               XMLQuery.SetAttribute(section, "status_attribute", status);
            }

            if (!TextOption.IsEmpty(fullSectionXpath))
            {
                fullSectionXpath = "[" + fullSectionXpath.Trim().ToLower() + "]";
            }
            XMLQuery.SetAttribute(section, "ich", fullSectionXpath);
            XMLQuery.SetAttribute(section, "status_attribute", status);
            if (!TextOption.IsEmpty(sisd))
            {
                XMLQuery.SetAttribute(section, "ichsisd", sisd);
            }
         }

         // The element name is prefixed without lowercasing, so only the bracketed part is
         // case-folded.
         fullSectionXpath = name + fullSectionXpath;
         return fullSectionXpath;
      }

      /// <summary>
      /// Builds a slash-separated path from the outermost section under the document element down
      /// to node, for example /m1/leaf[...]. The document element itself is never part of the path.
      /// Each level goes through GetSectionIdentifier, so every node on the path has its attributes
      /// rewritten as a side effect. node must lie below the document element: passing the document
      /// element itself leaves revList empty, and revList[0] throws.
      /// </summary>
      public string GetSectionFullXpath(XmlNode node)
      {
         
         string fullxpath = string.Empty;
         List<XmlNode> revList = new List<XmlNode>();
         // Inserting at index 0 while climbing leaves revList ordered from the outermost section
         // down to node.
         while (node != null)
         {
            // XmlNode does not override Equals, so this is a reference test for reaching the
            // document element.
            bool found = node.Equals(node.OwnerDocument.DocumentElement);
            if (found)
               break;
            revList.Insert(0, node);
            node = node.ParentNode;
         }
         // The mode for the whole path is chosen once, from the outermost section. A name starting
         // with body. selects the regional table, and any other name selects the ICH table.
         bool ich = !revList[0].Name.StartsWith("body.");
         for (int i = 0; i < revList.Count; i++)
         {
            XmlNode section = revList[i];
            string childXpath = GetSectionIdentifier(section, ich);
            if (i == 0)
            {               
               fullxpath = "/" + childXpath;
            }
            else
            {
               fullxpath = fullxpath + "/" + childXpath;
            }
         }
         return fullxpath;
      }

      /// <summary>
      /// Builds human-readable text of the form name: [details], or just the name when no details
      /// apply, as for ectd:ectd or unlisted elements. The first matching branch wins. An lc with
      /// xlink:href a.pdf, xlink:type simple and xml:lang en gives lc: [a.pdf/simple/en], and
      /// sectionContents shows its xlink:href. A leaf.operation.attribute node gets its value
      /// copied into a title attribute as a side effect.
      /// </summary>
      public string GetSectionDisplayText(XmlNode section)
      {
         string sectiontype = section.Name;
         string sectionDesc = string.Empty;

         try
         {
            if (TextOption.TextEquals(sectiontype, "ectd:ectd"))
            {
             
            }
            else if (TextOption.TextEquals(sectiontype, "leaf"))
            {
               sectionDesc = "[" + GetLeafTitle(section) + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "lc") ||
                TextOption.TextEquals(sectiontype, "lc.inactive"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "/" + XMLQuery.GetAttribute(section, "xlink:type") +
                   "/" + XMLQuery.GetAttribute(section, "xml:lang") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "cond_subset") ||
                TextOption.TextEquals(sectiontype, "cond_characteristic"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "/" + XMLQuery.GetAttribute(section, "xlink:type") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "sectionListRef")
                || TextOption.TextEquals(sectiontype, "sectionContentsRef"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "sectionList") ||
                TextOption.TextEquals(sectiontype, "m5-report"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "ID") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "sectionContents"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "sectionList"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "ID") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "sectionContents"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "ID") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "m5-report"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "ID") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "leaf.operation"))
            {
               // Applies the same normalization as GetSectionIdentifier, trimming, lowercasing and
               // turning hyphens into underscores, while the link and checksum are shown as
               // stored.
               string sValue = XMLQuery.GetAttribute(section, "value");
               sValue = sValue.Trim().ToLower().Replace("-", "_");
               sectionDesc = "[" + sValue + "/" + XMLQuery.GetAttribute(section, "xlink:href") +
                  "/" + XMLQuery.GetAttribute(section, "checksum") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "leaf.operation.attribute"))
            {
               string sValue = XMLQuery.GetAttribute(section, "value");
               XMLQuery.SetAttribute(section, "title", XMLQuery.GetAttribute(section, "value"));
               sValue = sValue.Trim().ToLower().Replace("-", "_");
               sectionDesc = "[" + sValue + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "sectionListRef"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "cond_subset"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "cond_characteristic"))
            {
               if (section.Attributes.GetNamedItem("xlink:href") != null)
               {
                  sectionDesc = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
               }
            }
            else if (TextOption.TextEquals(sectiontype, "m5-report"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "ID") + "]";
            }
            else if (TextOption.TextEquals(sectiontype, "sectionContentsRef"))
            {
               sectionDesc = "[" + XMLQuery.GetAttribute(section, "xlink:href") + "]";
            }
         }
         finally
         {
            
         }

         string displayText = sectiontype.Trim();
         // Details are appended only when a branch produced them; otherwise the result is just the
         // trimmed element name.
         if (sectionDesc.Trim().Length > 0)
         {
            displayText = displayText + ": " + sectionDesc.Trim();
         }
         return displayText;

      }

      /// <summary>
      /// Uses the same walk, mode choice and requirement that node lie below the document element
      /// as GetSectionFullXpath. Each level goes through GetReadOnlySectionIdentifier, which
      /// changes neither attributes nor children, so the path can be computed repeatedly without
      /// altering the document.
      /// </summary>
      public string GetSectionFullXpathReadOnly(XmlNode node)
      {
         string fullxpath = string.Empty;
         List<XmlNode> revList = new List<XmlNode>();
         while (node != null)
         {
            bool found = node.Equals(node.OwnerDocument.DocumentElement);
            if (found)
               break;
            revList.Insert(0, node);
            node = node.ParentNode;
         }
         bool ich = !revList[0].Name.StartsWith("body.");
         for (int i = 0; i < revList.Count; i++)
         {
            XmlNode section = revList[i];
            string childXpath = GetReadOnlySectionIdentifier(section, ich);
            if (i == 0)
            {
               fullxpath = "/" + childXpath;
            }
            else
            {
               fullxpath = fullxpath + "/" + childXpath;
            }
         }
         return fullxpath;
      }
      /// <summary>
      /// Builds one level's identifier without touching the node. A leaf is handled before the mode
      /// test and is identified by its trimmed title child, without brackets or lowercasing: a leaf
      /// titled Cover Letter gives leaf&lt;leaf title="Cover Letter". If GetSectionIdentifier has
      /// already removed that title child, the title part is empty. Other names follow ICH or
      /// regional tables resembling those of GetSectionIdentifier, but each summary begins with an
      /// opening tag text before its attributes and is then bracketed and lowercased.
      /// </summary>
      private string GetReadOnlySectionIdentifier(XmlNode section, bool ich)
      {
          string fullSectionXpath = string.Empty;


          string name = section.Name;
          if (TextOption.TextEquals(name, "leaf"))
          {
              eCTDQuery ecqry = new eCTDQuery();
              string stag = ecqry.GetLeafTitle(section);
              fullSectionXpath = "<leaf title=\"" + stag + "\"";
          }
          else if (ich)
          {

              // In ICH mode the cond_characteristic, cond_subset, sectionListRef and
              // sectionContentsRef summaries all begin with <leaf. A cond_subset with link x.xml
              // and checksum-type md5 gives cond_subset[<leaf xlink:href="x.xml"
              // checksum-type="md5"].
              if (TextOption.TextEquals(name, "leaf") || TextOption.TextEquals(name, "cond_characteristic"))
              {

                  fullSectionXpath =
                      "<leaf xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"" +
                      " checksum=\"" + XMLQuery.GetAttribute(section, "checksum") + "\"" +
                      " checksum-type=\"" + XMLQuery.GetAttribute(section, "checksum-type") + "\"";
              }
              else if (TextOption.TextEquals(name, "cond_subset") || TextOption.TextEquals(name, "cond_subset_container"))
              {

                  fullSectionXpath =
                      "<leaf xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"" +
                      " checksum-type=\"" + XMLQuery.GetAttribute(section, "checksum-type") + "\"";
              }
              else if (TextOption.TextEquals(name, "sectionListRef") || TextOption.TextEquals(name, "sectionContentsRef"))
              {
                  fullSectionXpath =
                      "<leaf xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";
              }
              else if (TextOption.TextEquals(name, "t-education") || TextOption.TextEquals(name, "m5-report"))
              {

                  fullSectionXpath =
                      "<t-education checksum-type=\"" + XMLQuery.GetAttribute(section, "checksum-type") + "\"";
              }
              else if (TextOption.TextEquals(name, "t-instructions"))
              {
                  fullSectionXpath =
                      "<t-instructions xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";
              }
              else if (TextOption.TextEquals(name, "leaf"))
              {
                  fullSectionXpath =
                      "title=\"" + XMLQuery.GetAttribute(section, "title") + "\"";
              }
              else if (TextOption.TextEquals(name, "sectionList"))
              {
                  fullSectionXpath = "<sectionList " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
              }
              else if (TextOption.TextEquals(name, "sectionContents"))
              {
                  fullSectionXpath = "<sectionContents " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
              }
              else if (TextOption.TextEquals(name, "m5-report"))
              {
                  fullSectionXpath = "<m5-report " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
              }
              else if (TextOption.TextEquals(name, "m5-reports"))
              {
                  fullSectionXpath = "<m5-reports " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
              }
              if (!TextOption.IsEmpty(fullSectionXpath))
              {
                  fullSectionXpath = "[" + fullSectionXpath.Trim().ToLower() + "]";
              }

          }
          else
          {
              // Regional mode normalizes leaf.operation and leaf.operation.attribute values as
              // GetSectionIdentifier does, but writes no title attribute.
              if (TextOption.TextEquals(name, "leaf.operation"))
              {
                  string sValue = XMLQuery.GetAttribute(section, "value");
                  sValue = sValue.Trim().ToLower().Replace("-", "_");
                  fullSectionXpath = "<leaf.operation.attribute " + "value=\"" + sValue + "\"" +
                      " xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"" +
                      " checksum=\"" + XMLQuery.GetAttribute(section, "checksum") + "\"";
              }
              else if (TextOption.TextEquals(name, "leaf.operation.attribute"))
              {
                  string sValue = XMLQuery.GetAttribute(section, "value");
                  sValue = sValue.Trim().ToLower().Replace("-", "_");
                  fullSectionXpath = "<leaf.operation.attribute " + "value=\"" + sValue + "\"";
              }
              else if (TextOption.TextEquals(name, "sectionListRef"))
              {
                  fullSectionXpath =
                      "<sectionListRef xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";
              }
              else if (TextOption.TextEquals(name, "cond_subset"))
              {
                  fullSectionXpath =
                      "<cond_subset xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";
              }
              else if (TextOption.TextEquals(name, "cond_characteristic"))
              {
                  fullSectionXpath =
                      "<cond_characteristic xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";
              }
              else if (TextOption.TextEquals(name, "m5-report"))
              {
                  fullSectionXpath = "<m5-report " + "ID=\"" + XMLQuery.GetAttribute(section, "ID") + "\"";
              }
              else if (TextOption.TextEquals(name, "sectionContentsRef"))
              {
                  fullSectionXpath = "<sectionContentsRef " +
                      "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"" +
                      " checksum=\"" + XMLQuery.GetAttribute(section, "checksum") + "\"" +
                      " checksum-type=\"" + XMLQuery.GetAttribute(section, "checksum-type") + "\"";
              }
              else if (TextOption.TextEquals(name, "leaf"))
              {
                  fullSectionXpath = "title=\"" + XMLQuery.GetAttribute(section, "title") + "\"";
              }
              else if (TextOption.TextEquals(name, "lc"))
              {
                  fullSectionXpath = "xlink:href=\"" + XMLQuery.GetAttribute(section, "xlink:href") + "\"";
              }

              if (!TextOption.IsEmpty(fullSectionXpath))
              {
                  fullSectionXpath = "[" + fullSectionXpath.Trim().ToLower() + "]";
              }

          }

          // As in GetSectionIdentifier, the element name is prefixed unchanged, and names missing
          // from both tables come back bare.
          fullSectionXpath = name + fullSectionXpath;
          
          return fullSectionXpath;
      }      
   }
}
