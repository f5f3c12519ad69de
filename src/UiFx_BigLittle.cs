/*
 * On enable, starts a coroutine by name that waits one frame and ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIFX_BigLittle : MonoBehaviour {

	void OnEnable ()
	{
		StartCoroutine ("co");
	}

	IEnumerator co ()
	{
		yield return null;


	}

	

}
