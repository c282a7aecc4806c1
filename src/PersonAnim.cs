using UnityEngine;

/// <summary>
/// Sets the animator parameters of a person. Vehicles have no animator, so every call is skipped
/// while anim is empty.
/// </summary>
public class PersonAnim : MonoBehaviour
{
	public Animator anim;

	public void onStart()
	{
		if (anim == null) return;
		anim.SetTrigger("Start");
	}

	public void onReset()
	{
		if (anim == null) return;
		anim.SetTrigger("Reset");
		anim.SetBool("MidAir", false);
	}

	public void onRaceReady()
	{
		if (anim == null) return;
		anim.SetTrigger("Ready");
	}

	public void onGroundLand()
	{
		if (anim == null) return;
		anim.SetBool("MidAir", false);
	}

	public void SetMidAir()
	{
		if (anim == null) return;
		anim.SetBool("MidAir", true);
	}

	public void SetRunSpeed(float speed)
	{
		if (anim == null) return;
		anim.SetFloat("RunSpeed", speed);
	}

	public void OnWinning()
	{
		if (anim == null) return;
		anim.SetTrigger("Win");
	}
}
