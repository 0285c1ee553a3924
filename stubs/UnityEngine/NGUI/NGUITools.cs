// Stands in for NGUI's NGUITools: adding children under a parent and the sound volume setting.
using UnityEngine;

public static class NGUITools
{
    // Kept in PlayerPrefs as NGUI does
    public static float soundVolume
    {
        get { return PlayerPrefs.GetFloat("Sound", 1f); }
        set { PlayerPrefs.SetFloat("Sound", value); }
    }

    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Place(go.transform, parent);
        }
        return go;
    }

    // A clone of the prefab under the parent, at its origin, on its layer
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Place(go.transform, parent);
        }
        return go;
    }

    private static void Place(Transform t, GameObject parent)
    {
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        t.gameObject.layer = parent.layer;
    }
}
