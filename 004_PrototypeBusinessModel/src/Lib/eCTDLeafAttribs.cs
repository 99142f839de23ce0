/*
 * Attribute names on eCTD leaf elements: link target, operation and modified file.
 */
namespace Prototype.Business.Model.Lib
{
    public class eCTDLeafAttribs
    {
        public const string XLINK_HREF = "xlink:href";
        public const string OPERATION = "operation";
        public const string MODIFIED_FILE = "modified-file";
        public eCTDLeafAttribs() { }
    }
}
