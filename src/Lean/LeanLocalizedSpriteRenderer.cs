using UnityEngine;

namespace Lean
{
	/// <summary>This component allows you to swap the <b>SpriteRenderer.Sprite</b> of the current <b>SpriteRenderer</b> when the language changes, and a <b>Sprite</b> <b>Translation</b> with the invoked phrase name is found.</summary>
	[RequireComponent(typeof(SpriteRenderer))]
	[AddComponentMenu("Lean/Localized Sprite Renderer")]
	[ExecuteInEditMode]
	public class LeanLocalizedSpriteRenderer : LeanLocalizedBehaviour
	{
		/// <summary>This allows you to control what happens when no matching phrase translation can be found.</summary>
		public bool AllowFallback;

		/// <summary>This allows you to set the <b>Sprite</b> used when no matching phrase translation was found, and <b>AllowFallback</b> is enabled.</summary>
		public Sprite FallbackSprite;

		public override void UpdateTranslation(LeanTranslation translation)
		{
			var spriteRenderer = GetComponent<SpriteRenderer>();

			// No translation with AllowFallback off leaves the sprite already on the renderer.
			if (translation != null)
			{
				// An Object of any other type yields null through 'as' and removes the renderer's
				// sprite.
				spriteRenderer.sprite = translation.Object as Sprite;
			}
			else if (AllowFallback == true)
			{
				spriteRenderer.sprite = FallbackSprite;
			}
		}
	}
}
