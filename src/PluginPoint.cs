/*
 * Charges an energy counter while a bot is plugged in and opens the exit once the target is
 * reached. Use adds one frame's worth of charge per call, so it advances at 15 units per second
 * only when started every frame. StopUsing rearms the half-second delay that comes before the
 * first charge of each session. The finished branch tweens the door up, grows the light from the
 * zero height Start gave it, and then blinks the counter.
 */
using System;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

[Serializable]
public class PluginPoint : MonoBehaviour {

	public float neededEnergy;
	public TextMesh numbers;
	public GameObject exitDoor, exitLight;
	public ParticleSystem exitParticles;


	float currentEnergy;
	Transform energyBar;
	bool isFirstUse, isCompleted;
	float tmpValue;
	GameObject Global;
	Common common_script;
	PlayerControl botScript;
	
	public virtual void Start ()
	{
		Global = GameObject.Find("Global");
		common_script = (Common)Global.GetComponent(typeof(Common));
		currentEnergy = 0;
		isFirstUse = true;
		isCompleted = false;

		numbers.text = "000 / " + neededEnergy;
		Vector3 lightScale = exitLight.transform.localScale;
		lightScale.y = 0;
		exitLight.transform.localScale = lightScale;
		exitLight.SetActive(false);
	}

	public virtual IEnumerator Use (GameObject pluggedBot)
	{
		botScript = (PlayerControl)pluggedBot.GetComponent(typeof(PlayerControl));
		
		if (botScript.IsReallyPluggedIn()){
			if (currentEnergy < neededEnergy) {
				if (isFirstUse) {
					yield return new WaitForSeconds(0.5f);
					isFirstUse = false;
				}
				
				currentEnergy += 15 * Time.deltaTime;
				
				if (currentEnergy > neededEnergy)
					currentEnergy = neededEnergy;
				
				// Rounding up and padding to three digits: a charge of 7.2 becomes 8 and shows as
				// "008 / " followed by neededEnergy.
				tmpValue =Mathf.Ceil(currentEnergy);
				numbers.text = tmpValue.ToString() + " / " + neededEnergy;
				if (tmpValue < 100)
					numbers.text = "0" + tmpValue.ToString() + " / " + neededEnergy;
				if (tmpValue < 10)
					numbers.text = "00" + tmpValue.ToString() + " / " + neededEnergy;
			
				botScript.PluggedIn();
			}
			else {
				// isCompleted keeps the tweens, the sound and InvokeRepeating from starting again
				// on later calls.
				if (!isCompleted) {
					isCompleted = true;
					HOTween.To(exitDoor.transform, 1.5f, new TweenParms().Prop("localPosition", new Vector3(exitDoor.transform.localPosition.x, 2.6f, exitDoor.transform.localPosition.z)).Ease(EaseType.EaseOutQuint));
					exitLight.SetActive(true);
					HOTween.To(exitLight.transform, 1.5f, new TweenParms().Prop("localScale", new Vector3(exitLight.transform.localScale.x, 1f, exitLight.transform.localScale.z)).Ease(EaseType.EaseOutQuint));
					if (!exitLight.audio.isPlaying)
						exitLight.audio.Play();
					if (!exitParticles.isPlaying)
						exitParticles.Play();
					InvokeRepeating("BlinkText", 0, 0.5f);
				}
			}
		}
	}

	public virtual void StopUsing ()
	{
		isFirstUse = true;
	}

	public virtual void BlinkText ()
	{
		if (numbers.gameObject.activeSelf)
			numbers.gameObject.SetActive(false);
		else
			numbers.gameObject.SetActive(true);
	}
}
