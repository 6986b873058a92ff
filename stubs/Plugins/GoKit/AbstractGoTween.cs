// Stand-in for GoKit's AbstractGoTween: the play state shared by tweens and chains, their
// complete and iteration handlers, and a coroutine that waits for the end.
using System;
using System.Collections;

public abstract class AbstractGoTween
{
	internal enum State { Paused, Running, Complete, Destroyed }

	internal State _state = State.Paused;
	// The chain that drives this tween, or null when Go drives it.
	internal GoTweenChain _owner;

	protected Action<AbstractGoTween> _onComplete;
	protected Action<AbstractGoTween> _onIterationEnd;

	// True while a ping-pong tween plays its backward iteration.
	public bool isLoopingBackOnPingPong { get; protected set; }

	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		_onComplete = onComplete;
		return this;
	}

	// Runs (or resumes) the tween; one that Go does not hold yet is handed to Go.
	public void play()
	{
		if (_state == State.Complete || _state == State.Destroyed)
			return;
		if (_owner == null && !Go.holds(this))
			Go.addTween(this);
		else
			_state = State.Running;
	}

	public void pause()
	{
		if (_state == State.Running)
			_state = State.Paused;
	}

	// Jumps to the end state and runs the complete handler.
	public abstract void complete();

	// Yields until the tween has completed or was removed.
	public IEnumerator waitForCompletion()
	{
		while (_state != State.Complete && _state != State.Destroyed)
			yield return null;
	}

	// Plays dt seconds; returns the seconds left over when it completed within them.
	internal abstract float advance(float dt);

	protected void finish()
	{
		_state = State.Complete;
		if (_onComplete != null)
			_onComplete(this);
	}

	internal bool isDone { get { return _state == State.Complete || _state == State.Destroyed; } }
}
