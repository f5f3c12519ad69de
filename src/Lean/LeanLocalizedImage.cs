using UnityEngine;
using UnityEngine.UI;

namespace Lean
{
	/// <summary>This component allows you to swap the <b>Image.Sprite</b> of the current <b>Image</b> when the language changes, and a <b>Sprite</b> translation with the invoked phrase name is found.</summary>
	[RequireComponent(typeof(Image))]
	[ExecuteInEditMode]
	[AddComponentMenu("Lean/Localized Image")]
	public class LeanLocalizedImage : LeanLocalizedBehaviour
	{
		/// <summary>This allows you to control what happens when no matching phrase translation can be found.</summary>
		public bool AllowFallback;

		/// <summary>This allows you to set the <b>Sprite</b> used when no matching phrase translation was found, and <b>AllowFallback</b> is enabled.</summary>
		public Sprite FallbackSprite;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			var image = GetComponent<Image>();

			// With no translation and no fallback, the image keeps its current sprite.
			if (translation != null)
			{
				// An Object that is not a Sprite becomes null through 'as', which clears the
				// image.
				image.sprite = translation.Object as Sprite;
			}
			else if (AllowFallback == true)
			{
				image.sprite = FallbackSprite;
			}
		}
	}
}
