/*
 * Defines the four playable races as static instances, each pairing an id with a Modifier.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace MIDALIN.Backend {
    public class Race {
        /// <summary>
        /// Names, Races and RaceLabel share one order, so index i in each refers to the race whose
        /// ID is i.
        /// </summary>
        public static string[] Names = { "Human", "Elf", "Dwarf", "Orc"};        

        public static Race Human = new Race(0, new Modifier(0, 0, 0, 0, 0, 0, 1.0f, 1.0f, 5));
        public static Race Elf = new Race(1, new Modifier(0, 1, 0, 0, 0, 0, 1.0f, 1.0f, 0));
        public static Race Dwarf = new Race(2, new Modifier(0, 0, 1, 0, 0, 0, 1.0f, 1.0f, 0));
        public static Race Orc = new Race(3, new Modifier(1, 0, 0, 0, 0, 0, 1.0f, 1.0f, 0));

        /// <summary>
        /// This must stay below the four race fields: static initializers run in text order, so if
        /// it were placed earlier the array would hold nulls.
        /// </summary>
        public static Race[] Races = { Human, Elf, Dwarf, Orc };

        public enum RaceLabel {
            HUM, ELF, DWA, ORC
        }

        public int ID { get; private set; }

        public Modifier Modifiers { get; private set; }
        public const int UNLOCK_VALUE = 40;

        public Race(int id, Modifier raceModifier) {
            ID = id;
            Modifiers = raceModifier;
        }

    }
}
