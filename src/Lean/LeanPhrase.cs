using UnityEngine;
using System.Collections.Generic;

namespace Lean
{
	/// <summary>This class stores the information about a single phrase, which can have multiple translations.</summary>
	[System.Serializable]
	public class LeanPhrase
	{
		/// <summary>The unique name of this phrase.</summary>
		public string Name;

		/// <summary>The list of translations associated with this phrase.</summary>
		public List<LeanTranslation> Translations = new List<LeanTranslation>();

		/// <summary>This method searches for a translation based on the specified language.
		/// 
		/// Returns null if none were found.</summary>
		public LeanTranslation FindTranslation(string language)
		{
			// Returns the first match only, and the comparison is ordinal and case-sensitive.
			return Translations.Find(t => t.Language == language);
		}

		/// <summary>This method tries to find the translation for the specified language, but if it doesn't exist, it will automatically create it.</summary>
		public LeanTranslation AddTranslation(string language)
		{
			var translation = FindTranslation(language);

			// Adds only when absent, so calling twice for one language keeps a single entry.
			if (translation == null)
			{
				translation = new LeanTranslation();

				translation.Language = language;

				Translations.Add(translation);
			}

			return translation;
		}
	}
}
