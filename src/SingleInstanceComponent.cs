using UnityEngine;

//*NOTE THIS CLASS IS FOR PRIVATE USE ONLY
public class SingleInstanceComponent<T> : MonoBehaviour where T : Component
{
	static private T _current;

	/// <summary>
	/// Returns the most recently awoken instance, or null before any Awake has run.
	/// </summary>
	public static T Get()
	{
		return _current;
	}

	// Use this for initialization
	public virtual void Awake () 
	{
		// A later instance replaces an earlier one. If this is not a T, the result is null.
		_current = this as T;
	}
}
