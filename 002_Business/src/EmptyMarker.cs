/// <summary>
/// Sealed marker type that holds no state and adds no behavior.
/// </summary>
internal sealed class EmptyMarker
{
    public EmptyMarker()
    {
    }
}
