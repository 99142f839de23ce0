namespace Prototype
{
	/// <summary>
	/// Attribute names the viewer workspace reads on the nodes of the submission TOC and of the
	/// admin XML, in the ectd: form the tree nodes use for their other attributes.
	/// </summary>
	internal static class WorkspaceAttribute
	{
		public const string SegmentNumber = "ectd:Sequence";
		public const string ModuleCode = "ectd:ModuleCode";
		public const string OccuranceSequence = "ectd:Occurrence";
		public const string FileName = "ectd:FileName";
		public const string OpModuleKey = "ectd:ID";
		public const string OpModuleKeyAlternate = "ectd:instance-id";
		public const string OpModuleKeyComponent = "ectd:Operation";
		public const string ParentIdRef = "ectd:ParentID";
		public const string MappingKey = "ectd:LeafTitle";
	}
}
