/*
 * Holds one armor variant's shop and model data (name, model name, description, gold, modifiers),
 * plus flags for the helm and for ears, hair, arms, hands, body, legs and feet. It also has an
 * owned flag and a static int-keyed lookup.
 */
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    public class ArmorVariant
    {
        public static Dictionary<int, ArmorVariant> Variants = new Dictionary<int, ArmorVariant>();

        public int ID { get; private set; }
        public int ArmorId;
        public string Name;
        public string ModelName;
        public string Description;
        public int Gold;
        public Modifier Modifiers;

        public bool HasHelm;

        public bool DisplayEars;
        public bool DisplayHair;

        public bool DisplayUpArms;
        public bool DisplayLowArms;
        public bool DisplayHands;

        public bool DisplayBody;

        public bool DisplayUpLegs;
        public bool DisplayMidLegs;
        public bool DisplayLowLegs;
        public bool DisplayFeet;

        public bool Owned;

        public ArmorVariant(int id)
        {
            // Only this constructor sets ID; the other fields are public and are set afterwards,
            // as Armor.Unarmored does with an object initializer.
            ID = id;
        }
    }
}
