using UnityEngine;

public class BroadcastMouseEvents : MonoBehaviour {

	public BroadcastMouseEvents()
	{
	}
	
	void OnMouseEnter()
	{
		// Relays the event through BroadcastMessage to this object and its children.
		BroadcastMessage("OnMouseEnter");
	}
	
	void OnMouseExit()
	{
		BroadcastMessage("OnMouseExit");
	}
}
