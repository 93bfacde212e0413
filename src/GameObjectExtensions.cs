using UnityEngine;

/// <summary>
/// Only extension methods but you need one file per class for Unity. So we put them all in here.
/// </summary>
public static class GameObjectExtensions
{
    /// <summary>
    /// Checks if a GameObject is active in the hierarchy.
    /// </summary>
    /// <param name="target"></param>
    /// <returns>True if the GameObject is active in the hierarchy.</returns>
    public static bool GetActive(this GameObject target)
    {
        // activeInHierarchy is false whenever a parent is inactive, even if the object's own
        // active flag is on.
        return target.activeInHierarchy;
    }
}
