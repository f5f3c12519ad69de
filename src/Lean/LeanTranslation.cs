using UnityEngine;

namespace Lean
{
	/// <summary>This class stores the information about a single translation, which can support multiple data types.</summary>
	[System.Serializable]
	public class LeanTranslation
	{
		/// <summary>The language of this translation.</summary>
		public string Language;

		/// <summary>The text of this translation. This can be UTF8.</summary>
		public string Text;

		/// <summary>The Unity Object of this translation.</summary>
		public Object Object;
	}
}
