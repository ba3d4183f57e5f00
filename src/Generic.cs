using UnityEngine;

/// <summary>
/// Helpers for object hierarchies.
/// </summary>
public static class Generic
{
    /// <summary>
    /// Parents child to parent with its local position, rotation and scale reset.
    /// </summary>
    public static void ObjectAttach(Transform child, Transform parent)
    {
        child.parent = parent;
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
    }

    /// <summary>
    /// Destroys every child. They are taken off the parent at once, so lookups by name find only what is made after.
    /// </summary>
    public static void DestroyChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            child.parent = null;
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Deactivates every child, and the parent too when includeSelf is set.
    /// </summary>
    public static void HideChildren(Transform parent, bool includeSelf)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.SetActive(false);
        }
        if (includeSelf) parent.gameObject.SetActive(false);
    }
}
