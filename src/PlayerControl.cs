/*
 * Tracks the plugin point whose trigger the bot is inside, and shows the plug_B part only after
 * PluggedIn. Each FixedUpdate starts that point's Use coroutine. Leaving its trigger calls
 * StopUsing, forgets the point and hides the plug again. Start must run first, since it finds
 * plug_B.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerControl : MonoBehaviour {

	public Transform player_3Dmodel;


	Transform plug_B;
	PluginPoint pluginPoint;

	public virtual void Start ()
	{
		plug_B = player_3Dmodel.Find("plug_B");
		plug_B.renderer.enabled = false;
	}

	public virtual void FixedUpdate ()
	{
		// While the bot stands at a plugin point, the point is used once every physics step.
		if (pluginPoint != null)
			StartCoroutine(pluginPoint.Use(gameObject));
	}

	public virtual void OnTriggerEnter (Collider other)
	{
		// Triggers without a PluginPoint leave the stored point as it is.
		PluginPoint point = (PluginPoint)other.GetComponent(typeof(PluginPoint));
		if (point != null)
			pluginPoint = point;
	}

	public virtual void OnTriggerExit (Collider other)
	{
		if (pluginPoint != null && other.gameObject == pluginPoint.gameObject) {
			pluginPoint.StopUsing();
			pluginPoint = null;
			plug_B.renderer.enabled = false;
		}
	}

	public virtual bool IsReallyPluggedIn ()
	{
		return pluginPoint != null;
	}

	public virtual void PluggedIn ()
	{
		plug_B.renderer.enabled = true;
	}
}
