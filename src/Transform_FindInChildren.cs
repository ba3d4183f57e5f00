using UnityEngine;

public static class Transform_FindInChildren
{
    /// <summary>
    /// The first descendant of that name, searched depth-first, or null.
    /// </summary>
    public static Transform FindInChildren(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name) return child;
            Transform found = FindInChildren(child, name);
            if (found != null) return found;
        }
        return null;
    }
}
