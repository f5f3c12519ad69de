/*
 * Armor category as an item with proficiency requirements, plus a static int-keyed lookup shared
 * by the whole program.
 */
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    public class ArmorCategory : AItem
    {
        public static Dictionary<int, ArmorCategory> Category = new Dictionary<int, ArmorCategory>();
        
        public ArmorCategory(int id, string name, List<Profinciency> requirement) : base(id, name, requirement) { }
    }
}
