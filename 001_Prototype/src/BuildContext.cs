/// <summary>
/// The way a leaf dialog was opened. The workspace names the action (new leaf, replace, drop);
/// the leaf dialog names the mode it shows, so each workspace name is the mode that serves it.
/// Holders may keep null when no mode applies.
/// </summary>
public sealed class BuildContext
{
    private readonly string name;

    private BuildContext(string name)
    {
        this.name = name;
    }

    // modes of the leaf dialog
    public static readonly BuildContext Add = new BuildContext("Add");
    public static readonly BuildContext Import2014 = new BuildContext("Import2014");
    public static readonly BuildContext Modify = new BuildContext("Modify");
    public static readonly BuildContext Properties = new BuildContext("Properties");
    public static readonly BuildContext BIM360 = new BuildContext("BIM360");

    // workspace actions: a new leaf below a section has no file yet; an application leaf replaced
    // by a file becomes a new leaf beside it; a new sequence leaf is changed in place; a file
    // dropped on a section is imported below it
    public static readonly BuildContext NewLeaf = Properties;
    public static readonly BuildContext ReplaceLeaf = Add;
    public static readonly BuildContext ReplaceNewLeaf = Modify;
    public static readonly BuildContext DropOnNode = Import2014;

    public override string ToString()
    {
        return name;
    }
}
