using UnityEngine;

public class TroopActorRoleInfo : MonoBehaviour
{
	public Animator animator;
	
	/// <summary>
	/// chaiji body.
	/// </summary>
	public SpriteRenderer[] bodyRenders;
}
