/*
 * Pins the object to the z = 0 plane by clearing its z position on every physics step.
 */
using System;
using UnityEngine;

[Serializable]
public class RagdollControl : MonoBehaviour {

	public Transform robot_3Dmodel;


	GameObject Global;
	Common commonScript;
	
	public virtual void Start ()
	{
		
	}

	public virtual void FixedUpdate ()
	{
		Vector3 position = transform.position;
		position.z = 0;
		transform.position = position;
	}
}
