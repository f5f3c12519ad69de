using System;
using System.Collections.Generic;
using MIDALIN.Entity;

namespace MIDALIN.Backend
{
    /// <summary>
    /// A fight with one enemy. The first option attacks, the options of the enemy's current
    /// condition follow, the last one runs away; the attack that kills leaves the fight on screen with
    /// the enemy defeated, and its only option then continues to the success situation.
    /// </summary>
    public class Fight : Situation
    {
        /// <summary>
        /// How the stored fights ended (1 won, 2 run from), by their uuid; kept with the situation
        /// results, which the save holds under "fig".
        /// </summary>
        public static Dictionary<Guid, int?> FightResults = SituationResults;

        public const int WON = 1, RUN = 2;

        private readonly bool plural, female;
        private string description;
        private Interaction attack, victory, run;
        /// <summary>
        /// Set while the attack of the option taken is fought out (DoFight asks IsFightValid first),
        /// until that attack is taken.
        /// </summary>
        private bool striking;

        public Fight(Enemy enemy, Guid uuid, bool plural, bool female) : base(string.Empty, SituationType.NORMAL, uuid)
        {
            EnemyFought = enemy;
            this.plural = plural;
            this.female = female;
            Undamaged = new List<Interaction>();
            Scratched = new List<Interaction>();
            Bleeding = new List<Interaction>();
            Wounded = new List<Interaction>();
            Dying = new List<Interaction>();
            OnSuccess = new ActionHub();
            OnRun = new ActionHub();
            UpdateDescription();
        }

        public Enemy EnemyFought { get; private set; }
        public List<Interaction> Undamaged { get; private set; }
        public List<Interaction> Scratched { get; private set; }
        public List<Interaction> Bleeding { get; private set; }
        public List<Interaction> Wounded { get; private set; }
        public List<Interaction> Dying { get; private set; }
        public Situation Success { get; set; }
        public Situation Run { get; set; }
        public ActionHub OnSuccess { get; private set; }
        public ActionHub OnRun { get; private set; }

        public bool IsCRSet { get; private set; }
        /// <summary>
        /// From 1 to 5: how the rounds the player needs to win compare with those the enemy needs.
        /// </summary>
        public int ChallengeRating { get; private set; }

        public override string Description { get { return description; } }

        public void UpdateDescription()
        {
            string sentence;
            switch (EnemyFought.CurrentCondition)
            {
                case Enemy.Condition.UNDAMAGED: sentence = "is undamaged and ready to engage in combat."; break;
                case Enemy.Condition.SCRATCHED: sentence = "is barely scratched. You ought to do better than this."; break;
                case Enemy.Condition.BLEEDING: sentence = "is battered. Keep striking!"; break;
                case Enemy.Condition.WOUNDED: sentence = "is badly wounded. Nice blow!"; break;
                case Enemy.Condition.DYING: sentence = "is exhausted. Victory is near!"; break;
                default: sentence = "has been defeated. You are victorious!"; break;
            }
            description = EnemyFought.Name + " " + Locale._(sentence + (plural ? "P" : "S") + "," + (female ? "F" : "M"));
        }

        private List<Interaction> CurrentOptions()
        {
            switch (EnemyFought.CurrentCondition)
            {
                case Enemy.Condition.UNDAMAGED: return Undamaged;
                case Enemy.Condition.SCRATCHED: return Scratched;
                case Enemy.Condition.BLEEDING: return Bleeding;
                case Enemy.Condition.WOUNDED: return Wounded;
                default: return Dying;
            }
        }

        public void UpdateInteractions()
        {
            for (int i = 0; i < SLOTS; i++)
                interactions[i] = null;
            if (EnemyFought.CurrentCondition == Enemy.Condition.DEAD)
            {
                if (striking)
                {
                    interactions[0] = attack;
                    return;
                }
                victory = new Interaction(Locale._("Continue")) { Success = Success, SuccessActions = OnSuccess, ItemId = NodeId };
                interactions[0] = victory;
                return;
            }
            attack = new Interaction(Locale._("Attack")) { Success = this, ItemId = NodeId };
            interactions[0] = attack;
            List<Interaction> options = CurrentOptions();
            for (int i = 0; i < options.Count && i < SLOTS - 2; i++)
                interactions[i + 1] = options[i];
            if (Run != null)
            {
                run = new Interaction(Locale._("Run away")) { Success = Run, SuccessActions = OnRun, ItemId = NodeId };
                interactions[SLOTS - 1] = run;
            }
        }

        protected override void Record(int slot, Interaction chosen)
        {
            if (chosen == attack)
                striking = false;
            if (Store && (chosen == victory || chosen == run))
                FightResults[UUID] = chosen == victory ? WON : RUN;
        }

        public bool IsFightValid()
        {
            striking = EnemyFought.CurrentCondition != Enemy.Condition.DEAD;
            return striking;
        }

        /// <summary>
        /// The damage of one round each way, at least 1. A weapon the enemy is weak to (light
        /// enemies to slashing, armoured to blunt, beasts to piercing) deals half again its damage;
        /// the player's damage reduction is taken from the enemy's.
        /// </summary>
        public void ComputeDamages(Player player, out int playerDamage, out int enemyDamage)
        {
            playerDamage = player.Damage;
            WeaponCategory weapon = player.Weapon == null ? null : player.Weapon.Category;
            if (weapon != null && (EnemyFought.Type == Enemy.Category.LIGHT && weapon.Type == WeaponType.Slash
                || EnemyFought.Type == Enemy.Category.ARMORED && weapon.Type == WeaponType.Blunt
                || EnemyFought.Type == Enemy.Category.BEAST && weapon.Type == WeaponType.Pierce))
                playerDamage = playerDamage * 3 / 2;
            playerDamage = Math.Max(1, playerDamage);
            enemyDamage = Math.Max(1, EnemyFought.Damage - player.DamageReduction);
        }

        public void SetCR(Player player)
        {
            int playerDamage, enemyDamage;
            ComputeDamages(player, out playerDamage, out enemyDamage);
            float roundsToWin = (float)Math.Ceiling((double)EnemyFought.CurrentHP / playerDamage);
            float roundsToLose = (float)Math.Ceiling((double)Math.Max(1, player.CurrentHP) / enemyDamage);
            float ratio = roundsToWin / roundsToLose;
            ChallengeRating = ratio < 0.25f ? 1 : ratio < 0.5f ? 2 : ratio < 1f ? 3 : ratio < 2f ? 4 : 5;
            IsCRSet = true;
        }
    }
}
