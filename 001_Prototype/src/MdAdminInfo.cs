/// <summary>
/// One row of the regional administrative information: the node's attribute values, in the
/// order their names were first met, as Field1, Field2 ...
/// </summary>
internal sealed class MdAdminInfo
{
	private System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();

	/// <summary>
	/// Sets the value of a field, named "field" and its number.
	/// </summary>
	public void SetValue(string field, string value)
	{
		values[field.ToLower()] = value;
	}

	private string GetValue(string field)
	{
		string value;
		values.TryGetValue(field, out value);
		return value;
	}

	public string Field1 { get { return GetValue("field1"); } }
	public string Field2 { get { return GetValue("field2"); } }
	public string Field3 { get { return GetValue("field3"); } }
	public string Field4 { get { return GetValue("field4"); } }
	public string Field5 { get { return GetValue("field5"); } }
	public string Field6 { get { return GetValue("field6"); } }
	public string Field7 { get { return GetValue("field7"); } }
	public string Field8 { get { return GetValue("field8"); } }
	public string Field9 { get { return GetValue("field9"); } }
	public string Field10 { get { return GetValue("field10"); } }
}
