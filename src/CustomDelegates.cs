/// <summary>
/// Holds a shared delegate type for parameterless void handlers.
/// </summary>
public static class CustomDelegates
{
    public delegate void VoidHandler();
}
