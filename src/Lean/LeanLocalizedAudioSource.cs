using UnityEngine;

namespace Lean
{
	/// <summary>This component allows you to swap the <b>AudioSource.Clip</b> of the current <b>AudioSource</b> when the language changes, and a <b>Audio</b> translation with the invoked phrase name is found.</summary>
	[RequireComponent(typeof(AudioSource))]
	[AddComponentMenu("Lean/Localized Audio Source")]
	[ExecuteInEditMode]
	public class LeanLocalizedAudioSource : LeanLocalizedBehaviour
	{
		/// <summary>This allows you to control what happens when no matching phrase translation can be found.</summary>
		public bool AllowFallback;

		/// <summary>This allows you to set the <b>Clip</b> used when no matching phrase translation was found, and <b>AllowFallback</b> is enabled.</summary>
		public AudioClip FallbackAudioClip;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			var audioSource = GetComponent<AudioSource>();

			// Without a translation and with AllowFallback off, the current clip is left as it is.
			if (translation != null)
			{
				// An Object that is not an AudioClip becomes null through 'as' and clears the
				// clip.
				audioSource.clip = translation.Object as AudioClip;
			}
			else if (AllowFallback == true)
			{
				audioSource.clip = FallbackAudioClip;
			}
		}
	}
}
