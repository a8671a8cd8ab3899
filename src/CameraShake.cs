using UnityEngine;

/// <summary>
/// Shakes the main camera around its resting place for a short time; a stronger or later shake
/// takes over from the running one.
/// </summary>
public class CameraShake : MonoBehaviour
{
    private Vector3 _restPos;
    private float _power = 0.0f;
    private float _endTime;

    public void Shake() { Begin(0.3f, 0.5f); }
    public void ShakeSmall() { Begin(0.15f, 0.3f); }
    public void ShakeTiny() { Begin(0.05f, 0.2f); }

    private void Begin(float power, float time)
    {
        if (_power == 0.0f)
        {
            _restPos = transform.localPosition;
        }
        _power = power;
        _endTime = Time.time + time;
    }

    void Update()
    {
        if (_power == 0.0f)
        {
            return;
        }

        if (_endTime <= Time.time)
        {
            transform.localPosition = _restPos;
            _power = 0.0f;
            return;
        }

        transform.localPosition = _restPos + new Vector3(Random.Range(-_power, _power), 0.0f, Random.Range(-_power, _power));
    }
}
