/*
 * Holds campaign progress as a ScriptableObject asset: the current profile's name, a profile count
 * and an array of profiles. Each profile has a name and a fixed list of missions, each with a
 * completion flag. The nested classes are marked Serializable so that Unity stores them inside the
 * asset.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
public class CampaignProfiles : ScriptableObject
{
	[SerializeField] public string currentProfile;
	/// <summary>
	/// Stored apart from profiles.Length; nothing in this class updates either value.
	/// </summary>
	[SerializeField] public int noOfProfiles; 
    [SerializeField] public CampaignProfile[] profiles;

	[Serializable]
	public class CampaignProfile
	{
		[SerializeField] public string profileName;
		[Serializable]
		public class Missions
		{
        	[SerializeField] public string mission;
			[SerializeField] public bool isCompleted;	
		}
		/// <summary>
		/// Each new profile gets exactly 23 entries, all incomplete. The entries are named in
		/// campaign order, so an array index identifies a slot, and the names as assigned here are
		/// what identify the missions.
		/// </summary>
		public CampaignProfile()
		{
			missions = new Missions[23];
			for( int i =0; i < 23; i++)
			{
				missions[i] = new Missions();
				missions[i].isCompleted = false;
			}
			missions[0].mission = "mission_01_Brest";
			missions[1].mission = "mission_02_Alitus";
			missions[2].mission = "mission_04_Brody";
			missions[3].mission = "mission_04_Kursk";
			missions[4].mission = "mission_05_Mogilev";
			missions[5].mission = "mission_06_Smolensk_road";
			missions[6].mission = "mission_07_Smolensk_city";
			missions[7].mission = "mission_08_Tallinn";
			missions[8].mission = "mission_09_Leningrad";
			missions[9].mission = "mission_10_Viazma";
			missions[10].mission = "mission_11_Tula";
			missions[11].mission = "mission_12_Demyansk";
			missions[12].mission = "mission_14_Sevastopol";
			missions[13].mission = "mission_15_Rostov-on-don";
			missions[14].mission = "mission_16_Krasnodar";
			missions[15].mission = "mission_17_Stalingrad";
			missions[16].mission = "mission_18_Op_Mars";
			missions[17].mission = "mission_19_Milerov";
			missions[18].mission = "mission_20_Rhzev3";
			missions[19].mission = "mission_21_Kursk";
			missions[20].mission = "mission_22_mius";
			missions[21].mission = "mission_23_Belgorod";
			missions[22].mission = "mission_24_Kharcov";
		}
		public Missions[] missions;
	}
}
