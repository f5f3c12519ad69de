/*
 * Plain armor skin data (a material, a name, an owned flag and an ItemId link) with a shared
 * static int-keyed lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIDALIN.Backend {
    public class ArmorSkin {
        public static Dictionary<int, ArmorSkin> Skins = new Dictionary<int, ArmorSkin>();

        public int ID;
        public int ItemId;
        public Material Material;
        public string Name;
        public bool Owned;
    }
}
