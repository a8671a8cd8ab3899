using UnityEngine;

/// <summary>
/// Labels for the training count. The update method currently changes nothing.
/// </summary>
public class TrainingCounter : MonoBehaviour
{
    public UILabel TrainingCount;
    public UILabel TrainingMessage;

    /// <summary>
    /// A light red, given as 0–255 components scaled to 0–1.
    /// </summary>
    private Color Notice = new Color(234 / 255.0f, 186 / 255.0f, 186 / 255.0f);
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    public void UpdateTrainingCount()
    {
    }
}
