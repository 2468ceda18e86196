using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers for objects made at run time: parenting, layers, sorting of their renderers and the
/// buttons of a screen. Each acts on the object and all its children, inactive ones included.
/// </summary>
public static class GameUtility
{
    /// <summary>
    /// Puts child under parent at the parent's origin, unrotated and at scale one.
    /// </summary>
    public static void InitTransform(Transform parent, GameObject child)
    {
        if (null != child)
        {
            InitTransform(parent, child.transform);
        }
    }

    public static void InitTransform(Transform parent, Transform child)
    {
        if (null == child)
        {
            return;
        }
        child.SetParent(parent, false);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
    }

    public static void SetLayer(GameObject go, LayerType layer)
    {
        if (null == go)
        {
            return;
        }
        foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = (int)layer;
        }
    }

    /// <summary>
    /// Moves every renderer to the sorting layer of that name and keeps their orders.
    /// </summary>
    public static void SetSortingLayer(this GameObject go, SortingLayerType layer)
    {
        foreach (Renderer r in Renderers(go))
        {
            r.sortingLayerName = layer.ToString();
        }
    }

    public static void SetSortingLayer(this GameObject go, SortingLayerType layer, int order)
    {
        SetSortingLayer(go, layer);
        SetSortingOrder(go, order);
    }

    /// <summary>
    /// The same with a layer id read from another renderer or canvas.
    /// </summary>
    public static void SetSortingLayer(GameObject go, int layerId, int order)
    {
        foreach (Renderer r in Renderers(go))
        {
            r.sortingLayerID = layerId;
        }
        SetSortingOrder(go, order);
    }

    public static void SetSortingOrder(GameObject go, int order)
    {
        foreach (Renderer r in Renderers(go))
        {
            r.sortingOrder = order;
        }
    }

    /// <summary>
    /// Makes every button under go pressable or not (a screen locks its buttons while it closes
    /// or waits for the server).
    /// </summary>
    public static void SetButtonEnabled(GameObject go, bool enabled)
    {
        if (null == go)
        {
            return;
        }
        foreach (Button button in go.GetComponentsInChildren<Button>(true))
        {
            button.interactable = enabled;
        }
    }

    static Renderer[] Renderers(GameObject go)
    {
        return null == go ? new Renderer[0] : go.GetComponentsInChildren<Renderer>(true);
    }
}
