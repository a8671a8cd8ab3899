// Stands in for the NGUI plug-in's widgets and helpers (global namespace): stored values, grid layout and position tween.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int height = 100;
    /// <summary>
    /// MakePixelPerfect does nothing here, while NGUI resizes the widget to fit its sprite or text.
    /// </summary>
    public void MakePixelPerfect() { }
}

public class UILabel : UIWidget { public string text = ""; }

public class UISprite : UIWidget { public string spriteName = ""; }

public class UIPanel : MonoBehaviour
{
    public int depth;
    public Vector2 clipOffset;
}

public class UIScrollView : MonoBehaviour { public void ResetPosition() { } }

public class UICamera : MonoBehaviour { }

public class UIAnchor : MonoBehaviour { public Vector2 relativeOffset; }

public class UIProgressBar : MonoBehaviour { public float value; }

public class UIToggle : MonoBehaviour
{
    public bool value;
    /// <summary>
    /// Set ignores notify: the value changes but no change callbacks run, unlike NGUI, which runs
    /// them when notify is true.
    /// </summary>
    public void Set(bool state, bool notify) { value = state; }
}

// Lays the active children out in rows of maxPerLine (0: one row), cellWidth apart and cellHeight down.
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f, cellHeight = 200f;
    public int maxPerLine;

    public bool RemoveChild(Transform t)
    {
        if (t == null || t.parent != transform) return false;
        t.parent = null;
        Reposition();
        return true;
    }

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
            child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
            i++;
        }
    }
}

public class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseOut }
    public Method method = Method.Linear;
    public float duration = 1f;
    protected float factor;

    protected virtual void OnUpdate(float t) { }

    void Update()
    {
        factor = duration > 0 ? Mathf.Clamp01(factor + Time.deltaTime / duration) : 1f;
        float t = factor;
        if (method == Method.EaseOut) t = 1f - (1f - t) * (1f - t);
        OnUpdate(t);
        if (factor >= 1f) enabled = false;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float t) { transform.localPosition = from + (to - from) * t; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var tween = go.GetComponent<TweenPosition>() ?? go.AddComponent<TweenPosition>();
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.duration = duration;
        tween.factor = 0f;
        tween.enabled = true;
        if (duration <= 0f) { tween.OnUpdate(1f); tween.enabled = false; }
        return tween;
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }
}
