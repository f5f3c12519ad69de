/*
 * Base for items that have an id, a name and a list of proficiency requirements, and that can say
 * whether a given set of proficiencies meets them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MIDALIN.Backend
{
    public abstract class AItem
    {
        public int ID { get; protected set; }
        public string Name { get; protected set; }

        private List<Profinciency> requirements;

        public List<Profinciency> Proficiencies
        {
            // Each read returns a new copy, so callers can change the list they get without
            // touching the stored requirements.
            get { return new List<Profinciency>(requirements); }
        }


        public AItem(int id, string name, List<Profinciency> requirements)
        {
            ID = id;
            Name = name;
            // The caller's list is kept as given, so later changes to it through the caller's
            // reference change what IsProficient checks.
            this.requirements = requirements;
        }

        public virtual bool IsProficient(List<Profinciency> proficiencies)
        {

            // Met as soon as any one given proficiency is among the requirements; an empty input
            // list gives false.
            foreach (Profinciency proficiency in proficiencies)
            {
                if (requirements.Contains(proficiency))
                    return true;

            }
            return false;
        }
    }
}
