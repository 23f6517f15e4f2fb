using UnityEngine;
using System;

public class ManageLateScores : MonoBehaviour {

	public static ManageLateScores manager = null;
	public GameObject SendLateScoreGarlezoRequestPrefab;
	public int nSlots;
	
	void Awake () {
		if (manager == null) {
			manager = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
		}
	}
		
	#if UNITY_IPHONE 
	string stringParametersLateScoreRequest(int score, int timePlayed, DateTime time, string mode, string difficulty)
	{
		string udid = iPhoneSettings.uniqueIdentifier;
		string stime = string.Format("{0:D04}{1:D02}{2:D02}{3:D02}{4:D02}{5:D02}",time.Year,time.Month,time.Day,time.Hour,time.Minute,time.Second);
		return string.Format(GarlezoManager.manager.formatStringParametersLateScoreRequest,GarlezoManager.manager.plateformName,GarlezoManager.manager.gameName, GarlezoManager.manager.gameVersion,GarlezoManager.manager.plateformName,GarlezoManager.manager.gameName, GarlezoManager.manager.gameVersion,LANG.manager.lang,udid,mode,difficulty,score, timePlayed, stime, 
			GarlezoManager.manager.getMd5Hash(GarlezoManager.manager.hmacMd5Key, string.Format("{0}_{1}_{2}_{3}_{4}_{5}",udid, mode, difficulty, score, timePlayed, stime)));
	}
	#endif
	
	[System.Serializable]	// very important because class contains values in Unity inspector
	public class LateScore{
		// attributes
		public int score;
		public int timePlayed;
		public DateTime time;
		public string mode;
		public string difficulty;

		public LateScore(int score, int timePlayed, DateTime time, string mode, string difficulty){
			this.score = score;
			this.timePlayed = timePlayed;
			this.time = time;
			this.mode = mode;
			this.difficulty = difficulty;
		}
	}
	
	public void StoreScore(LateScore lateScore)
	{
		int i = 0;
		#if UNITY_IPHONE 
		for(;i<this.nSlots;i++)
		{
			if(!PlayerPrefs.HasKey(GarlezoManager.manager.LateScoreKeyName + i.ToString()))
				break;
		}
		if(i==this.nSlots)
			return;
		PlayerPrefs.SetString(GarlezoManager.manager.LateScoreKeyName + i.ToString(), stringParametersLateScoreRequest(lateScore.score, lateScore.timePlayed, lateScore.time, lateScore.mode, lateScore.difficulty));
		#endif
	}

	public void SendLateScores()
	{
		if (GarlezoManager.manager.urlGarlezoScoreRequest.Length != 0)
		{
			for(int i=0;i<this.nSlots;i++)
			{
				if(PlayerPrefs.HasKey(GarlezoManager.manager.LateScoreKeyName + i.ToString()))
				{
					GameObject goSendLateScore = Instantiate(SendLateScoreGarlezoRequestPrefab) as GameObject;
					(goSendLateScore.GetComponent(typeof(SendLateScoreGarlezoRequest)) as SendLateScoreGarlezoRequest).url = GarlezoManager.manager.urlGarlezoScoreRequest + PlayerPrefs.GetString(GarlezoManager.manager.LateScoreKeyName + i.ToString());
					(goSendLateScore.GetComponent(typeof(SendLateScoreGarlezoRequest)) as SendLateScoreGarlezoRequest).nSlot = i;
				}
			}
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
}
