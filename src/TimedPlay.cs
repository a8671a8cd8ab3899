using UnityEngine;

public class TimedPlay : MonoBehaviour
{
    private AudioSource _audioSource;
    /// <summary>
    /// Negative means no stop is pending, so Update leaves the sound alone.
    /// </summary>
    private float _endTime = -1.0f;

    // Use this for initialization
    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    public void SetEndTime(float playTime)
    {
        _endTime = Time.time + playTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (_endTime>0 && _endTime <= Time.time)
        {
            _audioSource.Stop();
            // Reset so Stop runs only once per request.
            _endTime = -1;
        }
    }
}
