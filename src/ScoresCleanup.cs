/*
 * Walks through every level id in turn, asks the score server for the three lowest scores for
 * each, and logs the player names and scores it gets back. Start begins the chain, and each
 * CleanupScores run calls Next when its request ends, so requests go one at a time. Next stops
 * after the last id, which makes 56 requests in all. DeletePlayer posts a single username to the
 * server's delete endpoint and logs only on success.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class ScoresCleanup : MonoBehaviour {

	private int numPlayers, levelNumber;
	private string[] bestScores;

	public ScoresCleanup ()
	{
		numPlayers = 1;
		levelNumber = 1;
	}

	public virtual void Start ()
	{
		// The level id joins numPlayers and levelNumber as text, so the first request is "11".
		StartCoroutine(CleanupScores(numPlayers.ToString() + levelNumber.ToString()));
	}


	public virtual IEnumerator CleanupScores (string level)
	{
		string url = "https://www.scoreoid.com/api/getScores";
		
		WWWForm form = new WWWForm();
		form.AddField("api_key", "YOUR_SCOREOID_API_KEY");
		form.AddField("game_id", "YOUR_SCOREOID_GAME_ID");
		form.AddField("response", "json");
		form.AddField("order_by", "score, date");
		form.AddField("order", "asc");
		// Ascending order with a limit of 3 returns the lowest scores, with ties broken by date.
		form.AddField("limit", "3");
		form.AddField("difficulty", level);
		
		WWW www = new WWW(url, form);
		
		yield return www;

		if (www.error == null) {
			var J = SimpleJSON.JSON.Parse(www.text);
		
			Debug.Log("Level " + level);
			// Each of the first three entries is logged only if present, and quotes are stripped
			// from its name and score.
			if (J[0] != null)
				Debug.Log("      1- " + J[0]["Player"]["first_name"].ToString().Replace("\"", string.Empty) + "[" + J[0]["Score"]["score"].ToString().Replace("\"", string.Empty) + "]");
			if (J[1] != null)
				Debug.Log("      2- " + J[1]["Player"]["first_name"].ToString().Replace("\"", string.Empty) + "[" + J[1]["Score"]["score"].ToString().Replace("\"", string.Empty) + "]");
			if (J[2] != null)
				Debug.Log("      3- " + J[2]["Player"]["first_name"].ToString().Replace("\"", string.Empty) + "[" + J[2]["Score"]["score"].ToString().Replace("\"", string.Empty) + "]");
		}
		else {
			Debug.Log("WWW Error: " + www.error);
		}

		// Next runs whether or not the request failed, so one error does not stop the walk.
		Next();
	}


	public virtual void Next ()
	{
		// levelNumber counts from 1 to 28, then numPlayers moves to 2 and levelNumber restarts at 1: "128" is followed by "21", and the walk ends after "228".
		if (levelNumber != 28) levelNumber++;
		else if (numPlayers != 2) {
			levelNumber = 1;
			numPlayers = 2;
		}
		else return;
		
		StartCoroutine(CleanupScores(numPlayers.ToString() + levelNumber.ToString()));
	}
	
	public virtual IEnumerator DeletePlayer (string uname)
	{
		string url = "https://api.scoreoid.com/v1/deletePlayer";
		
		WWWForm form = new WWWForm();
		form.AddField("api_key", "YOUR_SCOREOID_API_KEY");
		form.AddField("game_id", "YOUR_SCOREOID_GAME_ID");
		form.AddField("response", "json");
		form.AddField("username", uname);
		
		WWW www = new WWW(url, form);
		
		yield return www;
		
		if (www.error == null){
			Debug.Log("Player (" + uname + ") successfully deleted from SCOREOID server");
		}
	}
}
