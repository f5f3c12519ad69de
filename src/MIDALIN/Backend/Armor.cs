/*
 * Groups an armor's category, variant and skin, and builds a shared Unarmored default in the
 * static constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIDALIN.Backend {
    public class Armor {
        public static Armor Unarmored;
        public ArmorCategory Category;
        public ArmorVariant Variant;
        public ArmorSkin Skin;

        static Armor() {
            // Unarmored uses id -1 for both category and variant, needs only BAS, has
            // Modifier.Empty, and leaves Skin null.
            Unarmored = new Armor() {
                Category = new ArmorCategory(-1, "Unarmored", new List<Profinciency> { Profinciency.BAS }),
                Variant = new ArmorVariant(-1) {
                    Modifiers = Modifier.Empty
                }
            };
        }
    }
}
