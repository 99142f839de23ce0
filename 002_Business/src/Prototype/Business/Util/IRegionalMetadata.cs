/*
 * Contract that fills an XmlDocument with regional metadata for a RequestReader and reports
 * success as a bool.
 */
using System.Xml;
using Prototype.Business.Model.Transport;

namespace Prototype.Business.Util
{
  public interface IRegionalMetadata
  {
    bool GeneratateRegionalMetadata(XmlDocument docREG, string regDTDVersion, RequestReader request);
  }
}
