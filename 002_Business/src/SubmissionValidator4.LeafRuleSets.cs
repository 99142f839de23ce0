using System.Diagnostics;

internal sealed partial class SubmissionValidator4 : IXmlNodeHandler
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LeafDocumentTypes leafDocumentTypes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LeafSectionRules leafSectionRules;

    private LeafDocumentTypes GetValBus()
    {
        if (leafDocumentTypes == null)
            leafDocumentTypes = new LeafDocumentTypes(_Rule.sequenceInfo.sequenceFolder);
        return leafDocumentTypes;
    }

    private LeafSectionRules GetLeafRules()
    {
        if (leafSectionRules == null)
            leafSectionRules = new LeafSectionRules();
        return leafSectionRules;
    }
}
