#pragma warning disable 1591

namespace Prototype.Business.Model.Config
{
    /// <summary>
    /// Constants of the builder's multiple leaf dialog: the attribute names it reads from the
    /// tree and the light table, the properties it shares between the new leaves, and the
    /// attributes it sends for each file. Leaf attributes the server reads carry its x_ names.
    /// </summary>
    public partial class GlobalConstants
    {
        // Attributes of the tree nodes and the light table.
        public const string cint_FilePath_AttrName = "x_href";
        public const string cint_FileName_AttrName = "filename";
        public const string cint_PlatformType_AttrName = "x_platform";
        public const string cint_SectionPath_AttrName = "x_path";
        public const string cint_Hhref_AttrName = "x_leaf";
        public const string cint_IBIM360_AttrName = "x_child";

        // Properties shared by the new leaves.
        public const string cint_VaultedOriginalPath_AttrName = "original-path";
        public const string cint_UseSheetColBlocks_AttrName = "title";
        public const string cint_DELIVERABLE_AttrName = "deliverable";
        public const string cint_PLATFORM_AttrName = "platform";
        public const string cint_OriginalFilename_AttrName = "original-filename";
        public const string cint_NewLTableSaveAs_AttrName = "new-save-as";
        public const string cint_EnableIFST_AttrName = "enable-fast-file";
        public const string cint_Phase_AttrName = "phase";
        public const string cint_Role_AttrName = "role";
        public const string cint_Sequence_AttrName = "sequence";
        public const string cint_Class_AttrName = "class";
        public const string cint_SectionHref_AttrName = "section-href";
        public const string cint_SectionName_AttrName = "section-name";
        public const string cint_OriginalPath_AttrName = "cpx_path";
        public const string cint_Title_AttrName = "x_title";
        public const string cint_LTableSaveAs_AttrName = "save-as";
        public const string cint_IsFastFile_AttrName = "is-fast-file";
        public const string cint_IsUnread_AttrName = "is-unread";

        // Attributes of each new leaf.
        public const string cint_Name_AttrName = "ID";
        public const string cint_Href_AttrName = "x_href";
        public const string cint_DocType_AttrName = "x_type";
        public const string cint_DrawingDocType_Value = "leaf";
        public const string cint_Facility_AttrName = "facility";
        public const string cint_Discipline_AttrName = "discipline";
        public const string cint_Deliverable_AttrName = "deliverable-type";
        public const string cint_ContentDate_AttrName = "content-date";
        public const string cint_SchemaVersion_AttrName = "schema-version";
        public const string cint_ThisSchemaVersion_Value = "1.0";
        public const string cint_Revision_AttrName = "revision";

        // The folder name in the light table's path that the deliverable replaces, and the end
        // of every leaf path.
        public const string appENCLOSING_GENERIC_FOLDER_NAME = "{deliverable}";
        public const string DiffuserEnclosingFolderBoundary = "/";
    }
}
