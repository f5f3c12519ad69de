using System;
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    /// <summary>
    /// An option of a situation: its checks decide between success and failure, each with its
    /// actions and the situation it leads to.
    /// </summary>
    public class Interaction : IStorable, IVisitable
    {
        public delegate void LeaveInteraction(Interaction interaction, bool success);

        /// <summary>
        /// 0 means no result, so the values start at 1.
        /// </summary>
        public enum Result
        {
            SUCCESS = 1, FAILURE = 2
        }

        /// <summary>
        /// The results of the stored options, by their uuid.
        /// </summary>
        public static Dictionary<Guid, Result?> InteractionResults = new Dictionary<Guid, Result?>();

        public Interaction(string description)
        {
            Description = description;
            PreRequisites = new CheckHub();
            Checks = new CheckHub();
            SuccessActions = new ActionHub();
            FailActions = new ActionHub();
            SuccAnimation = EnumManager.Get("Animation");
            FailAnimation = EnumManager.Get("Animation");
        }

        /// <summary>
        /// The "Continue" option of owner, leading to next.
        /// </summary>
        public static Interaction DefaultInteraction(Situation next, Situation owner)
        {
            return new Interaction(Locale._("Continue")) { Success = next, ItemId = owner.NodeId };
        }

        public string Description { get; private set; }
        public int ItemId { get; set; }
        public Guid Uuid { get; set; }
        public bool Once { get; set; }
        public CheckHub PreRequisites { get; private set; }
        public CheckHub Checks { get; private set; }
        public ActionHub SuccessActions { get; set; }
        public ActionHub FailActions { get; set; }
        public Situation Success { get; set; }
        public Situation Fail { get; set; }
        public CustomEnum SuccAnimation { get; private set; }
        public CustomEnum FailAnimation { get; private set; }

        public bool Store { get { return Uuid != Guid.Empty; } }

        Guid IStorable.UUID { get { return Uuid; } }

        /// <summary>
        /// A once-only option that has been taken.
        /// </summary>
        public bool Visited { get; private set; }

        public IVisitable Visit()
        {
            Visited = true;
            return this;
        }
    }
}
