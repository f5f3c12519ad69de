using UnityEngine;

/// <summary>
/// A thrown or shot weapon: moves its object forward at Speed, in units per second.
/// </summary>
public class Projectile : MonoBehaviour {
	public float Speed;

	void Update() {
		transform.position += transform.forward * Speed * Time.deltaTime;
	}
}
