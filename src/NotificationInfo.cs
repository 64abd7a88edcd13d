/*
 * Pairs an integer message id with a Unity GameObject reference.
 */
using UnityEngine;

public class NotificationInfo
{
	public int              messageId;
	public GameObject       messageObject;
}
