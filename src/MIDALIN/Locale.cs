/*
 * Holds the game's translated text in two static tables and answers lookups against them. Init
 * fills a string-keyed table with literal entries for ITA, SPA, BRA, FRE, DEU, POL and RUS, then
 * adds rows from two CSV files, and last loads an integer-keyed table for the current language
 * from a third CSV. Callers fetch text through the two _ overloads: a string key falls back to the
 * key itself and an integer key to an @@-wrapped marker. Setting CurrentLanguage reloads the
 * integer table and then raises LanguageChanged. The string table keeps every language at once, so
 * it needs no reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIDALIN
{
    /// <summary>
    /// Every member is static, so the two tables act as one store for the whole process and no
    /// instance is needed. Until Init runs both tables are empty: string lookups echo their key and
    /// integer lookups return the marker form, so nothing fails, but nothing is translated either.
    /// </summary>
    public class Locale
    {
        /// <summary>
        /// The four public arrays hold runs of consecutive integers that do not overlap: 5–8, 9–18,
        /// 49–58 and 59–67. If one of these values is passed to _(int), LocalizationI needs a row
        /// with that ID for the current language, or the caller gets the @@ marker instead of text.
        /// </summary>
        public static int[] UltimateDescriptions = new int[] { 49, 50, 51, 52, 53, 54, 55, 56, 57, 58 };
        public static int[] RaceDescriptions = new int[] { 5, 6, 7, 8 };
        public static int[] BGDescriptions = new int[] { 9, 10, 11, 12, 13, 14, 15, 16, 17, 18 };
        public static int[] CommonerSkillInfo = new int[] { 59, 60, 61, 62, 63, 64, 65, 66, 67 };
        /// <summary>
        /// Handlers receive the previous and the new language boxed as object, so they must cast
        /// both back to Language before comparing or switching on them.
        /// </summary>
        public delegate void PropertyChanged(object pre, object current);
        /// <summary>
        /// Raised only from the CurrentLanguage setter, after the integer table has been reloaded,
        /// so a handler that calls _(int) already gets text in the new language. Being static, a
        /// subscription lasts for the life of the process unless the handler removes itself.
        /// </summary>
        public static event PropertyChanged LanguageChanged;

        /// <summary>
        /// Rebuilds both tables from nothing, so a second call discards whatever the first loaded.
        /// The order inside matters: the ITA block creates every literal key, the later language
        /// blocks index those keys directly, and the CSV rows are added last under keys that must
        /// not already exist.
        /// </summary>
        public static void Init()
        {
            // Clearing first lets Init run more than once; without it, the first texts.Add below
            // would throw ArgumentException on a key left over from an earlier call.
            texts.Clear();
            // Cleared here as well as in PopulateITexts, so if a CSV load below throws before
            // PopulateITexts runs, no integer text from an earlier call or language survives;
            // _(int) then returns markers.
            iTexts.Clear();
            // This block both creates each key and adds its ITA text. Plain keys get no ENG entry,
            // so under ENG the lookup misses the language and returns the key, which is why the
            // key doubles as the English text: _("Continue") under ENG gives "Continue", under ITA
            // "Continua".
            texts.Add("You are dead!", new Dictionary<Language, string>());
			texts["You are dead!"].Add(Language.ITA, "Sei morto!");

            texts.Add("Continue", new Dictionary<Language, string>());
			texts["Continue"].Add(Language.ITA, "Continua");

            texts.Add("Fighting", new Dictionary<Language, string>());
            texts["Fighting"].Add(Language.ITA, "Combattendo");

            texts.Add("UNDAMAGED", new Dictionary<Language, string>());
			texts["UNDAMAGED"].Add(Language.ITA, "INCOLUME");

            texts.Add("SCRATCHED", new Dictionary<Language, string>());
			texts["SCRATCHED"].Add(Language.ITA, "SCALFITTO");

            texts.Add("BLEEDING", new Dictionary<Language, string>());
			texts["BLEEDING"].Add(Language.ITA, "SANGUINANTE");

            texts.Add("WOUNDED", new Dictionary<Language, string>());
			texts["WOUNDED"].Add(Language.ITA, "FERITO");

            texts.Add("DYING", new Dictionary<Language, string>());
			texts["DYING"].Add(Language.ITA, "MORENTE");

            texts.Add("DEAD", new Dictionary<Language, string>());
			texts["DEAD"].Add(Language.ITA, "MORTO");

            texts.Add("Run away", new Dictionary<Language, string>());
			texts["Run away"].Add(Language.ITA, "Fuggi");

            texts.Add("Attack", new Dictionary<Language, string>());
			texts["Attack"].Add(Language.ITA, "Attacca");

            // Combat status keys are the English sentence plus a suffix: S or P selects singular
            // or plural and M or F masculine or feminine, as the translations show (ENG "is"
            // against "are", ITA "illeso" against "illesa"). Since the key fallback would expose
            // the suffix, these keys carry an explicit ENG value without it.
            texts.Add("is undamaged and ready to engage in combat.S,M", new Dictionary<Language, string>());
			texts["is undamaged and ready to engage in combat.S,M"].Add(Language.ENG, "is undamaged and ready to engage in combat.");
			texts["is undamaged and ready to engage in combat.S,M"].Add(Language.ITA, "è illeso e pronto a combattere.");

			// Example: _("is undamaged and ready to engage in combat.P,M") returns "are undamaged
			// and ready to engage in combat." under ENG and "sono illesi e pronti a combattere."
			// under ITA. A caller that builds a suffix not registered here gets the raw key back,
			// suffix included.
			texts.Add("is undamaged and ready to engage in combat.P,M", new Dictionary<Language, string>());
			texts["is undamaged and ready to engage in combat.P,M"].Add(Language.ENG, "are undamaged and ready to engage in combat.");
			texts["is undamaged and ready to engage in combat.P,M"].Add(Language.ITA, "sono illesi e pronti a combattere.");

            texts.Add("is undamaged and ready to engage in combat.S,F", new Dictionary<Language, string>());
            texts["is undamaged and ready to engage in combat.S,F"].Add(Language.ENG, "is undamaged and ready to engage in combat.");
            texts["is undamaged and ready to engage in combat.S,F"].Add(Language.ITA, "è illesa e pronta a combattere.");

            texts.Add("is undamaged and ready to engage in combat.P,F", new Dictionary<Language, string>());
            texts["is undamaged and ready to engage in combat.P,F"].Add(Language.ENG, "are undamaged and ready to engage in combat.");
            texts["is undamaged and ready to engage in combat.P,F"].Add(Language.ITA, "sono illese e pronte a combattere.");

			// Each status sentence repeats the four-suffix pattern. A new sentence needs all four
			// variants in every language block, or the combination left out shows as the raw key
			// with its suffix.
			texts.Add("is barely scratched. You ought to do better than this.S,M", new Dictionary<Language, string>());
			texts["is barely scratched. You ought to do better than this.S,M"].Add(Language.ENG, "is barely scratched. You ought to do better than this.");
			texts["is barely scratched. You ought to do better than this.S,M"].Add(Language.ITA, "è appena scalfito. Dovrai fare di meglio.");

			texts.Add("is barely scratched. You ought to do better than this.P,M", new Dictionary<Language, string>());
			texts["is barely scratched. You ought to do better than this.P,M"].Add(Language.ENG, "are barely scratched. You ought to do better than this.");
			texts["is barely scratched. You ought to do better than this.P,M"].Add(Language.ITA, "sono appena scalfiti. Dovrai fare di meglio.");

            texts.Add("is barely scratched. You ought to do better than this.S,F", new Dictionary<Language, string>());
            texts["is barely scratched. You ought to do better than this.S,F"].Add(Language.ENG, "is barely scratched. You ought to do better than this.");
            texts["is barely scratched. You ought to do better than this.S,F"].Add(Language.ITA, "è appena scalfita. Dovrai fare di meglio.");

            texts.Add("is barely scratched. You ought to do better than this.P,F", new Dictionary<Language, string>());
            texts["is barely scratched. You ought to do better than this.P,F"].Add(Language.ENG, "are barely scratched. You ought to do better than this.");
            texts["is barely scratched. You ought to do better than this.P,F"].Add(Language.ITA, "sono appena scalfite. Dovrai fare di meglio.");

			// Several languages below give the same text for two or more suffixes, yet each
			// variant still needs its own entry, because lookup matches the whole key string and
			// never strips or substitutes the suffix.
			texts.Add("is battered. Keep striking!S,M", new Dictionary<Language, string>());
			texts["is battered. Keep striking!S,M"].Add(Language.ENG, "is battered. Keep striking!");
			texts["is battered. Keep striking!S,M"].Add(Language.ITA, "è malconcio. Continua a colpire!");

			texts.Add("is battered. Keep striking!P,M", new Dictionary<Language, string>());
			texts["is battered. Keep striking!P,M"].Add(Language.ENG, "are battered. Keep striking!");
			texts["is battered. Keep striking!P,M"].Add(Language.ITA, "sono malconci. Continua a colpire!");

            texts.Add("is battered. Keep striking!S,F", new Dictionary<Language, string>());
            texts["is battered. Keep striking!S,F"].Add(Language.ENG, "is battered. Keep striking!");
            texts["is battered. Keep striking!S,F"].Add(Language.ITA, "è malconcia. Continua a colpire!");

            texts.Add("is battered. Keep striking!P,F", new Dictionary<Language, string>());
            texts["is battered. Keep striking!P,F"].Add(Language.ENG, "are battered. Keep striking!");
            texts["is battered. Keep striking!P,F"].Add(Language.ITA, "sono malconcie. Continua a colpire!");

			texts.Add("is badly wounded. Nice blow!S,M", new Dictionary<Language, string>());
			texts["is badly wounded. Nice blow!S,M"].Add(Language.ENG, "is badly wounded. Nice blow!");
			texts["is badly wounded. Nice blow!S,M"].Add(Language.ITA, "è gravemente ferito. Bel colpo!");

			texts.Add("is badly wounded. Nice blow!P,M", new Dictionary<Language, string>());
			texts["is badly wounded. Nice blow!P,M"].Add(Language.ENG, "are badly wounded. Nice blow!");
			texts["is badly wounded. Nice blow!P,M"].Add(Language.ITA, "sono gravemente feriti. Bel colpo!");

            texts.Add("is badly wounded. Nice blow!S,F", new Dictionary<Language, string>());
            texts["is badly wounded. Nice blow!S,F"].Add(Language.ENG, "is badly wounded. Nice blow!");
            texts["is badly wounded. Nice blow!S,F"].Add(Language.ITA, "è gravemente ferita. Bel colpo!");

            texts.Add("is badly wounded. Nice blow!P,F", new Dictionary<Language, string>());
            texts["is badly wounded. Nice blow!P,F"].Add(Language.ENG, "are badly wounded. Nice blow!");
            texts["is badly wounded. Nice blow!P,F"].Add(Language.ITA, "sono gravemente ferite. Bel colpo!");

			texts.Add("is exhausted. Victory is near!S,M", new Dictionary<Language, string>());
			texts["is exhausted. Victory is near!S,M"].Add(Language.ENG, "is exhausted. Victory is near!");
			texts["is exhausted. Victory is near!S,M"].Add(Language.ITA, "è esausto. La vittoria è vicina.");

			texts.Add("is exhausted. Victory is near!P,M", new Dictionary<Language, string>());
			texts["is exhausted. Victory is near!P,M"].Add(Language.ENG, "are exhausted. Victory is near!");
			texts["is exhausted. Victory is near!P,M"].Add(Language.ITA, "sono esausti. La vittoria è vicina.");

            texts.Add("is exhausted. Victory is near!S,F", new Dictionary<Language, string>());
            texts["is exhausted. Victory is near!S,F"].Add(Language.ENG, "is exhausted. Victory is near!");
            texts["is exhausted. Victory is near!S,F"].Add(Language.ITA, "è esausta. La vittoria è vicina.");

            texts.Add("is exhausted. Victory is near!P,F", new Dictionary<Language, string>());
            texts["is exhausted. Victory is near!P,F"].Add(Language.ENG, "are exhausted. Victory is near!");
            texts["is exhausted. Victory is near!P,F"].Add(Language.ITA, "sono esauste. La vittoria è vicina.");

			// The plural ENG text changes "has" to "have", so English output is not simply the key
			// minus its suffix; code that needs the English sentence should look it up rather than
			// trim the key.
			texts.Add("has been defeated. You are victorious!S,M", new Dictionary<Language, string>());
			texts["has been defeated. You are victorious!S,M"].Add(Language.ENG, "has been defeated. You are victorious!");
			texts["has been defeated. You are victorious!S,M"].Add(Language.ITA, "è stato sconfitto. Sei il vincitore!");

			texts.Add("has been defeated. You are victorious!P,M", new Dictionary<Language, string>());
			texts["has been defeated. You are victorious!P,M"].Add(Language.ENG, "have been defeated. You are victorious!");
			texts["has been defeated. You are victorious!P,M"].Add(Language.ITA, "sono stati sconfitti. Sei il vincitore!");

            texts.Add("has been defeated. You are victorious!S,F", new Dictionary<Language, string>());
            texts["has been defeated. You are victorious!S,F"].Add(Language.ENG, "has been defeated. You are victorious!");
            texts["has been defeated. You are victorious!S,F"].Add(Language.ITA, "è stata sconfitta. Sei il vincitore!");

            texts.Add("has been defeated. You are victorious!P,F", new Dictionary<Language, string>());
            texts["has been defeated. You are victorious!P,F"].Add(Language.ENG, "have been defeated. You are victorious!");
            texts["has been defeated. You are victorious!P,F"].Add(Language.ITA, "sono state sconfitte. Sei il vincitore!");

            // Neither the key nor any of its translations ends with a space or punctuation, so
            // whatever a caller appends after this text needs its own separator.
            texts.Add("You run away from the fight with", new Dictionary<Language, string>());
			texts["You run away from the fight with"].Add(Language.ITA, "Sei fuggito dal combattimento con");

            // The labels from here to the end of the block are plain keys without an ENG entry and
            // rely on the key fallback for English.
            texts.Add("Gold", new Dictionary<Language, string>());
			texts["Gold"].Add(Language.ITA, "Oro");

            texts.Add("Renown", new Dictionary<Language, string>());
			texts["Renown"].Add(Language.ITA, "Notorietà");

            texts.Add("Fame", new Dictionary<Language, string>());
			texts["Fame"].Add(Language.ITA, "Fama");

            texts.Add("Morality", new Dictionary<Language, string>());
            texts["Morality"].Add(Language.ITA, "Moralità");

			texts.Add("Honor", new Dictionary<Language, string>());
			texts["Honor"].Add(Language.ITA, "Onore");

            // Faction names are keys like any other, so renaming one in English means changing
            // this key, the same key in every language block below, and every caller that passes
            // it to _; a caller left with the old name gets the old English text back
            // untranslated.
            texts.Add("Commoners", new Dictionary<Language, string>());
			texts["Commoners"].Add(Language.ITA, "Popolani");

            texts.Add("Woodland Keepers", new Dictionary<Language, string>());
			texts["Woodland Keepers"].Add(Language.ITA, "Custodi dei Boschi");

            texts.Add("Stonecutters", new Dictionary<Language, string>());
			texts["Stonecutters"].Add(Language.ITA, "Gilda Tagliapietre");

            texts.Add("Clan Bloodysail", new Dictionary<Language, string>());
			texts["Clan Bloodysail"].Add(Language.ITA, "Clan Velainsanguinata");

            texts.Add("Tricked Witch Fellowship", new Dictionary<Language, string>());
			texts["Tricked Witch Fellowship"].Add(Language.ITA, "Compagnia della Strega Gabbata");

			texts.Add("Shield Brothers", new Dictionary<Language, string>());
			texts["Shield Brothers"].Add(Language.ITA, "Fratelli di Scudo");

            texts.Add("Magi Council", new Dictionary<Language, string>());
			texts["Magi Council"].Add(Language.ITA, "Consiglio dei Magi");

            texts.Add("Hounds", new Dictionary<Language, string>());
			texts["Hounds"].Add(Language.ITA, "Segugi");

            texts.Add("Barons", new Dictionary<Language, string>());
			texts["Barons"].Add(Language.ITA, "Baroni");

            texts.Add("Temple", new Dictionary<Language, string>());
			texts["Temple"].Add(Language.ITA, "Tempio");

            // Race names follow the same rule: the English name is the lookup key, and its
            // translations are added per language further down.
            texts.Add("Human", new Dictionary<Language, string>());
			texts["Human"].Add(Language.ITA, "Umano");

            texts.Add("Elf", new Dictionary<Language, string>());
			texts["Elf"].Add(Language.ITA, "Elfo");

            texts.Add("Dwarf", new Dictionary<Language, string>());
			texts["Dwarf"].Add(Language.ITA, "Nano");

			texts.Add("Orc", new Dictionary<Language, string>());
			texts["Orc"].Add(Language.ITA, "Orco");

			texts.Add("Drunk", new Dictionary<Language, string>());
			texts["Drunk"].Add(Language.ITA, "Bevuta");

            texts.Add("New unlock", new Dictionary<Language, string>());
			texts["New unlock"].Add(Language.ITA, "Nuovo sblocco");

            texts.Add("Mastery", new Dictionary<Language, string>());
			texts["Mastery"].Add(Language.ITA, "Maestria");

            texts.Add("Buy", new Dictionary<Language, string>());
			texts["Buy"].Add(Language.ITA, "Compra");

            texts.Add("Equip", new Dictionary<Language, string>());
			texts["Equip"].Add(Language.ITA, "Equipaggia");

            texts.Add("Unequip", new Dictionary<Language, string>());
			texts["Unequip"].Add(Language.ITA, "Riponi");
			//////////////////////////////////////////////
			/// SPANISH


            texts["You are dead!"].Add(Language.SPA, "¡Has muerto!");
            texts["Continue"].Add(Language.SPA, "Continuar");
            texts["Fighting"].Add(Language.SPA, "En combate");
            texts["UNDAMAGED"].Add(Language.SPA, "INTACTO");
            texts["SCRATCHED"].Add(Language.SPA, "RASGUÑADO");
            texts["BLEEDING"].Add(Language.SPA, "SANGRANDO");
            texts["WOUNDED"].Add(Language.SPA, "HERIDO");
            texts["DYING"].Add(Language.SPA, "MORIBUNDO");
            texts["DEAD"].Add(Language.SPA, "MUERTO");
            texts["Run away"].Add(Language.SPA, "Escapar");
            texts["Attack"].Add(Language.SPA, "Atacar");
            // The Spanish suffixed entries differ where Spanish agreement differs, for example
            // "listo" against "lista", and repeat the same text where it does not, as in the
            // "barely scratched" group.
            texts["is undamaged and ready to engage in combat.S,M"].Add(Language.SPA, "está listo para entrar en combate.");
            texts["is undamaged and ready to engage in combat.P,M"].Add(Language.SPA, "están listos para entrar en combate.");
            texts["is undamaged and ready to engage in combat.S,F"].Add(Language.SPA, "está lista para entrar en combate.");
            texts["is undamaged and ready to engage in combat.P,F"].Add(Language.SPA, "están listas para entrar en combate.");
            texts["is barely scratched. You ought to do better than this.S,M"].Add(Language.SPA, "tiene apenas unos rasguños. Tendrás que hacerlo mejor.");
            texts["is barely scratched. You ought to do better than this.P,M"].Add(Language.SPA, "tienen apenas unos rasguños. Tendrás que hacerlo mejor.");
            texts["is barely scratched. You ought to do better than this.S,F"].Add(Language.SPA, "tiene apenas unos rasguños. Tendrás que hacerlo mejor.");
            texts["is barely scratched. You ought to do better than this.P,F"].Add(Language.SPA, "tienen apenas unos rasguños. Tendrás que hacerlo mejor.");
            texts["is battered. Keep striking!S,M"].Add(Language.SPA, "está herido. ¡Continúa atacándole!");
            texts["is battered. Keep striking!P,M"].Add(Language.SPA, "están heridos. ¡Continúa atacándoles!");
            texts["is battered. Keep striking!S,F"].Add(Language.SPA, "está herida. ¡Continúa atacándole!");
            texts["is battered. Keep striking!P,F"].Add(Language.SPA, "están heridas. ¡Continúa atacándoles!");
            texts["is badly wounded. Nice blow!S,M"].Add(Language.SPA, "está gravemente herido. ¡Buen golpe!");
            texts["is badly wounded. Nice blow!P,M"].Add(Language.SPA, "están gravemente heridos. ¡Buen golpe!");
            texts["is badly wounded. Nice blow!S,F"].Add(Language.SPA, "está gravemente herida. ¡Buen golpe!");
            texts["is badly wounded. Nice blow!P,F"].Add(Language.SPA, "están gravemente heridas. ¡Buen golpe!");
            texts["is exhausted. Victory is near!S,M"].Add(Language.SPA, "está exhausto. ¡La victoria se acerca!");
            texts["is exhausted. Victory is near!P,M"].Add(Language.SPA, "están exhaustos. ¡La victoria se acerca!");
            texts["is exhausted. Victory is near!S,F"].Add(Language.SPA, "está exhausta. ¡La victoria se acerca!");
            texts["is exhausted. Victory is near!P,F"].Add(Language.SPA, "están exhaustas. ¡La victoria se acerca!");
            texts["has been defeated. You are victorious!S,M"].Add(Language.SPA, "ha sido derrotado. ¡Has ganado!");
            texts["has been defeated. You are victorious!P,M"].Add(Language.SPA, "han sido derrotados. ¡Has ganado!");
            texts["has been defeated. You are victorious!S,F"].Add(Language.SPA, "ha sido derrotada. ¡Has ganado!");
            texts["has been defeated. You are victorious!P,F"].Add(Language.SPA, "han sido derrotadas. ¡Has ganado!");
            texts["You run away from the fight with"].Add(Language.SPA, "Escapas de la pelea con");
            texts["Gold"].Add(Language.SPA, "Oro");
            texts["Renown"].Add(Language.SPA, "Popularidad");
            texts["Fame"].Add(Language.SPA, "Fama");
            texts["Morality"].Add(Language.SPA, "Moral");
            texts["Honor"].Add(Language.SPA, "Honra");
            texts["Commoners"].Add(Language.SPA, "Aldeanos");
            texts["Woodland Keepers"].Add(Language.SPA, "Guardianes del Bosque");
            texts["Stonecutters"].Add(Language.SPA, "Cortapiedras");
            texts["Clan Bloodysail"].Add(Language.SPA, "Clan Velasangre");
            texts["Tricked Witch Fellowship"].Add(Language.SPA, "Cofradía de la Bruja Embaucada");
            texts["Shield Brothers"].Add(Language.SPA, "Hermandad del Escudo");
            texts["Magi Council"].Add(Language.SPA, "Concilio de Magos");
            texts["Hounds"].Add(Language.SPA, "Rastreadores");
            texts["Barons"].Add(Language.SPA, "Gremio de Ladrones");
            texts["Temple"].Add(Language.SPA, "Templo");
            texts["Human"].Add(Language.SPA, "Humano");
            texts["Elf"].Add(Language.SPA, "Elfo");
            texts["Dwarf"].Add(Language.SPA, "Enano");
            texts["Orc"].Add(Language.SPA, "Orco");
            texts["Drunk"].Add(Language.SPA, "Borracho");
            texts["New unlock"].Add(Language.SPA, "Recién desbloqueado");
            texts["Mastery"].Add(Language.SPA, "Maestría");
            texts["Buy"].Add(Language.SPA, "Comprar");
            texts["Equip"].Add(Language.SPA, "Equipar");
            texts["Unequip"].Add(Language.SPA, "Desequipar");
			//////////////////////////////////////////////
			/// PORTUGUESE
            texts["You are dead!"].Add(Language.BRA, "Você está morto!");
            texts["Continue"].Add(Language.BRA, "Continuar");
            texts["Fighting"].Add(Language.BRA, "Lutando");
            texts["UNDAMAGED"].Add(Language.BRA, "SEM FERIMENTO");
            texts["SCRATCHED"].Add(Language.BRA, "ARRANHADO");
            texts["BLEEDING"].Add(Language.BRA, "SANGRANDO");
            texts["WOUNDED"].Add(Language.BRA, "MACHUCADO");
            texts["DYING"].Add(Language.BRA, "MORRENDO");
            texts["DEAD"].Add(Language.BRA, "MORTO");
            texts["Run away"].Add(Language.BRA, "Fugir");
            texts["Attack"].Add(Language.BRA, "Atacar");
            // The BRA status texts are stored exactly as written and returned verbatim by _, so
            // whatever subject the caller places before them stays as the caller built it.
            texts["is undamaged and ready to engage in combat.S,M"].Add(Language.BRA, "você não está ferido e pronto para o combate.");
            texts["is undamaged and ready to engage in combat.P,M"].Add(Language.BRA, "vocês não estão feridos e prontos para o combate.");
            texts["is undamaged and ready to engage in combat.S,F"].Add(Language.BRA, "você não está ferida e está pronta para o combate.");
            texts["is undamaged and ready to engage in combat.P,F"].Add(Language.BRA, "vocês não estão feridas e estão prontas para o combate.");
            texts["is barely scratched. You ought to do better than this.S,M"].Add(Language.BRA, "arranhão leve. Você pode fazer melhor que isso.");
            texts["is barely scratched. You ought to do better than this.P,M"].Add(Language.BRA, "arranhão leve. Vocês podem fazer melhor que isso.");
            texts["is barely scratched. You ought to do better than this.S,F"].Add(Language.BRA, "arranhão leve. Você pode fazer melhor que isso.");
            texts["is barely scratched. You ought to do better than this.P,F"].Add(Language.BRA, "arranhão leve. Vocês podem fazer melhor que isso.");
            texts["is battered. Keep striking!S,M"].Add(Language.BRA, "está machucado. Continue pressionando!");
            texts["is battered. Keep striking!P,M"].Add(Language.BRA, "estão machucados. Continuem pressionando!");
            texts["is battered. Keep striking!S,F"].Add(Language.BRA, "está machucada. Continue pressionando!");
            texts["is battered. Keep striking!P,F"].Add(Language.BRA, "estão machucadas. Continuem pressionando!");
            texts["is badly wounded. Nice blow!S,M"].Add(Language.BRA, "está bem machucado. Belo golpe!");
            texts["is badly wounded. Nice blow!P,M"].Add(Language.BRA, "estão bem machucados. Belo golpe!");
            texts["is badly wounded. Nice blow!S,F"].Add(Language.BRA, "está bem machucada. Belo golpe!");
            texts["is badly wounded. Nice blow!P,F"].Add(Language.BRA, "estão bem machucadas. Belo golpe!");
            texts["is exhausted. Victory is near!S,M"].Add(Language.BRA, "está exausto. A vitória está próxima!");
            texts["is exhausted. Victory is near!P,M"].Add(Language.BRA, "estão exaustos. A vitória está próxima!");
            texts["is exhausted. Victory is near!S,F"].Add(Language.BRA, "está exausta. A vitória está próxima!");
            texts["is exhausted. Victory is near!P,F"].Add(Language.BRA, "estão exaustas. A vitória está próxima!");
            texts["has been defeated. You are victorious!S,M"].Add(Language.BRA, "foi derrotado. Você é o vencedor!");
            texts["has been defeated. You are victorious!P,M"].Add(Language.BRA, "foram derrotados. Vocês são os vencedores!");
            texts["has been defeated. You are victorious!S,F"].Add(Language.BRA, "foi derrotada. Você é a vencedora!");
            texts["has been defeated. You are victorious!P,F"].Add(Language.BRA, "foram derrotadas. Vocês são as vencedoras!");
            texts["You run away from the fight with"].Add(Language.BRA, "Você foge da luta com");
            texts["Gold"].Add(Language.BRA, "Ouro");
            texts["Renown"].Add(Language.BRA, "Renomado");
            texts["Fame"].Add(Language.BRA, "Fama");
            texts["Morality"].Add(Language.BRA, "Moralidade");
            texts["Honor"].Add(Language.BRA, "Honra");
            texts["Commoners"].Add(Language.BRA, "Plebeus");
            texts["Woodland Keepers"].Add(Language.BRA, "Guardiões da Floresta");
            texts["Stonecutters"].Add(Language.BRA, "Quebra Pedras");
            texts["Clan Bloodysail"].Add(Language.BRA, "Clã de Sangue");
            texts["Tricked Witch Fellowship"].Add(Language.BRA, "Sociedade das Bruxas Enganosas");
            texts["Shield Brothers"].Add(Language.BRA, "Irmãos do Escudo");
            texts["Magi Council"].Add(Language.BRA, "Conselho de Magia");
            texts["Hounds"].Add(Language.BRA, "Caçadas");
            texts["Barons"].Add(Language.BRA, "Barões");
            texts["Temple"].Add(Language.BRA, "Templo");
            texts["Human"].Add(Language.BRA, "Humano");
            texts["Elf"].Add(Language.BRA, "Elfo");
            texts["Dwarf"].Add(Language.BRA, "Anão");
            texts["Orc"].Add(Language.BRA, "Orc");
            texts["Drunk"].Add(Language.BRA, "Beber");
            texts["New unlock"].Add(Language.BRA, "Novo item desbloqueado");
            texts["Mastery"].Add(Language.BRA, "Mérito");
            texts["Buy"].Add(Language.BRA, "Comprar");
            texts["Equip"].Add(Language.BRA, "Equipar");
            texts["Unequip"].Add(Language.BRA, "Desequipar");
			//////////////////////////////////////////////
			/// FRENCH
            texts["You are dead!"].Add(Language.FRE, "Vous êtes mort !");
            texts["Continue"].Add(Language.FRE, "Continuer");
            texts["Fighting"].Add(Language.FRE, "Combattre");
            texts["UNDAMAGED"].Add(Language.FRE, "INTACT");
            texts["SCRATCHED"].Add(Language.FRE, "ÉGRATIGNÉ");
            texts["BLEEDING"].Add(Language.FRE, "LÉGÈREMENT BLESSÉ");
            texts["WOUNDED"].Add(Language.FRE, "BLESSÉ");
            texts["DYING"].Add(Language.FRE, "À L'AGONIE");
            texts["DEAD"].Add(Language.FRE, "MORT");
            texts["Run away"].Add(Language.FRE, "Fuir");
            texts["Attack"].Add(Language.FRE, "Attaquer");
            // French agreement is carried in the values, e.g. "prêt" for S,M against "prête" for
            // S,F, so the caller's choice of suffix decides the form shown.
            texts["is undamaged and ready to engage in combat.S,M"].Add(Language.FRE, "n'a subi aucun dégât et est prêt à se battre.");
            texts["is undamaged and ready to engage in combat.P,M"].Add(Language.FRE, "n'ont subi aucun dégât et sont prêts à se battre.");
            texts["is undamaged and ready to engage in combat.S,F"].Add(Language.FRE, "n'a subi aucun dégât et est prête à se battre.");
            texts["is undamaged and ready to engage in combat.P,F"].Add(Language.FRE, "n'ont subi aucun dégât et sont prêtes à se battre.");
            texts["is barely scratched. You ought to do better than this.S,M"].Add(Language.FRE, "est à peine égratigné. Vous allez devoir faire mieux que ça.");
            texts["is barely scratched. You ought to do better than this.P,M"].Add(Language.FRE, "sont à peine égratignés. Vous allez devoir faire mieux que ça.");
            texts["is barely scratched. You ought to do better than this.S,F"].Add(Language.FRE, "est à peine égratignée. Vous allez devoir faire mieux que ça.");
            texts["is barely scratched. You ought to do better than this.P,F"].Add(Language.FRE, "sont à peine égratignées. Vous allez devoir faire mieux que ça.");
            texts["is battered. Keep striking!S,M"].Add(Language.FRE, "est sonné. Continuez à frapper !");
            texts["is battered. Keep striking!P,M"].Add(Language.FRE, "sont sonnés. Continuez à frapper !");
            texts["is battered. Keep striking!S,F"].Add(Language.FRE, "est sonnée. Continuez à frapper !");
            texts["is battered. Keep striking!P,F"].Add(Language.FRE, "sont sonnées. Continuez à frapper !");
            texts["is badly wounded. Nice blow!S,M"].Add(Language.FRE, "est grièvement blessé. Joli coup !");
            texts["is badly wounded. Nice blow!P,M"].Add(Language.FRE, "sont grièvement blessés. Joli coup !");
            texts["is badly wounded. Nice blow!S,F"].Add(Language.FRE, "est grièvement blessée. Joli coup !");
            texts["is badly wounded. Nice blow!P,F"].Add(Language.FRE, "sont grièvement blessées. Joli coup !");
            texts["is exhausted. Victory is near!S,M"].Add(Language.FRE, "est épuisé. La victoire est proche !");
            texts["is exhausted. Victory is near!P,M"].Add(Language.FRE, "sont épuisés. La victoire est proche !");
            texts["is exhausted. Victory is near!S,F"].Add(Language.FRE, "est épuisée. La victoire est proche !");
            texts["is exhausted. Victory is near!P,F"].Add(Language.FRE, "sont épuisées. La victoire est proche !");
            texts["has been defeated. You are victorious!S,M"].Add(Language.FRE, "a été vaincu. Vous êtes victorieux !");
            texts["has been defeated. You are victorious!P,M"].Add(Language.FRE, "ont été vaincus. Vous êtes victorieux !");
            texts["has been defeated. You are victorious!S,F"].Add(Language.FRE, "a été vaincue. Vous êtes victorieux !");
            texts["has been defeated. You are victorious!P,F"].Add(Language.FRE, "ont été vaincues. Vous êtes victorieux !");
            texts["You run away from the fight with"].Add(Language.FRE, "Vous fuyez le combat avec");
            texts["Gold"].Add(Language.FRE, "Or");
            texts["Renown"].Add(Language.FRE, "Renommée");
            texts["Fame"].Add(Language.FRE, "Notoriété");
            texts["Morality"].Add(Language.FRE, "Moralité");
            texts["Honor"].Add(Language.FRE, "Honneur");
            texts["Commoners"].Add(Language.FRE, "Roturiers");
            texts["Woodland Keepers"].Add(Language.FRE, "Gardiens des Bois ");
            texts["Stonecutters"].Add(Language.FRE, "Tailleurs de Pierre ");
            texts["Clan Bloodysail"].Add(Language.FRE, "Clan de la Voile Sanglante");
            texts["Tricked Witch Fellowship"].Add(Language.FRE, "Compagnie de la Sorcière Trompée");
            texts["Shield Brothers"].Add(Language.FRE, "Frères du Bouclier");
            texts["Magi Council"].Add(Language.FRE, "Conseil Magique");
            texts["Hounds"].Add(Language.FRE, "Limiers");
            texts["Barons"].Add(Language.FRE, "Barons");
            texts["Temple"].Add(Language.FRE, "Temple");
            texts["Human"].Add(Language.FRE, "Humain");
            texts["Elf"].Add(Language.FRE, "Elfe");
            texts["Dwarf"].Add(Language.FRE, "Nain");
            texts["Orc"].Add(Language.FRE, "Orc");
            texts["Drunk"].Add(Language.FRE, "Alcoolique");
            texts["New unlock"].Add(Language.FRE, "Nouveautés");
            texts["Mastery"].Add(Language.FRE, "Maîtrise");
            texts["Buy"].Add(Language.FRE, "Acheter");
            texts["Equip"].Add(Language.FRE, "Équiper");
            texts["Unequip"].Add(Language.FRE, "Déséquiper");
			//////////////////////////////////////////////
			/// GERMAN
            texts["You are dead!"].Add(Language.DEU, "Du bist tot!");
            texts["Continue"].Add(Language.DEU, "Weiter");
            texts["Fighting"].Add(Language.DEU, "Kämpft");
            texts["UNDAMAGED"].Add(Language.DEU, "UNVERLETZT");
            texts["SCRATCHED"].Add(Language.DEU, "ANGEKRATZT");
            texts["BLEEDING"].Add(Language.DEU, "BLUTEND");
            texts["WOUNDED"].Add(Language.DEU, "VERWUNDET");
            texts["DYING"].Add(Language.DEU, "STERBEND");
            texts["DEAD"].Add(Language.DEU, "TOT");
            texts["Run away"].Add(Language.DEU, "Weglaufen");
            texts["Attack"].Add(Language.DEU, "Angreifen");
            texts["is undamaged and ready to engage in combat.S,M"].Add(Language.DEU, "ist unverletzt und kampfbereit.");
            texts["is undamaged and ready to engage in combat.P,M"].Add(Language.DEU, "sind unverletzt und kampfbereit.");
            texts["is undamaged and ready to engage in combat.S,F"].Add(Language.DEU, "ist unverletzt und kampfbereit.");
            texts["is undamaged and ready to engage in combat.P,F"].Add(Language.DEU, "sind unverletzt und kampfbereit.");
            texts["is barely scratched. You ought to do better than this.S,M"].Add(Language.DEU, "ist kaum angekratzt. Triff nächstes Mal besser.");
            texts["is barely scratched. You ought to do better than this.P,M"].Add(Language.DEU, "sind kaum angekratzt. Triff nächstes Mal besser.");
            texts["is barely scratched. You ought to do better than this.S,F"].Add(Language.DEU, "ist kaum angekratzt. Triff nächstes Mal besser.");
            texts["is barely scratched. You ought to do better than this.P,F"].Add(Language.DEU, "sind kaum angekratzt. Triff nächstes Mal besser.");
            texts["is battered. Keep striking!S,M"].Add(Language.DEU, "ist ramponiert. Mach weiter so!");
            texts["is battered. Keep striking!P,M"].Add(Language.DEU, "sind ramponiert. Mach weiter so!");
            texts["is battered. Keep striking!S,F"].Add(Language.DEU, "ist ramponiert. Mach weiter so!");
            texts["is battered. Keep striking!P,F"].Add(Language.DEU, "sind ramponiert. Mach weiter so!");
            texts["is badly wounded. Nice blow!S,M"].Add(Language.DEU, "ist schwer verwundet. Schöner Treffer!");
            texts["is badly wounded. Nice blow!P,M"].Add(Language.DEU, "sind schwer verwundet. Schöner Treffer!");
            texts["is badly wounded. Nice blow!S,F"].Add(Language.DEU, "ist schwer verwundet. Schöner Treffer!");
            texts["is badly wounded. Nice blow!P,F"].Add(Language.DEU, "sind schwer verwundet. Schöner Treffer!");
            texts["is exhausted. Victory is near!S,M"].Add(Language.DEU, "ist erschöpft. Der Sieg ist nah!");
            texts["is exhausted. Victory is near!P,M"].Add(Language.DEU, "sind erschöpft. Der Sieg ist nah!");
            texts["is exhausted. Victory is near!S,F"].Add(Language.DEU, "ist erschöpft. Der Sieg ist nah!");
            texts["is exhausted. Victory is near!P,F"].Add(Language.DEU, "sind erschöpft. Der Sieg ist nah!");
            texts["has been defeated. You are victorious!S,M"].Add(Language.DEU, "ist besiegt. Du hast gewonnen!");
            texts["has been defeated. You are victorious!P,M"].Add(Language.DEU, "sind besiegt. Du hast gewonnen!");
            texts["has been defeated. You are victorious!S,F"].Add(Language.DEU, "ist besiegt. Du hast gewonnen!");
            texts["has been defeated. You are victorious!P,F"].Add(Language.DEU, "sind besiegt. Du hast gewonnen!");
            texts["You run away from the fight with"].Add(Language.DEU, "Du läufst aus dem Kampf davon mit");
            texts["Gold"].Add(Language.DEU, "Gold");
            texts["Renown"].Add(Language.DEU, "Bekannheit");
            texts["Fame"].Add(Language.DEU, "Ruhm");
            texts["Morality"].Add(Language.DEU, "Moral");
            texts["Honor"].Add(Language.DEU, "Ehre");
            texts["Commoners"].Add(Language.DEU, "Einheimische");
            texts["Woodland Keepers"].Add(Language.DEU, "Waldhüter");
            texts["Stonecutters"].Add(Language.DEU, "Steinmetze");
            texts["Clan Bloodysail"].Add(Language.DEU, "Blutsegel-Klan");
            texts["Tricked Witch Fellowship"].Add(Language.DEU, "Kameradschaft der Hexenaustrickser");
            texts["Shield Brothers"].Add(Language.DEU, "Schildbrüder");
            texts["Magi Council"].Add(Language.DEU, "Rat der Magier");
            texts["Hounds"].Add(Language.DEU, "Jagdmeute");
            texts["Barons"].Add(Language.DEU, "Barone");
            texts["Temple"].Add(Language.DEU, "Tempel");
            texts["Human"].Add(Language.DEU, "Mensch");
            texts["Elf"].Add(Language.DEU, "Elf");
            texts["Dwarf"].Add(Language.DEU, "Zwerg");
            texts["Orc"].Add(Language.DEU, "Ork");
            texts["Drunk"].Add(Language.DEU, "Getrunken");
            texts["New unlock"].Add(Language.DEU, "Neu freigeschaltet");
            texts["Mastery"].Add(Language.DEU, "Meister");
            texts["Buy"].Add(Language.DEU, "Kaufen");
            texts["Equip"].Add(Language.DEU, "Ausrüsten");
            texts["Unequip"].Add(Language.DEU, "Ablegen");
			//////////////////////////////////////////////
			/// POLISH
            texts["You are dead!"].Add(Language.POL, "Nie żyjesz!");
            texts["Continue"].Add(Language.POL, "Kontynuuj");
            texts["Fighting"].Add(Language.POL, "W trakcie walki");
            texts["UNDAMAGED"].Add(Language.POL, "W PEŁNI SIŁ");
            texts["SCRATCHED"].Add(Language.POL, "ZADRAPANY");
            texts["BLEEDING"].Add(Language.POL, "KRWAWI");
            texts["WOUNDED"].Add(Language.POL, "ZRANIONY");
            texts["DYING"].Add(Language.POL, "UMIERAJĄCY");
            texts["DEAD"].Add(Language.POL, "MARTWY");
            texts["Run away"].Add(Language.POL, "Uciekaj");
            texts["Attack"].Add(Language.POL, "Atak");
            texts["is undamaged and ready to engage in combat.S,M"].Add(Language.POL, "jest w pełni sił i gotowy do walki.");
            texts["is undamaged and ready to engage in combat.P,M"].Add(Language.POL, "są w pełni sił i gotowi do walki.");
            texts["is undamaged and ready to engage in combat.S,F"].Add(Language.POL, "jest w pełni sił i gotowa do walki.");
            texts["is undamaged and ready to engage in combat.P,F"].Add(Language.POL, "są w pełni sił i gotowe do walki.");
            texts["is barely scratched. You ought to do better than this.S,M"].Add(Language.POL, "jest ledwie zadrapany. Powinieneś się bardziej postarać.");
            texts["is barely scratched. You ought to do better than this.P,M"].Add(Language.POL, "są ledwie zadrapani. Powinieneś się bardziej postarać.");
            texts["is barely scratched. You ought to do better than this.S,F"].Add(Language.POL, "jest ledwie zadrapana. Powinieneś się bardziej postarać.");
            texts["is barely scratched. You ought to do better than this.P,F"].Add(Language.POL, "są ledwie zadrapane. Powinieneś się bardziej postarać.");
            texts["is battered. Keep striking!S,M"].Add(Language.POL, "jest mocno poobijany. Nie przestawaj!");
            texts["is battered. Keep striking!P,M"].Add(Language.POL, "są mocno poobijani. Nie przestawaj!");
            texts["is battered. Keep striking!S,F"].Add(Language.POL, "jest mocno poobijana. Nie przestawaj!");
            texts["is battered. Keep striking!P,F"].Add(Language.POL, "są mocno poobijane. Nie przestawaj!");
            texts["is badly wounded. Nice blow!S,M"].Add(Language.POL, "jest poważnie ranny. Niezły cios!");
            texts["is badly wounded. Nice blow!P,M"].Add(Language.POL, "są poważnie ranni. Niezły cios!");
            texts["is badly wounded. Nice blow!S,F"].Add(Language.POL, "jest poważnie ranna. Niezły cios!");
            texts["is badly wounded. Nice blow!P,F"].Add(Language.POL, "są poważnie ranne. Niezły cios!");
            texts["is exhausted. Victory is near!S,M"].Add(Language.POL, "jest wyczerpany. Zwycięstwo jest blisko!");
            texts["is exhausted. Victory is near!P,M"].Add(Language.POL, "są wyczerpani. Zwycięstwo jest blisko!");
            texts["is exhausted. Victory is near!S,F"].Add(Language.POL, "jest wyczerpana. Zwycięstwo jest blisko!");
            texts["is exhausted. Victory is near!P,F"].Add(Language.POL, "są wyczerpane. Zwycięstwo jest blisko!");
            texts["has been defeated. You are victorious!S,M"].Add(Language.POL, "został pokonany. Odnosisz zwycięstwo!");
            texts["has been defeated. You are victorious!P,M"].Add(Language.POL, "zostali pokonani. Odnosisz zwycięstwo!");
            texts["has been defeated. You are victorious!S,F"].Add(Language.POL, "została pokonana. Odnosisz zwycięstwo!");
            texts["has been defeated. You are victorious!P,F"].Add(Language.POL, "zostały pokonane. Odnosisz zwycięstwo!");
            texts["You run away from the fight with"].Add(Language.POL, "Uciekasz przed walką z");
            texts["Gold"].Add(Language.POL, "Złoto");
            texts["Renown"].Add(Language.POL, "Renoma");
            texts["Fame"].Add(Language.POL, "Sława");
            texts["Morality"].Add(Language.POL, "Moralność");
            texts["Honor"].Add(Language.POL, "Honor");
            texts["Commoners"].Add(Language.POL, "Wieśniacy");
            texts["Woodland Keepers"].Add(Language.POL, "Strażnicy Kniei");
            texts["Stonecutters"].Add(Language.POL, "Kamieniarze");
            texts["Clan Bloodysail"].Add(Language.POL, "Klan Zakrwawionych Żagli");
            texts["Tricked Witch Fellowship"].Add(Language.POL, "Towarzystwo Oszukanej Wiedźmy");
            texts["Shield Brothers"].Add(Language.POL, "Bracia Tarczownicy");
            texts["Magi Council"].Add(Language.POL, "Rada Magów");
            texts["Hounds"].Add(Language.POL, "Ogary");
            texts["Barons"].Add(Language.POL, "Baronowie");
            texts["Temple"].Add(Language.POL, "Świątynia");
            texts["Human"].Add(Language.POL, "Człowiek");
            texts["Elf"].Add(Language.POL, "Elf");
            texts["Dwarf"].Add(Language.POL, "Krasnolud");
            texts["Orc"].Add(Language.POL, "Ork");
            texts["Drunk"].Add(Language.POL, "Pijany");
            texts["New unlock"].Add(Language.POL, "Odblokowano nową rzecz");
            texts["Mastery"].Add(Language.POL, "Mistrzostwo");
            texts["Buy"].Add(Language.POL, "Kup");
            texts["Equip"].Add(Language.POL, "Załóż");
            texts["Unequip"].Add(Language.POL, "Zdejmij");
			//////////////////////////////////////////////
			/// RUSSIAN
            texts["You are dead!"].Add(Language.RUS, "Вы мертвы!");
            texts["Continue"].Add(Language.RUS, "Продолжить");
            texts["Fighting"].Add(Language.RUS, "Бой");
            texts["UNDAMAGED"].Add(Language.RUS, "НИ ЦАРАПИНЫ");
            texts["SCRATCHED"].Add(Language.RUS, "ЦАРАПИНА");
            texts["BLEEDING"].Add(Language.RUS, "КРОВОТЕЧЕНИЕ");
            texts["WOUNDED"].Add(Language.RUS, "РАНЕНИЕ");
            texts["DYING"].Add(Language.RUS, "ПРИ СМЕРТИ");
            texts["DEAD"].Add(Language.RUS, "СМЕРТЬ");
            texts["Run away"].Add(Language.RUS, "Убежать");
            texts["Attack"].Add(Language.RUS, "Атаковать");
            texts["is undamaged and ready to engage in combat.S,M"].Add(Language.RUS, "здоров и готов к бою.");
            texts["is undamaged and ready to engage in combat.P,M"].Add(Language.RUS, "здоровы и готовы к бою.");
            texts["is undamaged and ready to engage in combat.S,F"].Add(Language.RUS, "здорова и готова к бою.");
            texts["is undamaged and ready to engage in combat.P,F"].Add(Language.RUS, "здоровы и готовы к бою.");
            texts["is barely scratched. You ought to do better than this.S,M"].Add(Language.RUS, "получил царапину. Сражайтесь яростней!");
            texts["is barely scratched. You ought to do better than this.P,M"].Add(Language.RUS, "получили царапину. Сражайтесь яростней!");
            texts["is barely scratched. You ought to do better than this.S,F"].Add(Language.RUS, "получила царапину. Сражайтесь яростней!");
            texts["is barely scratched. You ought to do better than this.P,F"].Add(Language.RUS, "получили царапину. Сражайтесь яростней!");
            texts["is battered. Keep striking!S,M"].Add(Language.RUS, "ослаблен. Продолжайте атаковать!");
            texts["is battered. Keep striking!P,M"].Add(Language.RUS, "ослаблены. Продолжайте атаковать!");
            texts["is battered. Keep striking!S,F"].Add(Language.RUS, "ослаблена. Продолжайте атаковать!");
            texts["is battered. Keep striking!P,F"].Add(Language.RUS, "ослаблены. Продолжайте атаковать!");
            texts["is badly wounded. Nice blow!S,M"].Add(Language.RUS, "серьезно ранен. Хороший удар!");
            texts["is badly wounded. Nice blow!P,M"].Add(Language.RUS, "серьезно ранены. Хороший удар!");
            texts["is badly wounded. Nice blow!S,F"].Add(Language.RUS, "серьезно ранена. Хороший удар!");
            texts["is badly wounded. Nice blow!P,F"].Add(Language.RUS, "серьезно ранены. Хороший удар!");
            texts["is exhausted. Victory is near!S,M"].Add(Language.RUS, "выдохся. Победа близка!");
            texts["is exhausted. Victory is near!P,M"].Add(Language.RUS, "выдохлись. Победа близка!");
            texts["is exhausted. Victory is near!S,F"].Add(Language.RUS, "выдохлась. Победа близка!");
            texts["is exhausted. Victory is near!P,F"].Add(Language.RUS, "выдохлись. Победа близка!");
            texts["has been defeated. You are victorious!S,M"].Add(Language.RUS, "повержен. Вы победили!");
            texts["has been defeated. You are victorious!P,M"].Add(Language.RUS, "повержены. Вы победили!");
            texts["has been defeated. You are victorious!S,F"].Add(Language.RUS, "повержена. Вы победили!");
            texts["has been defeated. You are victorious!P,F"].Add(Language.RUS, "повержены. Вы победили!");
            texts["You run away from the fight with"].Add(Language.RUS, "Вы уклонились от боя с");
            texts["Gold"].Add(Language.RUS, "Золото");
            texts["Renown"].Add(Language.RUS, "Авторитет");
            texts["Fame"].Add(Language.RUS, "Известность");
            texts["Morality"].Add(Language.RUS, "Праведность");
            texts["Honor"].Add(Language.RUS, "Честь");
            texts["Commoners"].Add(Language.RUS, "Кметы");
            texts["Woodland Keepers"].Add(Language.RUS, "Хранители Рощи");
            texts["Stonecutters"].Add(Language.RUS, "Каменотесцы");
            texts["Clan Bloodysail"].Add(Language.RUS, "Клан Кровавого Паруса");
            texts["Tricked Witch Fellowship"].Add(Language.RUS, "Общество Чудьмаков");
            texts["Shield Brothers"].Add(Language.RUS, "Братство Щита");
            texts["Magi Council"].Add(Language.RUS, "Капитул Чародеев");
            texts["Hounds"].Add(Language.RUS, "Ищейки");
            texts["Barons"].Add(Language.RUS, "Ганза");
            texts["Temple"].Add(Language.RUS, "Храмовники");
            texts["Human"].Add(Language.RUS, "Человек");
            texts["Elf"].Add(Language.RUS, "Эльф");
            texts["Dwarf"].Add(Language.RUS, "Гном");
            texts["Orc"].Add(Language.RUS, "Орк");
            texts["Drunk"].Add(Language.RUS, "Выпито");
            texts["New unlock"].Add(Language.RUS, "Новое открытие");
            texts["Mastery"].Add(Language.RUS, "Мастерство");
            texts["Buy"].Add(Language.RUS, "Купить");
            texts["Equip"].Add(Language.RUS, "Использовать");
            texts["Unequip"].Add(Language.RUS, "Снять");

            // Each row of this file is a dictionary from column name to cell value. The ENG cell
            // becomes the key and the seven other language cells become its translations; no ENG
            // entry is stored, so English lookups fall back to the key, which is the ENG text
            // itself.
            List<Dictionary<string, object>> data = CSVReader.Read("Localization/Localization");
            // Rows are processed in file order; each one becomes exactly one new key with seven
            // language entries.
            foreach (Dictionary<string, object> entry in data)
            {
                // ENG text must be unique across the literal keys above, this file and the next
                // one: texts.Add throws ArgumentException on a repeated key, for example a row
                // whose ENG cell is "Gold", which aborts Init with the table half filled and
                // iTexts still empty.
                texts.Add(entry["ENG"].ToString(), new Dictionary<Language, string>());
                // Every row must have all the language columns; a missing column makes the row's
                // indexer throw KeyNotFoundException and stops Init at that row.
                texts[entry["ENG"].ToString()].Add(Language.ITA, entry["ITA"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.DEU, entry["DEU"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.SPA, entry["SPA"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.BRA, entry["BRA"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.FRE, entry["FRE"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.POL, entry["POL"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.RUS, entry["RUS"].ToString());
            }

            // The second file has the same layout and is merged into the same table, so its ENG
            // values must differ from the first file's and from the literal keys. The data
            // variable is reused only to hold the new row list.
            data = CSVReader.Read("Localization/BundledLocalization");
            foreach (Dictionary<string, object> entry in data)
            {
                // Same per-row steps as the loop above: the key comes from the ENG cell and each
                // language column is copied into it by name.
                texts.Add(entry["ENG"].ToString(), new Dictionary<Language, string>());
                texts[entry["ENG"].ToString()].Add(Language.ITA, entry["ITA"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.DEU, entry["DEU"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.SPA, entry["SPA"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.BRA, entry["BRA"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.FRE, entry["FRE"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.POL, entry["POL"].ToString());
                texts[entry["ENG"].ToString()].Add(Language.RUS, entry["RUS"].ToString());
            }
            // Runs last so the integer table reflects whatever CurrentLanguage holds when Init is
            // called; Init does not raise LanguageChanged, so subscribers are not told that text
            // was reloaded.
            PopulateITexts();
        }
        /// <summary>
        /// Rebuilds the integer table for the current language only: it reads LocalizationI, takes
        /// each row's ID cell as the key and the cell in the column named after the current
        /// language as the text. Any other language's text is discarded, which is why every
        /// language change must call it again.
        /// </summary>
        private static void PopulateITexts()
        {
            // Clearing is needed because the same IDs come back on every reload; without it the
            // first Add would throw ArgumentException on an ID kept from the previous language.
            iTexts.Clear();
            // The file is read again on every call, so each assignment to CurrentLanguage costs a
            // full read and parse of LocalizationI.
            List<Dictionary<string, object>> data = CSVReader.Read("Localization/LocalizationI");
            int id;
            // The enum member's name is the column header, so the file needs a column spelled
            // exactly like each Language member that can be selected; with CurrentLanguage set to
            // DEU the column read is "DEU". A missing column throws KeyNotFoundException at the
            // first row.
            string lang = _currentLanguage.ToString();
            foreach (Dictionary<string, object> entry in data)
            {
                // Convert.ToInt32 turns the cell into an int, so a cell holding "12" gives 12; a
                // cell that is not a whole number makes it throw FormatException and leaves the
                // table partly filled.
                id = Convert.ToInt32(entry["ID"]);
                // IDs must be unique within the file; a repeated ID makes Add throw
                // ArgumentException, leaving the rows loaded so far in place and the rest missing.
                iTexts.Add(id, entry[lang].ToString());
            }
        }
        /// <summary>
        /// Maps an English key to a dictionary from language to text. Plain keys have no ENG entry
        /// and rely on the key fallback; the suffixed status keys carry ENG explicitly.
        /// </summary>
        private static Dictionary<string, Dictionary<Language, string>> texts = new Dictionary<string, Dictionary<Language, string>>();
        /// <summary>
        /// Holds text for one language at a time, the one current when PopulateITexts last ran;
        /// other languages' rows are not kept.
        /// </summary>
        private static Dictionary<int, string> iTexts = new Dictionary<int, string>();
        /// <summary>
        /// Starts as default(Language), the enum's zero value, until the setter assigns it; Init
        /// and PopulateITexts use whatever value is stored when they run.
        /// </summary>
        private static Language _currentLanguage;

        /// <summary>
        /// Reading is cheap, but every assignment rereads LocalizationI and notifies subscribers,
        /// so assign it only when the language really needs to change.
        /// </summary>
        public static Language CurrentLanguage
        {
            get
            {
                // Returns the stored field; reading it touches neither table.
                return _currentLanguage;
            }

            set
            {
                // The previous value is captured for the event. There is no equality check, so
                // assigning the language already set still reloads the file and raises the event
                // with equal pre and current values.
                Language pre = _currentLanguage;
                // Stored before the reload because PopulateITexts reads the column name from this
                // field rather than from a parameter. If the reload throws, the new value stays
                // stored and the event is not raised.
                _currentLanguage = value;
                // Reloading before the event means a handler calling _(int) sees the new language;
                // the string table needs no rebuild because it already holds all languages.
                PopulateITexts();
                // With no subscribers the event field is null, and invoking it would throw
                // NullReferenceException, hence the check.
                if (LanguageChanged != null)
                {
                    // Both values are boxed into object by the delegate's signature; handlers run
                    // synchronously on the setter's thread before the assignment returns.
                    LanguageChanged(pre, _currentLanguage);
                }
            }
        }

        /// <summary>
        /// Looks up by English key in the current language with a two-step fallback: an unknown
        /// key, or a known key lacking the current language, returns the key unchanged. Under ITA,
        /// _("Buy") gives "Compra"; under ENG it gives "Buy"; _("Sword") with no such key gives
        /// "Sword" in every language.
        /// </summary>
        public static string _(string key)
        {
            // A key never added, including any lookup made before Init, ends here; a null key
            // would make ContainsKey throw ArgumentNullException.
            if (!texts.ContainsKey(key))
            {
                return key;
            }
            else if (!texts[key].ContainsKey(_currentLanguage))
            {
                // Reached when the key exists but has no text for the current language; under ENG
                // this is the normal path for every plain key, which is why plain keys are written
                // in English.
                return key;
            }
            else
            {
                // Both lookups have been checked above, so this indexing cannot miss.
                return texts[key][_currentLanguage];
            }
        }

        /// <summary>
        /// Looks up by numeric ID in the table loaded for the current language. A missing ID gives
        /// a visible marker rather than an exception or an empty string, so untranslated IDs show
        /// up on screen.
        /// </summary>
        public static string _(int key)
        {
            if (!iTexts.ContainsKey(key))
            {
                // For ID 42 missing from the table this returns "@@42@@"; the same happens for
                // every ID before Init or when a reload stopped early.
                return "@@" + key + "@@";
            }
            else
            {
                // The text comes from the current language's column of LocalizationI as last
                // loaded by PopulateITexts.
                return iTexts[key];
            }
        }
    }
}
