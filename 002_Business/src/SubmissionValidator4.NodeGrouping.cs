using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;

#region Class:SubmissionValidator4
internal sealed partial class SubmissionValidator4 : IXmlNodeHandler {

  #region Methods
  /// <summary>
  /// Returns the children of sourceRoot grouped by the lower-cased, trimmed value of the given
  /// attribute. The groups are sorted by key, and within a group the document order is kept. For
  /// example, keys "B", "a", "b" give the order a, B, b.
  /// </summary>
  private List<XmlNode> GroupNodesByAttribute(XmlNode sourceRoot, string sortKeyAttrName) {
    List<XmlNode> rt = new List<XmlNode>();
    Dictionary<string, List<XmlNode>> tmp = new Dictionary<string, List<XmlNode>>();
    List<string> sortKeys = new List<string>();

    for(int i = 0; i < sourceRoot.ChildNodes.Count; i++) {
      XmlNode childNode = sourceRoot.ChildNodes[i];
      string sortKey = XMLQuery.GetAttribute(childNode, sortKeyAttrName);
      sortKey = sortKey.ToLower().Trim();

      List<XmlNode> shared = null;

      if(tmp.ContainsKey(sortKey))
        shared = tmp[sortKey];
      else {
        shared = new List<XmlNode>();
        tmp.Add(sortKey, shared);
        sortKeys.Add(sortKey);
      }

      shared.Add(childNode);
    }

    // List.Sort uses the current culture's string comparison, not ordinal ordering.
    sortKeys.Sort();

    for(int i = 0; i < sortKeys.Count; i++) {
      string sortKey = sortKeys[i];
      List<XmlNode> shared = tmp[sortKey];

      for(int j = 0; j < shared.Count; j++) {
        XmlNode childNode = shared[j];
        rt.Add(childNode);
      }
    }

    List<XmlNode> result = rt;
    return result;
  }
  /// <summary>
  /// Maps each child's "loc" to its file key. Dictionary.Add throws on a repeated "loc". A null
  /// root gives an empty map.
  /// </summary>
  private Dictionary<string, string> GetAttributePairs(XmlNode nourishRoot) {
    Dictionary<string, string> rt = new Dictionary<string, string>();

    if(nourishRoot != null) {
      for(int i = 0; i < nourishRoot.ChildNodes.Count; i++) {
        XmlNode nourishReferenceNode = nourishRoot.ChildNodes[i];
        string leftValue = XMLQuery.GetAttribute(nourishReferenceNode, InternalSymbols.Symbol_File_Key);
        string rightValue = XMLQuery.GetAttribute(nourishReferenceNode, "loc");

        rt.Add(rightValue, leftValue);
      }
    }

    Dictionary<string, string> result = rt;
    return result;
  }
  #endregion

}
#endregion
