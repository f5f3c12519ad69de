/*
 * Shows or hides the public build label, writes its text, and keeps a static copy. It then toggles
 * the public-build object lists and starts the Steam API.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class BuildManager : MonoBehaviour {

	[Header("Internal Build")]
	public bool ShowInternalBuildVersion = true;
	public string InternalBuildVersion = string.Empty;

	[Space(5)]
	[Header("Public Build")]
	public bool ShowPublicBuildVersion = true;
	public string PublicBuildVersion = string.Empty;


	[Space(15)]
	public GameObject BuildVersion;
	public Text BuildVersionValue;

	public GameObject[] InternalGOToEnable;
	public GameObject[] InternalGOToDisable;

	public GameObject[] PublicGOToEnable;
	public GameObject[] PublicGOToDisable;

	public static string StrBuildVersion;
	
	void Start()
	{
		BuildVersion.SetActive(ShowPublicBuildVersion);
		
		// Text reads "MIDALIN " + PublicBuildVersion + "_p", e.g. "1.2" shows "MIDALIN 1.2_p"; copied to
		// the static field.
		BuildVersionValue.text = "MIDALIN " + PublicBuildVersion + "_p";
		
		StrBuildVersion = BuildVersionValue.text;
		
		// Disabling runs before enabling, so an object listed in both arrays ends up active.
		for(int i=0; i<PublicGOToDisable.Length; i++)
		{
			PublicGOToDisable[i].SetActive(false);
		}
		
		for(int i=0; i<PublicGOToEnable.Length; i++)
		{
			PublicGOToEnable[i].SetActive(true);
		}

		// start integrity of steam
		if (SteamAPI.RestartAppIfNecessary((AppId_t) 0u) || !SteamAPI.Init()) 
		{
			// RestartAppIfNecessary returns true when Steam will relaunch the game itself, and
			// Init fails when the API cannot start. In either case this instance quits.
			Application.Quit();
			return;
		}

		
	}
	
	
}
