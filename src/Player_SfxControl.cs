/*
 * Restarts the footstep sound on each PlayFootstep call, stopping any playing clip first, but
 * plays it only while the controller is grounded.
 */
using System;
using UnityEngine;

[Serializable]
public class Player_SfxControl : MonoBehaviour {

	public AudioSource footStepsSFX;
	public CharacterController botController;

	public virtual void PlayFootstep ()
	{
		if (footStepsSFX.isPlaying)
			footStepsSFX.Stop();

		if (botController.isGrounded)
			footStepsSFX.Play();
	}
}
