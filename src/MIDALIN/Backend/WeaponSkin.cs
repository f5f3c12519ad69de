/*
 * Plain weapon skin data (a material, a name, an owned flag and an ItemId link) with a shared
 * static int-keyed lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIDALIN.Backend
{
    public class WeaponSkin
    {
        public static Dictionary<int, WeaponSkin> Skins = new Dictionary<int, WeaponSkin>();

        public int ID;
        public int ItemId;
        public Material Material;
        public string Name;
        public bool Owned;
    }
}
