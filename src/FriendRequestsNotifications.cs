using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Updates the text of the number of new friends requests.
/// This script must be added to the same GameObject as its Text component.
/// </summary>
public class FriendRequestsNotifications : MonoBehaviour
{
	Text notificationText;

	// Use this for initialization
	void Start ()
	{
		// Cache the Text component
		notificationText = this.transform.GetComponentInChildren<Text>();
		// This runs once at start so the count appears before the first notification event. Later
		// changes arrive through the event.
		UpdateNotificationsText ();
		FriendsManager.OnFriendsRequestsNotifications += UpdateNotificationsText;
	}

	void OnDestroy ()
	{
		FriendsManager.OnFriendsRequestsNotifications -= UpdateNotificationsText;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Updates the number of notifications.
	/// </summary>
	void UpdateNotificationsText()
	{
		notificationText.text = FriendsManager.Instance.GetFriendRequestsNumber ().ToString ();
	}
}
