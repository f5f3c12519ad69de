/*
 * Forwards a sound request to the static AudioClipManager.Play, always without looping.
 */
using UnityEngine;

public class AudioClipPlayer : MonoBehaviour
{
	public void PlaySound(SoundSource source, string clip)
	{
		AudioClipManager.Play(source, clip, false);
	}
}
