/*
 * Holds one quest step: a text, an alternative text picked by a check hub, and four option slots,
 * each with its own optional leave, success and failure handlers. Callers fill the slots and
 * register handlers per slot. The interface asks per slot whether an option exists, is available,
 * and what its text and id are, then calls ChooseInteraction. That call decides the option, runs
 * its actions, records the outcome in static dictionaries shared by every situation and option,
 * notifies the handlers, and hands back the next situation.
 */
using System;
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    /// <summary>
    /// A step of a quest: a text and up to four options.
    /// </summary>
    public class Situation : IStorable
    {
        public enum SituationType
        {
            NORMAL, DIRECT, SUCCESS, FAILURE, DIE
        }

        /// <summary>
        /// The option chosen in each stored situation, by its uuid.
        /// </summary>
        public static Dictionary<Guid, int?> SituationResults = new Dictionary<Guid, int?>();

        /// <summary>
        /// Sizes all four per-slot arrays, so valid slots are 0 to 3; any other index makes the
        /// array accesses below throw IndexOutOfRangeException.
        /// </summary>
        public const int SLOTS = 4;

        private string description;
        private string altDescription;
        /// <summary>
        /// False unless SetStore turns it on; only then does Record write the chosen slot under
        /// UUID.
        /// </summary>
        private bool store;
        /// <summary>
        /// A null entry is an empty slot; the methods below that check for null treat it as absent
        /// rather than failing.
        /// </summary>
        protected Interaction[] interactions = new Interaction[SLOTS];
        /// <summary>
        /// Each handler array holds one handler per slot, assigned rather than combined, so
        /// registering again for a slot replaces the previous handler.
        /// </summary>
        private Interaction.LeaveInteraction[] leaveHandlers = new Interaction.LeaveInteraction[SLOTS];
        private Action<Interaction>[] successHandlers = new Action<Interaction>[SLOTS];
        private Action<Interaction>[] failHandlers = new Action<Interaction>[SLOTS];

        public Situation(string description, string altDescription, SituationType type, Guid uuid)
        {
            this.description = description;
            this.altDescription = altDescription;
            State = type;
            UUID = uuid;
            AltDescriptionCheck = new CheckHub();
        }

        /// <summary>
        /// The alternative text equals the main text, so the alternative-description check cannot
        /// change what is shown.
        /// </summary>
        public Situation(string description, SituationType type, Guid uuid) : this(description, description, type, uuid)
        {
        }

        public Situation(string description, Guid uuid) : this(description, SituationType.NORMAL, uuid)
        {
        }

        public int NodeId { get; set; }
        public SituationType State { get; private set; }
        public Guid UUID { get; private set; }
        public bool Store { get { return store; } }
        public CheckHub AltDescriptionCheck { get; private set; }

        /// <summary>
        /// The alternative text when the alternative-description check holds.
        /// </summary>
        public virtual string Description
        {
            // With no checks in the hub the main text is always used, whatever Evaluate would give
            // for an empty hub.
            get { return AltDescriptionCheck.Count > 0 && AltDescriptionCheck.Evaluate() ? altDescription : description; }
        }

        public void SetStore(bool store)
        {
            this.store = store;
        }

        public void SetInteraction(Interaction interaction, int slot)
        {
            interactions[slot] = interaction;
        }

        public bool InteractionExists(int slot)
        {
            return interactions[slot] != null;
        }

        public bool IsInteractionAvailable(int slot)
        {
            Interaction i = interactions[slot];
            // A once-only option drops out after it is chosen, because ChooseInteraction marks it
            // visited; for example Once true and one earlier choice gives false here.
            return i != null && i.PreRequisites.Evaluate() && !(i.Once && i.Visited);
        }

        /// <summary>
        /// The option has prerequisites and they hold.
        /// </summary>
        public bool IsInteractionHoldingOnAnyPreReq(int slot)
        {
            Interaction i = interactions[slot];
            // Count > 0 separates an option with satisfied prerequisites from one that simply has
            // none.
            return i != null && i.PreRequisites.Count > 0 && i.PreRequisites.Evaluate();
        }

        public string GetInteractionDescription(int slot)
        {
            return interactions[slot] == null ? string.Empty : interactions[slot].Description;
        }

        public CheckDifficulty.DifficultyType GetInteractionDifficulty(int slot)
        {
            // Needs a filled slot, since it reads the option's checks directly.
            return interactions[slot].Checks.Difficulty;
        }

        public int GetInteractionId(int slot)
        {
            // -1 marks an empty slot.
            return interactions[slot] == null ? -1 : interactions[slot].ItemId;
        }

        public void OnInteractionLeave(int slot, Interaction.LeaveInteraction handler)
        {
            leaveHandlers[slot] = handler;
        }

        public void OnInteractionSuccess(int slot, Action<Interaction> handler)
        {
            successHandlers[slot] = handler;
        }

        public void OnInteractionFail(int slot, Action<Interaction> handler)
        {
            failHandlers[slot] = handler;
        }

        /// <summary>
        /// Takes the option: its checks decide, its actions run, the results are recorded, the
        /// registered handlers are told (success and failure only for an option with checks), and
        /// the situation it leads to is returned.
        /// </summary>
        public virtual Situation ChooseInteraction(int slot)
        {
            Interaction chosen = interactions[slot];
            // This single evaluation drives the actions, the stored result, the handlers and the
            // returned situation alike.
            bool success = chosen.Checks.Evaluate();
            if (success)
                chosen.SuccessActions.Compute();
            else
                chosen.FailActions.Compute();

            // An option is stored only when its Uuid is not Guid.Empty; a later choice overwrites
            // its earlier result.
            if (chosen.Store)
                Interaction.InteractionResults[chosen.Uuid] = success ? Interaction.Result.SUCCESS : Interaction.Result.FAILURE;
            Record(slot, chosen);

            // The leave handler runs on every choice, with the outcome passed along.
            if (leaveHandlers[slot] != null)
                leaveHandlers[slot](chosen, success);
            // For an option without checks, the success and failure handlers are skipped, though
            // success still decides actions and the next situation.
            if (chosen.Checks.Count > 0 && success && successHandlers[slot] != null)
                successHandlers[slot](chosen);
            if (chosen.Checks.Count > 0 && !success && failHandlers[slot] != null)
                failHandlers[slot](chosen);

            // Marked after the handlers run, so they still see the option as unvisited on its
            // first choice.
            if (chosen.Once)
                chosen.Visit();
            // Gives null when the chosen branch's situation was never set.
            return success ? chosen.Success : chosen.Fail;
        }

        protected virtual void Record(int slot, Interaction chosen)
        {
            // Overwrites any earlier entry, so only the most recently chosen slot is kept for this
            // situation.
            if (store)
                SituationResults[UUID] = slot;
        }
    }
}
