/*
 * Lets a ScrollRect scroll horizontally only while the pointer is over it: enter and exit events
 * switch ScrollRect.horizontal and a flag that CheckScrollArea reports. Scroll subtracts the given
 * amount from the normalized position and does nothing while horizontal scrolling is off.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollDeck : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private ScrollRect _scrollRect;
    private bool _scrollArea;

    private void Start()
    {
        _scrollRect = this.GetComponent<ScrollRect>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _scrollRect.horizontal = true;
        _scrollArea = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _scrollArea = false;
        _scrollRect.horizontal = false;
    }

    public void Scroll(float pos)
    {
        if (_scrollRect.horizontal)
        {
            _scrollRect.horizontalNormalizedPosition -= pos;
        }
    }

    public bool CheckScrollArea()
    {
        return _scrollArea;
    }
}
