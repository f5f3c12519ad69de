/*
 * Groups actions so they run as one: callers chain Add to collect them, and Compute runs each in
 * insertion order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace MIDALIN.Backend
{
    public sealed class ActionHub : IActable
    {
        private List<IActable> _hub = new List<IActable>();

        public ActionHub()
        {
        }

        public int Count
        {
            get
            {
                return _hub.Count;
            }
        }

        public static ActionHub Empty
        {
            get
            {
                return new ActionHub();
            }
        }

        /// <summary>
        /// Returns this hub so calls can be chained; the same action can be added twice and would
        /// then run twice.
        /// </summary>
        public ActionHub Add(IActable action)
        {
            _hub.Add(action);
            return this;
        }

        /// <summary>
        /// Returns false when the action is absent; otherwise only the first matching entry is
        /// removed.
        /// </summary>
        public bool Remove(IActable action)
        {
            if (!_hub.Contains(action))
                return false;
            _hub.Remove(action);
            return true;
        }

        public void Compute()
        {
            // Execute all the hubbed actions.
            foreach (IActable action in _hub)
                action.Compute();
        }

        /// <summary>
        /// Joins the actions' texts with line breaks and no trailing break; an empty hub gives an
        /// empty string.
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            if (_hub.Count > 0)
            {
                for (int i = 0; i < _hub.Count - 1; i++)
                    result += _hub[i].ToString() + Environment.NewLine;
                result += _hub[_hub.Count - 1].ToString();
            }
			return result;
        }
    }
}
