public class UnitAttribute_ScriptableObject : ScriptableObject_Base
{
    /// <summary>
    /// Most stacks a unit can hold.
    /// </summary>
    public int instanceLimit = 1;
    public bool doesResetAtEndOfDay;
}
