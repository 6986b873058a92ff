// Stand-in for GoKit's GoTweenChain: plays its tweens one after the other, then completes.
using System.Collections.Generic;

public class GoTweenChain : AbstractGoTween
{
	readonly List<AbstractGoTween> _items = new List<AbstractGoTween>();
	int _current;

	/// <summary>
	/// Only appending is offered here, while GoKit's chain also has prepend and appendDelay.
	/// </summary>
	public GoTweenChain append(AbstractGoTween tween)
	{
		tween._owner = this;
		_items.Add(tween);
		return this;
	}

	internal override float advance(float dt)
	{
		while (_current < _items.Count)
		{
			AbstractGoTween item = _items[_current];
			if (!item.isDone)
			{
				item._state = State.Running;
				dt = item.advance(dt);
				if (_state != State.Running)
					return 0f;
				if (!item.isDone)
					return 0f;
			}
			_current++;
		}
		finish();
		return dt;
	}

	public override void complete()
	{
		if (isDone)
			return;
		for (; _current < _items.Count; _current++)
			_items[_current].complete();
		finish();
	}
}
