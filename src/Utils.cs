using UnityEngine;

public static class Utils {
    /// <summary>
    /// Depth first: the first descendant of parent at any depth with that name, or null.
    /// </summary>
    public static Transform FindRecursive(Transform parent, string name) {
        for (int i = 0; i < parent.childCount; i++) {
            Transform child = parent.GetChild(i);
            if (child.name == name) {
                return child;
            }
            Transform found = FindRecursive(child, name);
            if (found != null) {
                return found;
            }
        }
        return null;
    }
}
