/*
 * List helpers that pick and shuffle with UnityEngine.Random, plus a layer setter for GameObject
 * hierarchies. The int overload of Random.Range excludes its upper bound, so the indexes drawn
 * always lie in 0 to Count-1.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public static class ExtensionMethods
{
    public static T GetRandom<T>(this List<T> list)
    {
        int listSize = list.Count;
        // An empty list gives default(T) instead of throwing.
        if (listSize == 0) return default(T);

        int index = Random.Range(0, listSize);
        return list[index];
    }

    public static int GetRandomIndex<T>(this List<T> list)
    {
        int listSize = list.Count;
        if (listSize == 0) return -1;
        if (listSize == 1) return 0;

        int index = Random.Range(0, listSize);
        return index;
    }

    public static List<T> GetShuffled<T>(this List<T> list)
    {
        List<T> result = new List<T>();
        if (list.Count == 0) return result;

        // Draws without replacement from a copy, so the input stays unchanged and each element
        // appears exactly once; each draw is uniform among those left.
        List<T> cloneList = new List<T>(list);

        int listSize = cloneList.Count;
        for (int i = 0; i < listSize; i++)
        {
            int index = Random.Range(0, cloneList.Count);
            T value = cloneList[index];
            cloneList.RemoveAt(index);
            result.Add(value);
        }

        return result;
    }

    public static List<T> CloneContent<T>(this List<T> list) where T : System.ICloneable
    {
        List<T> result = new List<T>();
        if (list.Count == 0) return result;

        foreach (T value in list)
        {
            // The cast assumes each Clone returns an object assignable to T.
            result.Add((T)value.Clone());
        }

        return result;
    }

    public static void SetLayer(this GameObject parent, string layer,  bool includeChildren = true)
    {
        int layerIndex = LayerMask.NameToLayer(layer);
        parent.layer = layerIndex;
        if (includeChildren)
        {
            // GetComponentsInChildren with true includes inactive children and the parent's own
            // Transform.
            foreach (var trans in parent.transform.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = layerIndex;
            }
        }
    }
}
