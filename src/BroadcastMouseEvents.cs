using UnityEngine;

public class BroadcastMouseEvents : MonoBehaviour {

	public BroadcastMouseEvents()
	{
	}
	
	void OnMouseEnter()
	{
		// Relays the event through BroadcastMessage to the children and their own children, not to
		// this object, whose handler would call itself again.
		foreach (Transform child in transform) child.BroadcastMessage("OnMouseEnter");
	}
	
	void OnMouseExit()
	{
		foreach (Transform child in transform) child.BroadcastMessage("OnMouseExit");
	}
}
