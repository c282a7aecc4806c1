using UnityEngine;

/// <summary>
/// Holds the game mode and the score of the run. The best distance, the remove-ads purchase and
/// the number of finished games are saved.
/// </summary>
public class Game_Manager : MonoBehaviour
{
	public static Game_Manager instance;

	public enum _GAMEMODE
	{
		SINGLE_PLAYER,
		MULTI_PLAYER
	}

	public _GAMEMODE mode_game;

	public static int CurrentScore;
	public static int HighScore;
	public static bool isHighScoreReached;
	public static bool isRemoveAd;
	public static int global_gameover_Counter;

	void Awake()
	{
		instance = this;
		ReadData();
	}

	// A new run: nothing scored yet and the best not passed.
	public void Reset()
	{
		CurrentScore = 0;
		isHighScoreReached = false;
	}

	public void SaveHighScore()
	{
		if (CurrentScore > HighScore)
		{
			HighScore = CurrentScore;
			isHighScoreReached = true;
		}
	}

	public void WriteData()
	{
		PlayerPrefs.SetInt("HighScore", HighScore);
		PlayerPrefs.SetInt("isRemoveAd", isRemoveAd ? 1 : 0);
		PlayerPrefs.SetInt("global_gameover_Counter", global_gameover_Counter);
	}

	public void ReadData()
	{
		HighScore = PlayerPrefs.GetInt("HighScore", 0);
		isRemoveAd = PlayerPrefs.GetInt("isRemoveAd", 0) == 1;
		global_gameover_Counter = PlayerPrefs.GetInt("global_gameover_Counter", 0);
	}
}
