/*
 * Groups a weapon's category, variant and skin, and builds two shared defaults in the static
 * constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MIDALIN.Backend {
    public class Weapon {
        public static Weapon Unarmed ;
        public static Weapon None;

        public WeaponCategory Category;
        public WeaponVariant Variant;
        public WeaponSkin Skin;

        static Weapon() {
            // Unarmed uses id -1 for category and variant, needs only BAS, is Blunt with Short
            // reach, has Modifier.Empty and no skin.
            Unarmed = new Weapon() {
                Category = new WeaponCategory(-1, "Unarmed", new List<Profinciency> { Profinciency.BAS }) {
                    Type = WeaponType.Blunt,
                    Reach = WeaponReach.Short
                },
                Variant = new WeaponVariant(-1) {
                    Modifiers = Modifier.Empty
                }
            };

            // Unlike Unarmed, None has all three parts null, so code given it must check each part
            // before reading it.
            None = new Weapon() { Category = null, Skin = null, Variant = null };
        }
    }
}
