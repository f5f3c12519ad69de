using UnityEngine;
using UnityEngine.UI;

namespace Lean
{
	/// <summary>This component allows you to swap the <b>Text.Text</b> of the current <b>Text</b> when the language changes, and a <b>Text</b> translation with the invoked phrase name is found.</summary>
	[RequireComponent(typeof(Text))]
	[AddComponentMenu("Lean/Localized Text")]
	[ExecuteInEditMode]
	public class LeanLocalizedText : LeanLocalizedBehaviour
	{
		/// <summary>This allows you to control what happens when no matching phrase translation can be found.</summary>
		public bool AllowFallback;

		/// <summary>This allows you to set the <b>Text</b> used when no matching phrase translation was found, and <b>AllowFallback</b> is enabled.</summary>
		public string FallbackText;
		
		public override void UpdateTranslation(LeanTranslation translation)
		{
			var text = GetComponent<Text>();

			// With no translation and AllowFallback off, the existing text stays.
			if (translation != null)
			{
				// Only Text is used here; Object on the translation is ignored.
				text.text = translation.Text;
			}
			else if (AllowFallback == true)
			{
				text.text = FallbackText;
			}
		}
	}
}
