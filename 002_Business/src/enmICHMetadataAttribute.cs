/// <summary>
/// An attribute that ICH special sections carry; ValSubmissionFrame maps each to the section
/// names that hold it.
/// </summary>
public enum enmICHMetadataAttribute
{
	toc_number,
	leaf_id,
	designator,
	mime_type,
	m1file_id,
	NUMBER_2011,
	Manufacturer,
	DosageForm,
	Excipient,
	Indication
}
