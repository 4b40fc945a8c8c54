/*
 * Keeps per-unit experience in PlayerPrefs and manages named campaign profiles stored in the
 * CampaignProfile resource. Each profile method loads that resource on first use, because it may
 * be called before Start. Profiles occupy slots 0 to noOfProfiles of the profiles array, and
 * noOfProfiles -1 means none exist. currentProfile holds the selected name, which the lookup
 * methods and CompleteMission match against.
 */
using UnityEngine;

public class PlayerProfile : MonoBehaviour
{
	private static PlayerProfile instance;
	
	/// <summary>
	/// Creates a PlayerProfile GameObject on first access; Start registers an instance only if none
	/// is set.
	/// </summary>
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

	private CampaignProfiles campaign = null; //The main profile with the mission set.
	
	private void Start() 
	{
		if (instance == null)
			instance = this;	
		
		campaign = (CampaignProfiles)Resources.Load("CampaignProfile");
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
		
		// XP is stored under the name plus _XP, so Tank(Clone) reads Tank_XP. Objects without a
		// WarUnit always report 0.
		if (selected.GetComponent<WarUnit>() != null)
			return PlayerPrefs.GetFloat(unitName + "_XP", 0);
		
		return 0;
	}
	
	public void SetXP(GameObject selected, float xp)
	{
		string unitName = selected.name;
		if (unitName.EndsWith("(Clone)")) //It's an instantiated prefab
			unitName = unitName.Remove(unitName.Length - 7, 7);
		
		// Only objects with a WarUnit are written; for others SetXP does nothing.
		if (selected.GetComponent<WarUnit>() != null)
			PlayerPrefs.SetFloat(unitName + "_XP", xp);
	}
	
	public void AddXP(GameObject selected, float xp)
	{
		string unitName = selected.name;
		if (unitName.EndsWith("(Clone)")) //It's an instantiated prefab
			unitName = unitName.Remove(unitName.Length - 7, 7);
		
		// Adds to the stored value, starting from 0 when the key is missing.
		if (selected.GetComponent<WarUnit>() != null)
			PlayerPrefs.SetFloat(unitName + "_XP", PlayerPrefs.GetFloat(unitName + "_XP", 0) + xp);
	}	
	
	public void CompleteMission(string mission)
	{
		if (campaign == null)
			campaign = (CampaignProfiles)Resources.Load("CampaignProfile");	
		
		// The mission is marked on the current profile, not on the last one made.
		CampaignProfiles.CampaignProfile current = GetCurrentProfile();
		// Only the first mission with a matching name is marked; an unknown name changes nothing.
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
		if (campaign == null)
			campaign = (CampaignProfiles)Resources.Load("CampaignProfile");	
		
		// Incrementing first turns the last-used index into the new slot, so from -1 the first
		// profile lands in slot 0. The array must already have room for that slot, and the new
		// profile also becomes current.
		campaign.noOfProfiles++;
			
		campaign.profiles[campaign.noOfProfiles] = new CampaignProfiles.CampaignProfile();
		campaign.profiles[campaign.noOfProfiles].profileName = profileName;
			
		campaign.currentProfile = profileName;
		return campaign.profiles[campaign.noOfProfiles];		
	}
	
	public int GetCurrentProfileIndex() //Returns the index of the current profile selected.
	{
		if (campaign == null)
			campaign = (CampaignProfiles)Resources.Load("CampaignProfile");		
		
		// Searches the whole array, whereas GetCurrentProfile stops at noOfProfiles.
		for (int i = 0; i < campaign.profiles.Length; i++)
		{
			if (campaign.currentProfile == campaign.profiles[i].profileName)
			{
				return i;
			}
		}		
		
		return -1;
	}

	public CampaignProfiles.CampaignProfile GetCurrentProfile() //Returns the current profile selected.
	{
		if (campaign == null)
			campaign = (CampaignProfiles)Resources.Load("CampaignProfile");		
		
		// With no profiles yet, a Default profile is created and selected.
		if (campaign.noOfProfiles == -1) //Create a new profile.
		{
			return NewProfile("Default");
		}
		
		for (int i = 0; i < campaign.noOfProfiles + 1; i++)
		{
			if (campaign.currentProfile == campaign.profiles[i].profileName)
			{
				return campaign.profiles[i];
			}
		}		
		
		// When the current name matches no profile, slot 0 is returned.
		return campaign.profiles[0];
	}
	
	public int GetProfilesNumber()
	{
		if (campaign == null)
			campaign = (CampaignProfiles)Resources.Load("CampaignProfile");
		
		// Converts the last-slot index to a count: -1 gives 0 profiles.
		return campaign.noOfProfiles + 1;
	}
	
	public string[] GetProfilesNames()
	{
		if (campaign == null)
			campaign = (CampaignProfiles)Resources.Load("CampaignProfile");
		
		// Returns null rather than an empty array when no profiles exist.
		if (campaign.noOfProfiles < 0)
			return null;
		
		string[] names = new string[campaign.noOfProfiles + 1];
		
		for (int i = 0; i < campaign.noOfProfiles + 1; i++)
		{
			names[i] = campaign.profiles[i].profileName;			
		}
		
		return names;
	}
	
	public void SelectProfileByName(string profileName)
	{
		if (campaign == null)
			campaign = (CampaignProfiles)Resources.Load("CampaignProfile");		
		
		// The name is not checked; an unknown name makes GetCurrentProfile fall back to slot 0.
		campaign.currentProfile = profileName;
	}	
	
	private void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}	
}
