using UnityEngine;

/// <summary>
/// Singleton created on first use. Each method reloads the campaign asset if Start has not run yet.
/// </summary>
public class PlayerProfile : MonoBehaviour
{
	private static PlayerProfile instance;
	
	public static PlayerProfile Instance
	{
	    get
	    {		
		if (instance == null)
		{
			instance = new GameObject("PlayerProfile").AddComponent<PlayerProfile>();
		}
		return instance;
	    }
	}

	private CampaignProfiles cp = null; //The main profile with the mission set.
	
	private void Start() 
	{
		if (instance == null)
			instance = this;	
		
		cp = (CampaignProfiles)Resources.Load("CampaignProfile");
	}
	
	private void Update()
	{
	}	
	
	public float GetSavedXP(GameObject selected)
	{
		string unitName = selected.name;
		// Unity names instantiated copies "<name>(Clone)". Dropping those 7 characters makes
		// clones share the prefab's XP key.
		if (unitName.EndsWith("(Clone)")) //It's an instantiated prefab
			unitName = unitName.Remove(unitName.Length - 7, 7);
		
		if (selected.GetComponent<WarUnit>() != null)
			return PlayerPrefs.GetFloat(unitName + "_XP", 0);
		
		return 0;
	}
	
	public void SetXP(GameObject selected, float xp)
	{
		string unitName = selected.name;
		if (unitName.EndsWith("(Clone)")) //It's an instantiated prefab
			unitName = unitName.Remove(unitName.Length - 7, 7);
		
		if (selected.GetComponent<WarUnit>() != null)
			PlayerPrefs.SetFloat(unitName + "_XP", xp);
	}
	
	public void AddXP(GameObject selected, float xp)
	{
		string unitName = selected.name;
		if (unitName.EndsWith("(Clone)")) //It's an instantiated prefab
			unitName = unitName.Remove(unitName.Length - 7, 7);
		
		if (selected.GetComponent<WarUnit>() != null)
			PlayerPrefs.SetFloat(unitName + "_XP", PlayerPrefs.GetFloat(unitName + "_XP", 0) + xp);
	}	
	
	public void CompleteMission(string mission)
	{
		if (cp == null)
			cp = (CampaignProfiles)Resources.Load("CampaignProfile");	
		
		// The mission is marked on the current profile, not on the last one made.
		CampaignProfiles.CampaignProfile current = GetCurrentProfile();
		for (int i = 0; i < current.missions.Length; i++)
		{
			if (mission == current.missions[i].mission)
			{
				current.missions[i].isCompleted = true;	
				break;
			}
		}
	}
	
	[ContextMenu ("New profile1")]
	public CampaignProfiles.CampaignProfile NewProfile(string profileName)
	{
		if (cp == null)
			cp = (CampaignProfiles)Resources.Load("CampaignProfile");	
		
		// Increments, then writes at the new index. The profiles array is not grown here, so it
		// must already have room. The new profile becomes current.
		cp.noOfProfiles++;
			
		cp.profiles[cp.noOfProfiles] = new CampaignProfiles.CampaignProfile();
		cp.profiles[cp.noOfProfiles].profileName = profileName;
			
		cp.currentProfile = profileName;
		return cp.profiles[cp.noOfProfiles];		
	}
	
	public int GetCurrentProfileIndex() //Returns the index of the current profile selected.
	{
		if (cp == null)
			cp = (CampaignProfiles)Resources.Load("CampaignProfile");		
		
		// Searches the whole array, whereas GetCurrentProfile stops at noOfProfiles.
		for (int i = 0; i < cp.profiles.Length; i++)
		{
			if (cp.currentProfile == cp.profiles[i].profileName)
			{
				return i;
			}
		}		
		
		return -1;
	}

	public CampaignProfiles.CampaignProfile GetCurrentProfile() //Returns the current profile selected.
	{
		if (cp == null)
			cp = (CampaignProfiles)Resources.Load("CampaignProfile");		
		
		if (cp.noOfProfiles == -1) //Create a new profile.
		{
			return NewProfile("Default");
		}
		
		for (int i = 0; i < cp.noOfProfiles + 1; i++)
		{
			if (cp.currentProfile == cp.profiles[i].profileName)
			{
				return cp.profiles[i];
			}
		}		
		
		// An unmatched currentProfile falls back to the first profile.
		return cp.profiles[0];
	}
	
	public int GetProfilesNumber()
	{
		if (cp == null)
			cp = (CampaignProfiles)Resources.Load("CampaignProfile");
		
		return cp.noOfProfiles + 1;
	}
	
	public string[] GetProfilesNames()
	{
		if (cp == null)
			cp = (CampaignProfiles)Resources.Load("CampaignProfile");
		
		// Returns null rather than an empty array when there are no profiles.
		if (cp.noOfProfiles < 0)
			return null;
		
		string[] names = new string[cp.noOfProfiles + 1];
		
		for (int i = 0; i < cp.noOfProfiles + 1; i++)
		{
			names[i] = cp.profiles[i].profileName;			
		}
		
		return names;
	}
	
	public void SelectProfileByName(string profileName)
	{
		if (cp == null)
			cp = (CampaignProfiles)Resources.Load("CampaignProfile");		
		
		// The name is not checked against existing profiles.
		cp.currentProfile = profileName;
	}	
	
	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}	
}
