// Stands in for Unity's uGUI (UnityEngine.UI), UnityEngine.EventSystems and UnityEngine.Events: stored values only.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }
    public class Text : Graphic { public string text = ""; }
    public class Image : Graphic { public Sprite sprite; public float fillAmount = 1f; }
    public class Button : Behaviour { }
    public class Toggle : Behaviour { public bool isOn; }
    public class Slider : Behaviour { public float value; }
    public class ScrollRect : Behaviour { public bool horizontal = true; public float horizontalNormalizedPosition; }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
