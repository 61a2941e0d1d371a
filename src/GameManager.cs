/*
 * Counts blocks placed in the current level and, once the level's total is reached, shows the
 * finished map and runs a win sequence. The sequence plays a sound and a timed effect, then fires
 * WinGameEvent. Start subscribes RefreshData to that event, so every win also updates the saved
 * pass record in PlayerPrefs. Other code hooks into start, clear, win and select-UI refresh
 * through the Register methods, and each Handle method raises its event.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameManager : Singleton<GameManager> {

	private event System.Action WinGameEvent;
	private event InitGame StartGameEvent;
	private event System.Action ClearGameEvent;
	private event System.Action RefreshSelectUIEvent;

	public LevelData CurrentLevelData;
	public int PlacedNmber = 0;
	public const string InitKey = "kldsadkladllfhjhfjudiedaasflsdk";
	/// <summary>
	/// PlayerPrefs key under which RefreshData reads and writes PassLevelData as JSON.
	/// </summary>
	public const string PassLevelKey = ";dsajfmknsadklfnnfksladnfleh,xcnljnasdlkjlf";

	public const string CanPlayNumKey = "klskdfaaaaaaaaaaaaaanacaaamaaaaaaaaaaaafhnsadfiol";
	public const int CanPlayNumValue = 2;
	public const int FirstPayCanPlay = 12;
	public const int SecondPayCanPlay = 100;

	private float effectTime = 4f;

	void Start () {
		// Ties saving progress to the end of the win sequence rather than to the moment the last
		// block lands.
		this.WinGameEvent += RefreshData;
		 
	}





	public void PlaceOneBlock()
	{
		Debug.Log("PlaceOneBlock");
		PlacedNmber += 1;
		// Reaching TotalCount, not exceeding it, is what starts the win.
		if(PlacedNmber >= CurrentLevelData.TotalCount)
		{
			Debug.Log ("PlacedNmber >= CurrentLevelData.TotalCount");
			Singleton<BlockManager>.Instance.ShowCompleteMap();
			WinGameHandle();
		}
	}

	//存储关卡数据 记录关卡通关情况
	public void RefreshData()
	{
		PlacedNmber = 0;
		string data = PlayerPrefs.GetString(GameManager.PassLevelKey);
		PassLevelData obj = JsonUtility.FromJson<PassLevelData>(data);
		// Progress changes only when the saved record is for the level just played. Rule play sets
		// BPass and Scroll play sets APass. Once both are set, the record moves on. Example: {3,
		// APass true, BPass false} plus a Rule win on level 3 becomes {4, false, false}.
		if(obj.LevelId == CurrentLevelData.LevelID)
		{
			if(CurrentLevelData.State == BlockState.Rule)
			{
				obj.BPass = true;
				if(obj.APass)
				{
					obj = new PassLevelData(obj.LevelId+1,false ,false);
				}
			}else if (CurrentLevelData.State == BlockState.Scroll)
			{
				obj.APass = true;
				if(obj.BPass)
				{
					obj = new PassLevelData(obj.LevelId+1,false ,false);
				}
			}
		}
		PlayerPrefs.SetString(GameManager.PassLevelKey,JsonUtility.ToJson(obj));
	}

	public void RegisterStartGameEvent(InitGame del){
		this.StartGameEvent += del;
	}

	public void RegisterClearGameEvent(System.Action action){
		this.ClearGameEvent += action;
	}

	public void RegisterWinGameEvent(System.Action action){
		this.WinGameEvent += action;
	}

	public void RegisterRefreshSelectUIEvent(System.Action action){
		this.RefreshSelectUIEvent += action;
	}

	public void StartGameHandle(){
		PlacedNmber = 0;
		this.StartGameEvent(this.CurrentLevelData);
	}

	public void WinGameHandle()
	{
		Debug.Log("xxxxxxxxxxx:  WinGameHandle  ");

		StartCoroutine (Win ());
	}

	IEnumerator Win()
	{
		Singleton<Sound>.Instance.PlayEffect("Perfect");
		GameObject effect = Singleton<ResourceManager>.Instance.LoadGameObject ("Effects/GameWinEffect");
		GameObject _effect = GameObject.Instantiate (effect);
		// Parents the effect under the UI, then resets local position and scale so it sits
		// centered at its own size.
		_effect.transform.parent = GameObject.Find ("Canvas").transform.Find ("_UIParent");
		_effect.transform.localPosition = Vector3.zero;
		_effect.transform.localScale = Vector3.one;
		_effect.transform.Find ("qiqiu").DOLocalMove (Vector3.zero, effectTime);
		_effect.transform.Find ("lihua").DOLocalMove (new Vector3(0,-650,0), effectTime);

		// Uses the same delay as the wait below, so the effect goes away about when WinGameEvent
		// fires.
		GameObject.Destroy (_effect, effectTime);

		yield return new WaitForSeconds(effectTime);
		Singleton<Sound>.Instance.StopEffect();
		this.WinGameEvent();
	}

	public void ClearGameHandle(){
		this.ClearGameEvent();
	}

	public void RefreshSelectUIHandle(){
		this.RefreshSelectUIEvent();
	}
}

//存储当前可以玩的关卡 用于退出游戏的时候保存进度
[System.Serializable]
public class PassLevelData{
	public int LevelId;
	public bool APass;
	public bool BPass;
	public PassLevelData(int id,bool apass,bool bpass)
	{
		LevelId = id;
		APass = apass;
		BPass = bpass;
	}
}
