using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

/// <summary>
/// Strongly typed access to the user interface resources
/// </summary>
[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
internal sealed class UiResources
{
    private static ResourceManager resourceManager;
    private static CultureInfo resourceCulture;

    internal UiResources()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (resourceManager == null)
        {
            ResourceManager manager = new ResourceManager(StringTable.aip(-20708824), typeof(UiResources).Assembly);
            resourceManager = manager;
        }
        return resourceManager;
    }

    internal static CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static Bitmap GetImage()
    {
        object obj = GetResourceManager().GetObject(StringTable.aip(-20708747), resourceCulture);
        return (Bitmap)obj;
    }
}
