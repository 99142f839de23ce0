
/*
 * Error categories for links and BM entries; UNSPECIFIED comes first, so it is the enum's default
 * zero value.
 */
namespace Prototype.Business.Util
{
  public enum LinkandBMErrorType
  {
    UNSPECIFIED,
    BROKEN,
    CORRUPT,
    NAMED_DEST_PAGE_NOT_EXITS,
    MULTIPLE_ACTION,
    EXTERNAL_URI,
    INACTIVE,
    NON_RELATIVE_ABSOLUTE,
    NOT_INHERIT_ZOOM,
    UNKNOWN_ACTION,
    CONTAIN_BACKSLASH
  }
}
