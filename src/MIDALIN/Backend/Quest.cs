using System;
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    /// <summary>
    /// A quest of the board. ShallowParse makes it from the quest block alone; Build gives the same
    /// quest its situations to play.
    /// </summary>
    public class Quest
    {
        /// <summary>
        /// Saved as its int value, so the order must stay.
        /// </summary>
        public enum State
        {
            UNTAKEN, SUCCEEDED, FAILED, MISSED
        }

        private Dictionary<int, string> localizableTexts = new Dictionary<int, string>();

        public Quest(string title, Guid uuid, string description, string rewardDescription, int location, int time, int duration,
            int giver, int mode, int type, int urgency, int difficulty)
        {
            Title = title;
            UUID = uuid;
            Description = description;
            RewardDescription = rewardDescription;
            Location = Selected("Location", location);
            Time = Selected("Time", time);
            Duration = duration;
            Giver = Selected("Giver", giver);
            Type = Selected("Type", type);
            Urgency = Selected("Urgency", urgency);
            Difficulty = Selected("Difficulty", difficulty);
            PreRequisites = new CheckHub();
            Reward = new ActionHub();
            SuccessActions = new ActionHub();
            FailActions = new ActionHub();
            MissActions = new ActionHub();
        }

        private static CustomEnum Selected(string enumeration, int value)
        {
            CustomEnum e = EnumManager.Get(enumeration);
            e.SelectedValue = value;
            return e;
        }

        public string Title { get; private set; }
        public Guid UUID { get; private set; }
        public string Description { get; private set; }
        public string RewardDescription { get; private set; }
        public int Duration { get; private set; }
        public CustomEnum Location { get; private set; }
        public CustomEnum Time { get; private set; }
        public CustomEnum Giver { get; private set; }
        public CustomEnum Type { get; private set; }
        public CustomEnum Urgency { get; private set; }
        public CustomEnum Difficulty { get; private set; }

        public CheckHub PreRequisites { get; private set; }
        /// <summary>
        /// Shown on the scroll and given on success, with the success actions.
        /// </summary>
        public ActionHub Reward { get; private set; }
        public ActionHub SuccessActions { get; private set; }
        public ActionHub FailActions { get; private set; }
        public ActionHub MissActions { get; private set; }

        public State CurrentState { get; set; }
        /// <summary>
        /// The day the quest was put on the board.
        /// </summary>
        public int? SpawnDay { get; set; }
        public string ResultMessage { get; private set; }
        public Situation FirstSituation { get; private set; }

        public bool IsAvailable()
        {
            return CurrentState == State.UNTAKEN && PreRequisites.Evaluate();
        }

        public Quest Build(IQuestBuilder builder)
        {
            FirstSituation = builder.Build(UUID);
            return this;
        }

        public void Start()
        {
            ResultMessage = string.Empty;
        }

        public void DoSuccess(string message)
        {
            CurrentState = State.SUCCEEDED;
            ResultMessage = message;
            Reward.Compute();
            SuccessActions.Compute();
        }

        public void DoFail(string message)
        {
            CurrentState = State.FAILED;
            ResultMessage = message;
            FailActions.Compute();
        }

        public void DoDie(string message)
        {
            CurrentState = State.FAILED;
            ResultMessage = message;
        }

        public void ResetStatus()
        {
            CurrentState = State.UNTAKEN;
            SpawnDay = null;
        }

        /// <summary>
        /// The texts of the .jax file: under nodeId * 10 the node's text, under nodeId * 10 + 1 its
        /// alternative.
        /// </summary>
        public void SetLocalizableTexts(Dictionary<int, string> texts)
        {
            localizableTexts = texts;
        }

        public string GetLocalizableText(int nodeId, int index)
        {
            string text;
            return localizableTexts.TryGetValue(nodeId * 10 + index, out text) ? text : string.Empty;
        }

        /// <summary>
        /// Lets go of the situations once the quest has been played.
        /// </summary>
        public void Dispose()
        {
            FirstSituation = null;
        }
    }
}
