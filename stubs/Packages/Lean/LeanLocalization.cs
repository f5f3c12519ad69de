// Stand-in for the Lean Localization package's manager (src/Lean holds the rest of the package): it
// keeps the phrases and the current language, and hands each phrase's translation for that language
// to every LeanLocalizedBehaviour that names the phrase.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lean
{
    public class LeanLocalization : MonoBehaviour
    {
        public static string CurrentLanguage = "English";
        public static readonly List<LeanPhrase> Phrases = new List<LeanPhrase>();
        static readonly List<LeanLocalizedBehaviour> behaviours = new List<LeanLocalizedBehaviour>();

        public static void SetLanguage(string language)
        {
            CurrentLanguage = language;
            foreach (LeanLocalizedBehaviour b in behaviours.ToList()) b.UpdateLocalization();
        }

        public static LeanTranslation GetTranslation(string phraseName)
        {
            LeanPhrase phrase = Phrases.FirstOrDefault(p => p.Name == phraseName);
            return phrase == null ? null : phrase.FindTranslation(CurrentLanguage);
        }

        internal static void Register(LeanLocalizedBehaviour b) { if (!behaviours.Contains(b)) behaviours.Add(b); }
        internal static void Unregister(LeanLocalizedBehaviour b) { behaviours.Remove(b); }
    }

    public abstract class LeanLocalizedBehaviour : MonoBehaviour
    {
        public string PhraseName;

        public void UpdateLocalization() { UpdateTranslation(LeanLocalization.GetTranslation(PhraseName)); }

        public abstract void UpdateTranslation(LeanTranslation translation);

        protected virtual void OnEnable()
        {
            LeanLocalization.Register(this);
            UpdateLocalization();
        }

        protected virtual void OnDisable() { LeanLocalization.Unregister(this); }
    }
}
