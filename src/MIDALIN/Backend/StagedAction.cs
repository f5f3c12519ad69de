using System;
using System.Collections.Generic;

namespace MIDALIN.Backend
{
	/// <summary>
	/// A collection of differed actions that are waiting until their time has come to be carried out.
	/// </summary>
	/// <typeparam name="T">Type of action to be staged.</typeparam>
	public class StagedAction<T> : IActable, IActionRevertable where T : IActable, IActionRevertable, ISerializable
	{
		/// <summary>
		/// Wraps an action so that it reverts after a number of turns.
		/// </summary>
		private T _action;
		protected bool _isRevertible;

		public StagedAction(T action, int expiration)
        {
			_action = action;
			_isRevertible = true;
			Expiration = expiration;
		}

		/// <summary>
		/// List of all staged actions waiting to be unstaged to be carried out.
		/// </summary>
		public static List<StagedAction<T>> Stage = new List<StagedAction<T>>();

		/// <summary>
		/// Actions to be carried out after staging the action.
		/// </summary>
		public static Action<T> StagingAction = delegate (T a) { };

		/// <summary>
		/// Actions to be carried out after unstaging the action.
		/// </summary>
		public static Action<T> UnstagedAction = delegate (T a) { };

		/// <summary>
		/// Turns remaining before the action
		/// </summary>
		public int Expiration { get; private set; }

		/// <summary>
		/// Updates all elements of the <c>Stage</c> while removing
		/// any expired elements.
		/// </summary>
		/// <param name="time">Time to substract.</param>
		public static void UpdateStage(int time)
        {
			// Iterates backwards so that RemoveAt does not skip the next element.
			for (int i = Stage.Count - 1; i >= 0; i--)
            {
				Stage[i].Expiration -= time;
				// Expiration starts at 5 and UpdateStage(2) runs three times: 3, then 1, then -1,
				// so the action reverts on the third call.
				if (Stage[i].Expiration <= 0)
                {
					T action = Stage[i]._action;
					// Revert throws unless the wrapped action is Revertible, which leaves the
					// entry on the stage.
					Stage[i].Revert();
					Stage.RemoveAt(i);
					UnstagedAction(action);
				}
			}
		}

		/// <summary>
		/// Registers the action on the stage before running it, so it counts down even if Compute
		/// throws.
		/// </summary>
		public void Compute()
        {
            Stage.Add(this);
            StagingAction(_action);
            _action.Compute();
		}

		public bool Revertible
		{
			get
			{
				return _isRevertible;
			}
			set
			{
				_isRevertible = value;
			}
		}

		public void Revert()
        {
			_action.Revert();
        }

		public override string ToString()
        {
			// Expiration 0 reads as Short, 1 to 4 as Moderate, and anything else as Long-lasting,
			// negatives included.
			return Locale._(_action.ToString()) + Environment.NewLine +
					(Locale._("Condition") + ": " + ((Expiration == 0) ? Locale._("Short") :
					(Expiration > 0 && Expiration < 5 ? Locale._("Moderate") :
					Locale._("Long-lasting"))));
		}

		public string Serialize()
        {
			// The ":" separator follows the wrapped action's own text, and the action's fields
			// contain no colon.
			return _action.Serialize() + ":" + Expiration.ToString();
        }
	}
}
