using UnityEngine;

/// <summary>
/// A popup that closes itself: SetTimeout, or a _timeout set in the scene that starts when the popup
/// first shows (the start popup over the intro).
/// </summary>
public class TimedPopup : MonoBehaviour
{
    public float _timeout = 0.0f;
    /// <summary>
    /// Negative means no close is pending.
    /// </summary>
    private float _endTime = -1.0f;

    void Start()
    {
        if (_timeout > 0.0f)
        {
            SetTimeout(_timeout);
        }
    }

    public void SetTimeout(float seconds)
    {
        _endTime = Time.time + seconds;
    }

    void Update()
    {
        if (_endTime > 0.0f && _endTime <= Time.time)
        {
            gameObject.SetActive(false);
            _endTime = -1.0f;
        }
    }
}
