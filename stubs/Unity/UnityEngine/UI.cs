// Stands in for Unity's uGUI (UnityEngine.UI), UnityEngine.EventSystems and UnityEngine.Events: stored values, and a Toggle's value change.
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
    public class Toggle : Behaviour
    {
        bool _isOn;
        public Events.UnityEvent<bool> onValueChanged = new Events.UnityEvent<bool>();
        // As in Unity, a changed value runs what is wired to onValueChanged; a tap flips it.
        public bool isOn { get { return _isOn; } set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
    }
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
    public delegate void UnityAction<T0>(T0 arg0);
    public class UnityEvent<T0>
    {
        UnityAction<T0> _calls;
        public void AddListener(UnityAction<T0> call) { _calls += call; }
        public void Invoke(T0 arg0) { _calls?.Invoke(arg0); }
    }
}
