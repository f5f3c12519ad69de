using UnityEngine;

namespace Lean
{
	/// <summary>This attribute allows you to specify the phrase name for a string.</summary>
	public class LeanPhraseNameAttribute : PropertyAttribute
	{
		/// <summary>
		/// Marker only; it holds no data, and the attribute type alone tags the field.
		/// </summary>
		public LeanPhraseNameAttribute()
		{
		}
	}
}
