/*
 * Registers created GameObjects by name for later lookup, and searches a transform hierarchy
 * depth-first for a named bone.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's named containers, built by BuildSceneUtil.
/// </summary>
public class ContainerUtil
{
    private static Dictionary<string, GameObject> containers = new Dictionary<string, GameObject>();

    public static GameObject addContainer(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        // A later container of the same name replaces the entry; the older object stays in the
        // scene.
        containers[name] = go;
        return go;
    }

    public static GameObject getConainer(string name)
    {
        GameObject go;
        containers.TryGetValue(name, out go);
        return go;
    }

    public static Transform findBoneTransform(Transform root, string boneName)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            // A matching child wins before its own children are searched; root's own name is never
            // checked.
            Transform found = child.name == boneName ? child : findBoneTransform(child, boneName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
