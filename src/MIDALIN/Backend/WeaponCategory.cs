/*
 * Weapon category item holding combat settings, with two properties that wrap Type and Reach in
 * CustomEnum copies from EnumManager.
 */
using System;
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    public class WeaponCategory : AItem
    {
        public static Dictionary<int, WeaponCategory> Category = new Dictionary<int, WeaponCategory>();

        public WeaponType Type;
        public WeaponReach Reach;
        public HandleType Handle;
        public bool AllowShield;
        public bool Throw;
        public float WaitTime;
        public float zDist, zSpeed;
        public int AnimSet;

        public CustomEnum TypeCE
        {
            get
            {
                // Each read fetches a fresh copy and selects the integer value of the current
                // Type. An enumeration named WeaponType, in any case, must be loaded, because a
                // null result would throw on the assignment.
                CustomEnum en = EnumManager.Get("WeaponType");
                en.SelectedValue = (int)Type;
                return en;
            }
        }

        public CustomEnum ReachCE
        {
            get
            {
                // Same pattern as TypeCE, keyed on WeaponReach and selecting Reach.
                CustomEnum en = EnumManager.Get("WeaponReach");
                en.SelectedValue = (int)Reach;
                return en;
            }
        }
        
        public WeaponCategory(int id, string name, List<Profinciency> requirement) : base(id, name, requirement) { }
    }
}
