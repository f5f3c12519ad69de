using System;
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    /// <summary>
    /// Describes a collection of checks to be hubbed together with an OR relationship.
    /// </summary>
    public sealed class CheckHub : ICheckable
    {
        /// <summary>
        /// A CheckHub starts at NONE, so the first added check always sets its difficulty.
        /// </summary>
        private List<ICheckable> _hub = new List<ICheckable>();
        private CheckDifficulty _difficulty = new CheckDifficulty(CheckDifficulty.DifficultyType.NONE);

        /// <summary>
        /// Creates a new instance of a <c> CheckHub</c> object.
        /// </summary>
        public CheckHub()
        {
        }

        /// <summary>
        /// Size of the current collection.
        /// </summary>
        public int Count { get { return _hub.Count; } }

        /// <summary>
        /// New empty collection.
        /// </summary>
        public static CheckHub Empty { get { return new CheckHub(); } }

        /// <summary>
        /// Adds a check to the current collection that is expected to hub with an OR relationship.
        /// </summary>
        /// <param name="check">Check to be hubbed.</param>
        /// <returns>Current instance of <c>CheckHub</c> object.</returns>
        public CheckHub Or(ICheckable check)
        {
            _hub.Add(check);
            // Keeps the easiest difficulty among the checks, since any one of them passing is
            // enough. Remove does not recompute it.
            if ((int)check.Difficulty < (int)Difficulty
                || Difficulty == CheckDifficulty.DifficultyType.NONE)
                _difficulty = new CheckDifficulty(check.Difficulty);
            return this;
        }

        /// <summary>
        /// Removes the check from the collection if it already exists.
        /// </summary>
        /// <param name="check">Check to be removed.</param>
        /// <returns><c>true</c> if item is successfully removed, <c>false</c> otherwise.</returns>
        public bool Remove(ICheckable check)
        {
            if (!_hub.Contains(check))
                return false;
            _hub.Remove(check);
            return true;
        }

        /// <summary>
        /// Evaluates all the checks that are hubbed together with this operation.
        /// 
        /// If the collection is empty, this is always <c>true</c>.
        /// If there are any <c>true</c> value from any check in the transaction, 
        /// then the result is <c>true</c>. Otherwise, the result would be <c>false</c>.
        /// </summary>
        /// <returns><c>true</c> if any check evalutates true, <c>false</c> otherwise.</returns>
        public bool Evaluate()
        {
            // An empty OR hub passes, not fails.
            if (_hub.Count == 0)
                return true;

            foreach (ICheckable check in _hub)
            {
                // Stops at the first passing check, so later checks are not evaluated.
                if (check.Evaluate())
                    return true;
            }
            return false;
        }

        public override string ToString()
        {
            string result = string.Empty;
            if (_hub.Count > 0)
            {
                for (int i = 0; i < _hub.Count - 1; i++)
                    result += _hub[i].ToString() + " OR ";
                result += _hub[_hub.Count - 1].ToString();
            }
			return result;
        }

        public CheckDifficulty.DifficultyType Difficulty
        {
            get
            {
                return _difficulty.Difficulty;
            }
            // The setter ignores assignments; difficulty comes only from Or.
            set { }
        }

        /// <summary>
        /// Describes a collection of checks to be hubbed together with a NOT relationship.
        /// </summary>
        public sealed class NotHub : ICheckable
        {
            private List<ICheckable> _hub = new List<ICheckable>();
            /// <summary>
            /// Difficulty stays NONE because Insert never updates it.
            /// </summary>
            private CheckDifficulty _difficulty = new CheckDifficulty(CheckDifficulty.DifficultyType.NONE);

            /// <summary>
            /// Adds a check to the current collection that is expected to hub with a NOT relationship.
            /// </summary>
            /// <param name="check">Check to be hubbed.</param>
            /// <returns>Current instance of <c>NotHub</c> object.</returns>
            public CheckHub.NotHub Insert(ICheckable check)
            {
                _hub.Add(check);
                return this;
            }

            /// <summary>
            /// Removes the check from the collection if it already exists.
            /// </summary>
            /// <param name="check">Check to be removed.</param>
            /// <returns><c>true</c> if item is successfully removed, <c>false</c> otherwise.</returns>
            public bool Remove(ICheckable check)
            {
                if (!_hub.Contains(check))
                    return false;
                _hub.Remove(check);
                return true;
            }

            /// <summary>
            /// Evaluates all the checks that are hubbed together with this operation.
            /// 
            /// If the collection is empty, this is always <c>true</c>.
            /// If there are any <c>true</c> value from any check in the transaction, 
            /// then the result is <c>false</c>. Otherwise, the result would be <c>true</c>.
            /// </summary>
            /// <returns></returns>
            public bool Evaluate()
            {
                // Passes when empty, and when every check fails; it is a NOR over all checks.
                if (_hub.Count == 0)
                    return true;

                foreach (ICheckable check in _hub)
                {
                    if (check.Evaluate())
                        return false;
                }
                return true;
            }

            public override string ToString()
            {
                string result = "NOT: ";
                if (_hub.Count > 0)
                {
                    for (int i = 0; i < _hub.Count - 1; i++)
                        result += _hub[i].ToString() + ", ";
                    result += _hub[_hub.Count - 1].ToString();
                }
				return result;
            }

            public CheckDifficulty.DifficultyType Difficulty
            {
                get
                {
                    return _difficulty.Difficulty;
                }
                set { }
            }
        }
        /// <summary>
        /// Describes a collection of checks to be hubbed together with an ANYHOLD
        /// relationship. This relationship holds true if a given number of conditions
        /// are true.
        /// </summary>
        public sealed class AnyHub : ICheckable
        {
            private int minimumHolding;
            private List<ICheckable> _hub = new List<ICheckable>();
            private CheckDifficulty _difficulty = new CheckDifficulty(CheckDifficulty.DifficultyType.NONE);

            /// <summary>
            /// Creates an instance of <c>AnyHub</c> with the minimum number of conditions
            /// that need to hold as an argument.
            /// </summary>
            /// <param name="minimumHolding">Minimum number of conditions that
            /// need to hold in order for the relationship to hold.</param>
            public AnyHub(int minimumHolding)
            {
                // Negative minimums are clamped to 0.
                if (minimumHolding < 0)
                    minimumHolding = 0;
                this.minimumHolding = minimumHolding;
            }

            /// <summary>
            /// The current number of conditions in the <c> AnyHub</c> collection.
            /// </summary>
            public int Count { get { return _hub.Count; } }

            /// <summary>
            /// Adds a check to the current collection that is expected to hub with an ANYHOLD relationship.
            /// </summary>
            /// <param name="check">Check to be hubbed.</param>
            /// <returns>Current instance of <c>AnyHub</c> object.</returns>
            public CheckHub.AnyHub Insert(ICheckable check)
            {
                _hub.Add(check);
                // Keeps the hardest difficulty among the checks. Remove does not recompute it.
                if ((int)check.Difficulty > (int)Difficulty)
                    _difficulty = new CheckDifficulty(check.Difficulty);
                return this;
            }

            /// <summary>
            /// Removes the check from the collection if it already exists.
            /// </summary>
            /// <param name="check">Check to be removed.</param>
            /// <returns><c>true</c> if item is successfully removed, <c>false</c> otherwise.</returns>
            public bool Remove(ICheckable check)
            {
                if (!_hub.Contains(check))
                    return false;
                _hub.Remove(check);
                return true;
            }

            /// <summary>
            /// Evaluates if all of the checks that are hubbed together to this object
            /// hold true given the conditions.
            ///
            /// If the collection is empty or the number of conditions needed to hold
            /// is larger than the amount of conditions present, then the object
            /// holds true.
            /// </summary>
            /// <returns>Whether the outcome of the operation is <c>true</c> or <c>false</c></returns>
            public bool Evaluate()
            {
                // Passes when empty, or when more checks are required than exist; for example,
                // ANY(3) over two checks is true.
                if (_hub.Count == 0 || minimumHolding > _hub.Count)
                    return true;

                // A minimum of 0 with a non-empty list always fails.
                if (minimumHolding == 0)
                    return false;

                int tally = 0;
                foreach(ICheckable check in _hub)
                {
                    if (check.Evaluate()) tally++;
                    // Returns as soon as the tally reaches the minimum, so later checks are
                    // skipped.
                    if (tally >= minimumHolding)
                        return true;
                }
                return false;
            }

            public override string ToString()
            {
                string result = "ANY(" + minimumHolding + "): ";
                if (_hub.Count > 0)
                {
                    for (int i = 0; i < _hub.Count - 1; i++)
                        result += _hub[i].ToString() + ", ";
                    result += _hub[_hub.Count - 1].ToString();
                }
				return result;
            }

            public CheckDifficulty.DifficultyType Difficulty
            {
                get
                {
                    return _difficulty.Difficulty;
                }
                set { }
            }
        }
        /// <summary>
        /// Describes a collection of checks to be hubbed together with an AND relationship.
        /// </summary>
        public sealed class AndHub : ICheckable
        {
            private List<ICheckable> _hub = new List<ICheckable>();
            private CheckDifficulty _difficulty = new CheckDifficulty(CheckDifficulty.DifficultyType.NONE);

            public AndHub()
            {
            }

            /// <summary>
            /// Size of the current collection.
            /// </summary>
            public int Count { get { return _hub.Count; } }

            /// <summary>
            /// New empty collection.
            /// </summary>
            public static CheckHub.AndHub Empty { get { return new CheckHub.AndHub(); } }

            /// <summary>
            /// Adds a check to the current collection that is expected to be
            /// hubbed with an AND relationship.
            /// </summary>
            /// <param name="check">Check to be hubbed.</param>
            /// <returns>Current instance of <c>AndHub</c> object.</returns>
            public CheckHub.AndHub And(ICheckable check)
            {
                _hub.Add(check);
                // Keeps the hardest difficulty, since every check must pass. Remove does not
                // recompute it.
                if ((int)check.Difficulty > (int)Difficulty)
                    _difficulty = new CheckDifficulty(check.Difficulty);
                return this;
            }

            /// <summary>
            /// Removes the check from the collection if it already exists.
            /// </summary>
            /// <param name="check">Check to be removed.</param>
            /// <returns><c>true</c> if item is successfully removed, <c>false</c> otherwise.</returns>
            public bool Remove(ICheckable check)
            {
                if (!_hub.Contains(check))
                    return false;
                _hub.Remove(check);
                return true;
            }

            /// <summary>
            /// Evaluates all the checks that are hubbed together with this operation.
            /// 
            /// If the collection is empty, this is always <c>true</c>.
            /// If all checks in the transaction are <c>true</c>, the result is
            /// <c>true</c>; otherwise, the result would be <c>false</c>.
            /// </summary>
            /// <returns></returns>
            public bool Evaluate()
            {
                // An empty AND hub passes.
                if (_hub.Count == 0)
                    return true;

                foreach (ICheckable check in _hub)
                {
                    // Stops at the first failing check.
                    if (!check.Evaluate())
                        return false;
                }
                return true;
            }

            public override string ToString()
            {
				string result = string.Empty;
				if (_hub.Count > 0)
				{
					for (int i = 0; i < _hub.Count - 1; i++)
						result += _hub[i].ToString() + " AND ";
					result += _hub[_hub.Count - 1].ToString();
				}
				return result;
            }

            public CheckDifficulty.DifficultyType Difficulty
            {
                get
                {
                    return _difficulty.Difficulty;
                }
                set { }
            }
        }
    }
}
