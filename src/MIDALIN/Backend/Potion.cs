/*
 * Potion item with shop and display data, a color index, a bought flag and modifiers; requirement
 * checks come from AItem.
 */
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    public class Potion : AItem
    {
        public string ModelName;
        public string Description;
        public int Gold;
        public int ColorIndex;
        public bool Bought;
        public Modifier Modifiers;
        
        public Potion(int id, string name, List<Profinciency> requirements) : base(id, name, requirements) { }
    }
}
