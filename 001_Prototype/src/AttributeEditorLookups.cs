/// <summary>
/// Choices the attribute editor lists for the operation and version attributes of a leaf; each
/// choice is shown and stored by its name.
/// </summary>
public enum SelraniaViews
{
    Current,
    ApplicationX,
    ModuleTwo,
    ModuleThree,
    ModuleFour
}

public enum SelraniaFTPStructure
{
    Active,
    NewTo
}
