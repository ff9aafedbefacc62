using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class ScoresManager : MonoBehaviour {

	/// <summary>
	/// Sends each score kept offline ("Level_XX_offlineScoreNP") to the scores server; a sent score is
	/// forgotten, one that could not be sent stays for the next try.
	/// </summary>
	public static IEnumerator CheckOfflineData (bool verbose)
	{
		for (int level = 1; level <= 28; level++) {
			for (int players = 1; players <= 2; players++) {
				string key = "Level_" + level.ToString("00") + "_offlineScore" + players + "P";
				if (!PlayerPrefs.HasKey(key))
					continue;

				string userName = PlayerPrefs.GetString("Level_" + level.ToString("00") + "_bestScoreName" + players + "P", "YOU");
				int score = PlayerPrefs.GetInt(key);

				WWWForm form = new WWWForm();
				form.AddField("api_key", "YOUR_SCOREOID_API_KEY");
				form.AddField("game_id", "YOUR_SCOREOID_GAME_ID");
				form.AddField("response", "json");
				form.AddField("username", userName);
				form.AddField("score", score);
				// The difficulty joins the number of players and the level as text, as the top scores ask for it.
				form.AddField("difficulty", players.ToString() + level.ToString());

				WWW www = new WWW("https://api.scoreoid.com/v1/createScore", form);

				yield return www;

				if (www.error == null) {
					PlayerPrefs.DeleteKey(key);
					PlayerPrefs.Save();
					if (verbose)
						Debug.Log("Offline score sent: level " + level + ", " + players + "P, " + userName + " [" + score + "]");
				}
			}
		}
	}
}
