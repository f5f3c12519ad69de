/*
 * Each time the object is enabled, punch-scales it by amount on every axis over time seconds,
 * using iTween.
 */
using UnityEngine;
using System.Collections;
using Fungus;

public class UIFX_Bump : MonoBehaviour {

	public float amount = 0.05f;
	public float time = 1;

	void OnEnable ()
	{
		StartCoroutine ("co");
	}

	IEnumerator co ()
	{
		iTween.PunchScale(gameObject, new Vector3(amount,amount,amount), time);

		yield break;
	}

}
