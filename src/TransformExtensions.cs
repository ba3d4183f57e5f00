using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// The direct child with this name, made at the parent's origin when there is none. Deeper descendants are not
    /// searched, so groups of the same name can hang under different parents.
    /// </summary>
    public static Transform FindOrCreateChildTransform(this Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name) return child;
        }

        var created = new GameObject(name).transform;
        created.SetParent(parent, false);
        return created;
    }
}
