/*
 * Shield item with shop data, modifiers and a handle type, plus position, rotation, scale and shop
 * display values, an animation set and a custom-animation flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MIDALIN.Backend {
    public class Shield : AItem {
        public string ModelName;
        public string Description;
        public int Gold;
        public bool Bought;
        public Modifier Modifiers;
        public HandleType Handle;

        public bool CustomAnim;
        public int AnimSet;
        public float PosX, PosY, PosZ, RotX, RotY, RotZ, ScaX, ScaY, ScaZ, ShopPos, ShopRot, ShopSca;
        public Shield(int ID, string name, List<Profinciency> requirements) : base(ID, name, requirements) { }
    }
}
