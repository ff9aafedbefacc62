/*
 * Drives a character controller that falls under weighted gravity and switches the model between
 * freeFall, jumpLand and idle animations. FixedUpdate first updates the vertical speed in
 * Apply_gravity and then moves the controller. isFalling is set when the speed first turns
 * downward in the air and cleared by a hit from below, and it gates both the grounded branch and
 * the idle crossfade.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerControl_MainMenu : MonoBehaviour {

	public Transform player_3Dmodel;
	public float player_weight = 2;


	GameObject cam;
	Vector3 moving_direction;
	float gravity;
	CharacterController player;
	Transform plug_A, plug_B;
	bool isFalling;

	public virtual void Start ()
	{
		cam = GameObject.Find("Camera");
		plug_A = player_3Dmodel.Find("plug_A");
		plug_B = player_3Dmodel.Find("plug_B");
		plug_B.renderer.enabled = false;
		gravity = -20;
		player = (CharacterController)GetComponent(typeof(CharacterController));
		isFalling = false;
	}

	public virtual void Update ()
	{
		// Idle waits until jumpLand has blended down to zero weight, so the landing clip finishes
		// before idle takes over.
		if (!isFalling && player_3Dmodel.animation["jumpLand"].weight == 0)
			player_3Dmodel.animation.CrossFade("idle", 0.5f * Time.deltaTime);
	}
	
	public virtual void FixedUpdate ()
	{
		this.Apply_gravity();
		player.Move(moving_direction * Time.deltaTime);
	}

	public virtual void Apply_gravity ()
	{
		if(!player.isGrounded) {
			// With player_weight 2 and a 0.02 s step, the vertical speed drops by 0.8 each step.
			moving_direction.y = moving_direction.y + player_weight*gravity * Time.deltaTime;
			
			if (moving_direction.y < 0 && !isFalling) {
				player_3Dmodel.animation.CrossFade("freeFall", 10.5f * Time.deltaTime);
				isFalling = true;
			}
		}
		else {
			if (!isFalling) {
				if (moving_direction.y < -player_weight)
					moving_direction.y = moving_direction.y * 0.9f;
				else
					moving_direction.y = -player_weight;
			}
		}
	}

	public virtual void OnControllerColliderHit (ControllerColliderHit hit)
	{
		bool isBelow = hit.normal.y > 0;

		if (isBelow && isFalling) {
			player_3Dmodel.animation.Play("jumpLand",PlayMode.StopAll);
			player_3Dmodel.animation.Blend("jumpLand",0,0.25f);
			isFalling = false;
		}
	}

}
