using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The AI racers of an online race: their start slots, vehicles and touches, and the ranking of
/// all racers. Each AI car drives with its own strength, drawn for every race; every failed try
/// makes them a little weaker, and passing a level resets that.
/// </summary>
public class AI_Manager : MonoBehaviour
{
	public static AI_Manager instance;

	public Car_AI[] ai_Cars;
	public List<playerInfo> playersInfo = new List<playerInfo>();
	public int AI_Pos_Randomness = 2;
	public float xOffSet = 6f;
	public float vehicleOffset = 3f;
	public int MinimumRank = 1;
	public int tryCount;
	public float slowDownPerTry = 0.05f;
	public int maxFlipsPerJump = 2;

	int[] targetFlips;
	bool[] wasInAir;

	void Awake()
	{
		instance = this;
		tryCount = PlayerPrefs.GetInt("ai_tryCount", 0);
		targetFlips = new int[ai_Cars.Length];
		wasInAir = new bool[ai_Cars.Length];
	}

	void Start()
	{
		foreach (Car_AI ai in ai_Cars)
		{
			playersInfo.Add(ai.GetComponent<playerInfo>());
		}
	}

	public void StartGame()
	{
		foreach (Car_AI ai in ai_Cars)
		{
			ai.force_amount = Mathf.Max(0.5f, 1f - slowDownPerTry * tryCount) * Random.Range(0.85f, 1.1f);
			ai.StartGame();
		}
	}

	// The AI holds on the ground to drive; at each take-off it picks how many flips to do and
	// holds in the air until it has them, then lets the car right itself.
	void FixedUpdate()
	{
		for (int i = 0; i < ai_Cars.Length; i++)
		{
			Car_AI ai = ai_Cars[i];
			if (!ai.isAI_GameStarted)
				continue;
			if (ai.isGrounded)
			{
				wasInAir[i] = false;
				ai.isTouchPressed = true;
				ai.isAirTouch = false;
			}
			else
			{
				if (!wasInAir[i])
				{
					wasInAir[i] = true;
					targetFlips[i] = Random.Range(0, maxFlipsPerJump + 1);
				}
				ai.isAirTouch = ai.flipCount < targetFlips[i];
			}
		}
	}

	public void Reset_AI()
	{
		Car_AI.placementCounter = 0;
		foreach (Car_AI ai in ai_Cars)
		{
			ai.ResetGame();
		}
	}

	public void ResetAI_Vehicles()
	{
		Car_AI.placementCounter = 0;
		foreach (Car_AI ai in ai_Cars)
		{
			ai.vehicles.ShowRandom();
			ai.Set_Lane_Type();
		}
		Hide_AI_Vehicles();
	}

	public void Reset_Player_Info()
	{
		foreach (playerInfo info in playersInfo)
		{
			info.statusGame = playerInfo.GAME_STATUS.LEVEL_IDEAL;
			info.player_Distance = 0f;
			info.player_Finish_Time = 0f;
			info.player_Rank = 0;
		}
	}

	// The AI cars are shown only for online races.
	public void Hide_AI_Vehicles()
	{
		bool isOnline = Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER;
		foreach (Car_AI ai in ai_Cars)
		{
			ai.gameObject.SetActive(isOnline);
		}
	}

	// Finishers first, by finish time; then the others, by distance. Ranks count from 1.
	public void CalculateRanking()
	{
		List<playerInfo> order = new List<playerInfo>(playersInfo);
		order.Sort((a, b) =>
		{
			bool aDone = a.statusGame == playerInfo.GAME_STATUS.LEVEL_FINISH;
			bool bDone = b.statusGame == playerInfo.GAME_STATUS.LEVEL_FINISH;
			if (aDone != bDone)
				return aDone ? -1 : 1;
			if (aDone)
				return a.player_Finish_Time.CompareTo(b.player_Finish_Time);
			return b.player_Distance.CompareTo(a.player_Distance);
		});
		for (int i = 0; i < order.Count; i++)
		{
			order[i].player_Rank = i + 1;
		}
	}

	public void IncreaseTryCount()
	{
		tryCount++;
		PlayerPrefs.SetInt("ai_tryCount", tryCount);
	}

	public void ResetTryCount()
	{
		tryCount = 0;
		PlayerPrefs.SetInt("ai_tryCount", tryCount);
	}
}
