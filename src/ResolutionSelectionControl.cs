/*
 * Fills a resolution popup from the display's supported modes and restores saved window settings.
 * On StartGame it applies and saves the choice before loading Main_Menu. List items are added in
 * the same order as supportedResolutions, so an item's index in the list picks the matching array
 * entry in StartGame. The switch methods copy checkbox states into the flags that StartGame writes
 * to PlayerPrefs.
 */
using System;
using UnityEngine;

[Serializable]
public class ResolutionSelectionControl : MonoBehaviour {

	public UIPopupList resolutionList;
	public UICheckbox checkbox_fs_ON, checkbox_fs_OFF, checkbox_sal_ON, checkbox_sal_OFF;
	private Resolution[] supportedResolutions;
	private float currentAspectRatio;
	private bool useFullScreen, showAtLaunch;

	public virtual void Awake ()
	{
		useFullScreen = false;
		showAtLaunch = true;
	}
	
	public virtual void Start ()
	{
		supportedResolutions = Screen.resolutions;
		currentAspectRatio = ( Screen.currentResolution.width * 1.0f ) / ( Screen.currentResolution.height * 1.0f);
		
		for (int i = 0; i < supportedResolutions.Length; i++) {
			resolutionList.items.Add(supportedResolutions[i].width + " x " + supportedResolutions[i].height);
		}
		
		int w,h;
		if (PlayerPrefs.HasKey("WindowWidth")) {
			w = PlayerPrefs.GetInt("WindowWidth");
			h = PlayerPrefs.GetInt("WindowHeight");
			
			if (PlayerPrefs.GetInt("UseFullScreen") == 1) {
				checkbox_fs_ON.isChecked = true;
				checkbox_fs_OFF.isChecked = false;
				useFullScreen = true;
			}
			else {
				checkbox_fs_ON.isChecked = false;
				checkbox_fs_OFF.isChecked = true;
				useFullScreen = false;	
			}
			
			// If the saved size is no longer among the supported modes, no selection is made here.
			for (int i = 0; i < supportedResolutions.Length; i++) {
				if (supportedResolutions[i].width == w && supportedResolutions[i].height == h)
					resolutionList.selection = resolutionList.items[i];
			}
		}
		else {
			// With no saved settings, the last listed mode is selected.
			resolutionList.selection = resolutionList.items[resolutionList.items.Count - 1];
		}
	}
	
	public virtual void SwitchFullScreen ()
	{
		// If neither box is checked, the flag keeps its previous value.
		if (checkbox_fs_ON.isChecked)
			useFullScreen = true;
		if (checkbox_fs_OFF.isChecked)
			useFullScreen = false;
	}

	public virtual void SwitchShowAtLaunch ()
	{
		if (checkbox_sal_ON.isChecked)
			showAtLaunch = true;
		if (checkbox_sal_OFF.isChecked)
			showAtLaunch = false;
	}
	
	public virtual void StartGame ()
	{
		int index = resolutionList.items.IndexOf(resolutionList.selection);
		
		// Height comes from the width and the current display's aspect, not from the listed
		// height: 1280 wide on a 16:9 display gives about 720, truncated to an int.
		Screen.SetResolution(supportedResolutions[index].width, (int)(supportedResolutions[index].width / currentAspectRatio), useFullScreen);
		PlayerPrefs.SetInt("WindowWidth", supportedResolutions[index].width);
		PlayerPrefs.SetInt("WindowHeight", supportedResolutions[index].height);
		if (useFullScreen)
			PlayerPrefs.SetInt("UseFullScreen", 1);
		else
			PlayerPrefs.SetInt("UseFullScreen", 0);
		if (showAtLaunch)
			PlayerPrefs.SetInt("ShowAtLaunch", 1);
		else
			PlayerPrefs.SetInt("ShowAtLaunch", 0);
		
		Application.LoadLevel("Main_Menu");
	}
	
	public virtual void OnApplicationQuit ()
	{
		PlayerPrefs.Save();
	}
}
