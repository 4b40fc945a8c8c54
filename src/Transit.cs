/*
 * At scene start, sends the game on to a level stored in PlayerPrefs, by index or by name, and
 * clears both keys before loading so a later visit falls back to the main menu.
 */
using UnityEngine;
public class Transit : MonoBehaviour 
{
	int lastLoadedLevel;
	
	void Start () 
	{
		// Restores normal time in case the previous scene left it scaled or paused.
		Time.timeScale = 1.0f;
		Debug.Log("got here 0");
		// A level index in "Transit" wins over a name; -1, or no key, means no index.
		if(PlayerPrefs.GetInt("Transit", -1) != -1)
		{
			Debug.Log("got here 1");
			lastLoadedLevel = PlayerPrefs.GetInt("Transit");
			PlayerPrefs.SetInt("Transit", -1);
			PlayerPrefs.SetString("Transit_str", string.Empty);
			Application.LoadLevel(lastLoadedLevel);
		}
		else if(PlayerPrefs.GetString("Transit_str", string.Empty) != string.Empty)
		{
			Debug.Log("got here 2");
			string levelName = PlayerPrefs.GetString("Transit_str");
			PlayerPrefs.SetString("Transit_str", string.Empty);
			PlayerPrefs.SetInt("Transit", -1);
			// Without a LoadingScreen instance the stored name is already cleared and no level
			// loads.
			if(LoadingScreen.Instance != null)
			{
				Debug.Log("got here 3");
				LoadingScreen.Instance.isLoadingMission = true;
				// Keeps the async operation on LoadingScreen instead of waiting on it here.
				LoadingScreen.operationStatus = Application.LoadLevelAsync(levelName);
			}
		}
		else
		{
			Debug.Log("returnin to main menu with str: " + PlayerPrefs.GetString("Transit_str", string.Empty));
			Application.LoadLevel("main_menu");
		}
	}
	
	void OnGUI()
	{
	}
}
