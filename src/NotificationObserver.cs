/*
 * Component that registers with the scene's NotificationCenter in Awake using its message and
 * sender filters, unregisters in OnDestroy, and forwards each delivered Notification to
 * OnNotification on its own GameObject.
 */
using UnityEngine;

public class NotificationObserver : MonoBehaviour {
  public string message;
  public GameObject sender;

  private void Awake()
  {
    // Registration happens only here, so message or sender must be set before Awake runs; with
    // neither set, or with no center in the scene, the component never registers.
    if (string.IsNullOrEmpty(message) &&
        sender == null) {
      Debug.LogWarning
        (name + ": NotificationObserver requires message or sender");
      return;
    }
    if (SceneSingleton<NotificationCenter>.Instance == null) {
      Debug.LogWarning
        (name + ": NotificationObserver requires NotificationCenter");
      return;
    }

    SceneSingleton<NotificationCenter>.Instance.AddObserver
      (Internal_OnNotification, message, sender);
  }

  private void OnDestroy()
  {
    if (SceneSingleton<NotificationCenter>.Instance != null) {
      SceneSingleton<NotificationCenter>.Instance.RemoveObserver
      (Internal_OnNotification);
    }
  }

  private void Internal_OnNotification(Notification notification)
  {
    // SendMessage reaches every MonoBehaviour on this GameObject that has OnNotification, and
    // DontRequireReceiver avoids an error when none does.
    SendMessage("OnNotification",
                notification,
                SendMessageOptions.DontRequireReceiver);
  }
}
