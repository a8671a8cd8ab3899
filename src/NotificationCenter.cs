/*
 * A scene-wide publish/subscribe hub. Observers register either for a message name or for a sender
 * GameObject, and are kept in per-key lists sorted by ascending priority. SendNotification
 * dispatches at once, while PostNotification queues a notification with a Time.time deadline that
 * Update checks each frame. ProcessNotification calls the message list when the notification's
 * message has one, otherwise the sender's list, and then hands the Notification back to Pool, so
 * observers must not keep it after their callback returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationCenter : SceneSingleton<NotificationCenter> {
	/// <summary>
	/// A single registration. The three-argument constructor gives it priority 0.
	/// </summary>
	protected class Observing {
		public Observer observer;
		public string message;
		public GameObject sender;
		public int priority;
		
		public Observing(Observer observer, string message, GameObject sender) {
			this.observer = observer;
			this.message = message;
			this.sender = sender;
			this.priority = 0;
		}
		
		public Observing(Observer observer, string message, GameObject sender, int priority) {
			this.observer = observer;
			this.message = message;
			this.sender = sender;
			this.priority = priority;
		}
		
		/// <summary>
		/// Returns false when neither a message nor a sender is set. With only a sender it matches
		/// on the sender, with only a message it matches on the message, and with both set both
		/// must match.
		/// </summary>
		public bool Observe(string message, GameObject sender) {
			bool messageObserve = string.Equals(this.message, message);
			bool senderObserve = this.sender == sender;
			if(string.IsNullOrEmpty(this.message) && this.sender == null) {
				return false;
			}
			if(string.IsNullOrEmpty(this.message)) {
				return senderObserve;
			} else if(this.sender == null) {
				return messageObserve;
			} else if(senderObserve && messageObserve) {
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Pairs a queued notification with the Time.time from which Update may deliver it.
	/// </summary>
	protected class Delaying {
		public Notification notification;
		public float awakeTime;
		
		public Delaying(Notification notification, float awakeTime) {
			this.notification = notification;
			this.awakeTime = awakeTime;
		}
	}
	
	public delegate void Observer(Notification notification);

    /// <summary>
    /// Set at the start of each dispatch and never cleared, so it keeps the last processed message.
    /// </summary>
    public string currentMessage = string.Empty;
	protected Dictionary<string,List<Observing>> messageObservings = new Dictionary<string,List<Observing>>();
	protected Dictionary<object,List<Observing>> senderObservings = new Dictionary<object,List<Observing>>();
	protected List<Delaying> delayings = new List<Delaying>();
	protected List<Delaying> disposables = new List<Delaying>();
	
	/// <summary>
	/// A non-empty message always makes the message the key, even when a sender is also given; the
	/// sender is then only stored on the entry and is not checked at dispatch. With an empty
	/// message, a non-null sender becomes the key. With neither, the method warns and registers
	/// nothing.
	/// </summary>
	public void AddObserver(Observer observer, string message, GameObject sender = null) {
		Observing observing = null;
		List<Observing> observings = null;
		if(!string.IsNullOrEmpty(message)) {
			observing = new Observing(observer, message, sender);
			if(messageObservings.ContainsKey(message)) {
				observings = messageObservings[message];
			} else {
				observings = new List<Observing>();
				messageObservings [message] = observings;
			}
			
			observings.Add(observing);
		} else {
			if(sender != null) {
				observing = new Observing(observer, message, sender);
				if(senderObservings.ContainsKey(sender)) {
					observings = senderObservings[sender];
				} else {
					observings = new List<Observing>();
					senderObservings [sender] = observings;
				}
				observings.Add(observing);
			} else {
				Debug.LogWarning("Failed to AddObserver. Message or Sender parameter required.");
				return;
			}
		}
		// Sorting after every add keeps priorities ascending, so lower numbers run first.
		// List.Sort is not stable, so observers with equal priority may run in any order.
		observings.Sort(SortObserving);
	}
		
	/// <summary>
	/// Routes exactly like the overload above, but keeps the given priority.
	/// </summary>
	public void AddObserver(Observer observer, string message, GameObject sender, int priority) {
		Observing observing = null;
		List<Observing> observings = null;
		if(!string.IsNullOrEmpty(message)) {
			observing = new Observing(observer, message, sender, priority);
			if(messageObservings.ContainsKey(message)) {
				observings = messageObservings[message];
			} else {
				observings = new List<Observing>();
				messageObservings [message] = observings;
			}
			observings.Add(observing);
		} else {
			if(sender != null) {
				observing = new Observing(observer, message, sender, priority);
				if(senderObservings.ContainsKey(sender)) {
					observings = senderObservings[sender];
				} else {
					observings = new List<Observing>();
					senderObservings [sender] = observings;
				}
				observings.Add(observing);
			} else {
				Debug.LogWarning("Failed to AddObserver. Message or Sender parameter required.");
				return;
			}
		}
		observings.Sort(SortObserving);
	}
	
	public void RemoveObserver(Observer observer) {
		// Matches are gathered first and then removed, because removing from a List while
		// enumerating it throws. Delegates compare equal when they share the same method and
		// target. Emptied lists stay in the dictionaries.
		List<Observing> aux = new List<Observing>();
		foreach(var observings in messageObservings.Values) {
			foreach(var observing in observings) {
				if(observing.observer == observer) {
					aux.Add(observing);
				}
			}
			foreach(var observing in aux) {
				observings.Remove(observing);
			}
			aux.Clear();
		}
		
		foreach(var observings in senderObservings.Values) {
			foreach(var observing in observings) {
				if(observing.observer == observer) {
					aux.Add(observing);
				}
			}
			foreach(var observing in aux) {
				observings.Remove(observing);
			}
			aux.Clear();
		}
	}
	
	/// <summary>
	/// An ascending comparer, so a priority of -5 sorts ahead of 0.
	/// </summary>
	private int SortObserving(Observing a, Observing b) {
		if(a.priority > b.priority) {
			return 1;
		} else if(a.priority < b.priority) {
			return -1;
		}
		return 0;
	}
	
	public void SendNotification(Notification notification) {
		ProcessNotification(notification);
	}
	
	public void SendNotification(string message) {
		// The instance comes from Pool and goes back to it at the end of ProcessNotification.
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = message;
		SendNotification(notification);
	}

    public void SendNotification(string message, System.Collections.IDictionary userInfo)
    {
        Notification notification = Pool<Notification>.Instantiate();
        notification.message = message;
        notification.userInfo = userInfo;
        SendNotification(notification);
    }
	
    public void SendNotification(string message, GameObject sender) {
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = message;
		notification.sender = sender;
		SendNotification(notification);
	}

	public void PostNotification(string message) {
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = message;
		// Once Time.time is above roughly 0.1 s, the 1e-8 offset is below float precision, so
		// awakeTime equals Time.time and the next Update pass delivers the notification.
		float awakeTime = Time.time + 1e-8f;
		this.delayings.Add(new Delaying(notification, awakeTime));
	}
		
	/// <summary>
	/// The caller's notification is also handed back to Pool after delivery.
	/// </summary>
	public void PostNotification(Notification notification, float delay) {
		float awakeTime = Time.time + delay;
		this.delayings.Add(new Delaying(notification, awakeTime));
	}

	public void PostNotification(string message, float delay) {
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = message;
		float awakeTime = Time.time + delay;
		this.delayings.Add(new Delaying(notification, awakeTime));
	}

	public void PostNotification(string message, System.Collections.IDictionary userInfo, float delay = 0f) {
		Notification notification = Pool<Notification>.Instantiate();
		notification.message = message;
		notification.userInfo = userInfo;
		float awakeTime = Time.time + delay;
		this.delayings.Add(new Delaying(notification, awakeTime));
	}
	
	public void PurgeAllNotifications() {
		// Queued notifications are dropped without ever being delivered.
		foreach(Delaying delaying in this.delayings) {
			this.disposables.Add(delaying);
		}
		foreach(Delaying disposable in this.disposables) {
			this.delayings.Remove(disposable);
		}
		this.disposables.Clear();
	}
	
	private void ProcessNotification(Notification notification) {
		this.currentMessage = notification.message;

        if (!string.IsNullOrEmpty(notification.message) 
		    && this.messageObservings.ContainsKey(notification.message)) {
			List<Observing> observings = this.messageObservings[notification.message];
			// Count is re-read on every pass, so an observer added during dispatch is called in
			// the same round; one that removed itself shifted the next one into slot i.
			for(int i = 0; i < observings.Count; ++i) {
				Observing observing = observings[i];
				observing.observer(notification);
				if(i < observings.Count && observings[i] != observing) --i;
			}
        }
        else if (notification.sender != null
                && this.senderObservings.ContainsKey(notification.sender))
        {
            List<Observing> observings = this.senderObservings[notification.sender];
            for (int i = 0; i < observings.Count; ++i)
            {
                Observing observing = observings[i];
                observing.observer(notification);
                if (i < observings.Count && observings[i] != observing) --i;
            }
        }
		// Runs even when no observer matched, so every processed notification is handed back to
		// Pool.
		Pool<Notification>.Destroy(notification);
	}
	
	//WARNING: it's dangerous to sendNotification inside a observer callback
	void Update () {
		// Count is re-read on each pass, so a zero-delay post made by an observer during this loop
		// is delivered in the same frame.
		for(int i = 0; i < this.delayings.Count; ++i) {
			Delaying delaying = this.delayings[i];
			if(delaying.awakeTime <= Time.time) {
				ProcessNotification(delaying.notification);
				// After RemoveAt, --i re-checks the slot the next entry has slid into.
				this.delayings.RemoveAt(i);
				--i;
			}
		}
    }
}
