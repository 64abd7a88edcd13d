using System;

namespace com.norvira.gop_tt.client.game.state
{
	/// <summary>
	/// The game's run states, one at a time: set nextState, then Done() ends the current state and starts a new
	/// instance of nextState (nothing starts when it is null).
	/// </summary>
	public abstract class RunState
	{
		public static Type nextState;
		public static RunState current { get; private set; }

		public static void Done()
		{
			RunState ending = current;
			current = null;
			if (ending != null)
				ending.End();
			if (nextState == null)
				return;
			Type type = nextState;
			nextState = null;
			current = (RunState)Activator.CreateInstance(type);
			current.Begin();
		}

		protected virtual void Begin()
		{
		}

		protected virtual void End()
		{
		}
	}
}
