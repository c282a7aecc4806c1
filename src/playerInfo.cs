using UnityEngine;

/// <summary>
/// Race state of one racer, the player or an AI car, read by the ranking.
/// </summary>
public class playerInfo : MonoBehaviour
{
	public enum PLAYER_TYPE
	{
		PLAYER,
		AI
	}

	public enum GAME_STATUS
	{
		LEVEL_IDEAL,
		LEVEL_RUNNING,
		LEVEL_FINISH
	}

	public PLAYER_TYPE typePlayer;
	public GAME_STATUS statusGame;
	public float player_Distance;
	public float player_Finish_Time;
	public int player_Rank;
}
