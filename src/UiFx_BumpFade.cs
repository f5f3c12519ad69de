/*
 * On each enable, resets the CanvasGroup to transparent, punch-scales the object with iTween, then
 * fades it in.
 */
using UnityEngine;
using System.Collections;
using Fungus;

public class UIFX_BumpFade : MonoBehaviour {

	public float amount = 0.05f;
	public float time = 0.5f;

	CanvasGroup cg;

	void OnEnable ()
	{
		cg = GetComponent<CanvasGroup>();
		cg.alpha = 0;
		StartCoroutine ("co");
	}

	IEnumerator co ()
	{
		iTween.PunchScale(gameObject, new Vector3(amount,amount,amount), time);

		while (cg.alpha < 1){
			// Starting from zero, five steps of 0.2 reach full opacity, at one step per frame.
			cg.alpha+=0.2f;
			if (cg.alpha >= 1)
				StopCoroutine("co");
			yield return null;
		}


	}

}
