/*
 * Base for controllers that toggle the battle UI. The owner must assign canTrigger and doTrigger
 * before calling Init.
 */
using System;

public abstract class BattleUIController
{
	public System.Action doTrigger;
	public System.Func<bool> canTrigger;

	public abstract bool IsShow { get; }
	
	public abstract void Init();
	
	public abstract void Destroy();
}
