/*
 * One weapon variant's shop and model data and modifiers, plus position, rotation, scale and shop
 * display values, a custom-animation flag, an owned flag and a static int-keyed lookup.
 */
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    public class WeaponVariant
    {
        public static Dictionary<int, WeaponVariant> Variants = new Dictionary<int, WeaponVariant>();

        public int ID { get; private set; }

        public int WeaponId;
        public string Name;
        public string ModelName;
        public string Description;
        public int Gold;

        public Modifier Modifiers;

        public bool CustomAnim;
        public float PosX, PosY, PosZ, RotX, RotY, RotZ, ScaX, ScaY, ScaZ, ShopPos, ShopRot, ShopSca;
        public bool Owned;
        

        public WeaponVariant(int id)
        {
            // Only this constructor sets ID; all other fields are set afterwards, as
            // Weapon.Unarmed does with an object initializer.
            ID = id;
        }
    }
}
