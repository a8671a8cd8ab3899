/*
 * Shows the match clock text with a late-game effect. After Frame200 sets the rush flag, each
 * SetTime scales the text to 1.25x and restarts a red-to-white fade. FixedUpdate then shrinks the
 * scale by 0.01 per physics step back to 1x.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GameUITime : MonoBehaviour
{
    /// <summary>
    /// Scale is held as an integer percent, so the rush value of 125 falls back to 100 in 25
    /// FixedUpdate steps.
    /// </summary>
    private const int DEFAULT_SCALE100 = 100;
    private const int RUSH_SCALE100 = 125;
    private const int DECREASE_SCALE100 = 1;

    private Text _text;
    private float _startTime;
    private bool _rush;
    private int _scale100 = 100;
    private Vector3 _scaleVector = new Vector3();

    void Awake()
    {
        _scale100 = DEFAULT_SCALE100;
        _scaleVector.Set(Scale, Scale, Scale);
        transform.localScale = _scaleVector;

        _text = GetComponent<Text>();
        _rush = false;
    }

    public void SetTime(string timeStr)
    {
        _text.text = timeStr;

        if (_rush)
        {
            // Restarts the fade clock and the pop on every time update once rush is active.
            _startTime = Time.fixedTime;
            _scale100 = RUSH_SCALE100;
        }
    }

    public void Frame200()
    {
        _rush = true;
    }

    void FixedUpdate()
    {
        if (_rush)
        {
            if (_scale100 > DEFAULT_SCALE100)
            {
                _scale100 -= DECREASE_SCALE100;
                _scaleVector.Set(Scale, Scale, Scale);
                transform.localScale = _scaleVector;
            }

            // The colour fades from red to white over one second measured from the last
            // SetTime, past the end of the scale pop. Lerp clamps at white.
            _text.color = Color.Lerp(Color.red, Color.white, Time.fixedTime - _startTime);
        }
    }

    /// <summary>
    /// Converts the percent to a factor, so 125 becomes 1.25.
    /// </summary>
    private float Scale { get { return Convert.ToSingle(_scale100) / Convert.ToSingle(DEFAULT_SCALE100); } }
}
