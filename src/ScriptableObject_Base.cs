/*
 * Empty abstract base that the asset classes derive from.
 */
using UnityEngine;

public abstract class ScriptableObject_Base : ScriptableObject
{
}
