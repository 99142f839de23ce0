/// <summary>
/// Mode of a viewer or builder tree node (TreeNode2): the workspace's mode, or the level of the
/// node in the submission tree.
/// </summary>
public enum NodeLevel
{
    AppModeView,
    AppModeEdit,
    AppModeViewWithChanges,
    Application,
    Sequence,
    Submission,
    Index
}

/// <summary>
/// Kind of element a tree node (TreeNode2) stands for in the submission's backbone.
/// </summary>
public enum NodeKind
{
    Root,
    RootNode,
    ApplicationInfo,
    LocalInternationalInfo,
    Module,
    SubModule,
    Section,
    Heading,
    Leaf,
    LeafDocument,
    Document,
    LFolder,
    Study,
    RelatedDocuments,
    CrossReferenceSubset,
    CrossReferenceGrouping,
    CrossReferenceDefinition,
    LifecycleGrouping,
    LegacyPublishingGrouping,
    LogicalModule,
    LogicalPart,
    LogicalEntry,
    NodeExtension,
    ItemModule11,
    ItemModule14,
    ItemModule15,
    IBIM360
}

/// <summary>
/// Kind of entry of a folder tree node (TreeNode).
/// </summary>
public enum EntryKind
{
    FULLSECTION,
    SUBSECTION,
    TITLE,
    BLANK,
    File
}

/// <summary>
/// The workspace a folder tree node (TreeNode) belongs to.
/// </summary>
public enum FolderRole
{
    FOLDER_MIGRATION,
    Viewer,
    BUILDER,
    Application,
    Staging
}
