/*
 * Fuzzy state machine that keeps active every state whose activation score is above zero. It
 * enters and exits states as their scores change, and updates each active state every tick.
 */
using System.Collections.Generic;

namespace V2
{
	public class FuSMMachine
	{
		private List<FuSMState> mStateList = new List<FuSMState>();
		private HashSet<FuSMState> mActivateSet = new HashSet<FuSMState>();

		public FuSMMachine()
		{
		}

		/// <summary>
		/// Decisions use the active set as it stood when the call began. New states are entered
		/// first, then dropped states are exited, and only then are all active states updated, in
		/// HashSet order, which is not defined.
		/// </summary>
		public void UpdateMachine(float dt, Context ctx)
		{
			List<FuSMState> tobeEntered = null;
			List<FuSMState> tobeExited = null;

			foreach (var state in this.mStateList)
			{
				bool isActivated = mActivateSet.Contains(state);
				if (state.CalculateActivation(ctx) > 0)
				{
					if (!isActivated)
					{
						(tobeEntered = LazyCreate(tobeEntered)).Add(state);
					}
				}
				else
				{
					if (isActivated)
					{
						(tobeExited = LazyCreate(tobeExited)).Add(state);
					}
				}
			}

			if (tobeEntered != null)
			{
				foreach (var state in tobeEntered)
				{
					state.Enter(ctx);
					mActivateSet.Add(state);
				}
			}

			if (tobeExited != null)
			{
				foreach (var state in tobeExited)
				{
					state.Exit(ctx);
					mActivateSet.Remove(state);
				}
			}

			foreach (var state in mActivateSet)
			{
				state.Update(dt, ctx);
			}
		}

		/// <summary>
		/// A state that scores above zero when it is added is entered at once, not on the next
		/// UpdateMachine.
		/// </summary>
		public void AddState(FuSMState state, Context ctx)
		{
			this.mStateList.Add(state);
			if (state.CalculateActivation(ctx) > 0)
			{
				mActivateSet.Add(state);
				state.Enter(ctx);
			}
		}

		public bool IsActive(FuSMState state)
		{
			return mActivateSet.Contains(state);
		}

		private List<FuSMState> LazyCreate(List<FuSMState> exist)
		{
			return exist == null ? new List<FuSMState>() : exist;
		}
	}
}
