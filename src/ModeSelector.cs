using UnityEngine;

/// <summary>
/// The solo or online choice of the main menu, saved. It is the only place that sets the game
/// mode; online shows the AI racers at their slots.
/// </summary>
public class ModeSelector : MonoBehaviour
{
	public static ModeSelector instance;

	public GameObject soloSelected;
	public GameObject onlineSelected;

	void Awake()
	{
		instance = this;
		Game_Manager.instance.mode_game = (Game_Manager._GAMEMODE)PlayerPrefs.GetInt("mode_game", 0);
	}

	// The world of the saved mode: the online cities go by level.
	void Start()
	{
		CityGenerator.instance.ChangeMode();
		UpdateGUI();
	}

	public void Solo_Click()
	{
		Select_Mode(Game_Manager._GAMEMODE.SINGLE_PLAYER);
	}

	public void Online_Click()
	{
		Select_Mode(Game_Manager._GAMEMODE.MULTI_PLAYER);
	}

	void Select_Mode(Game_Manager._GAMEMODE mode)
	{
		Game_Manager.instance.mode_game = mode;
		PlayerPrefs.SetInt("mode_game", (int)mode);
		iCloud_Manager.instance.Write_iCloud_Key("mode_game", ((int)mode).ToString());
		Apply();
	}

	void Apply()
	{
		Car.instance.Initial_GUI();
		Car.instance.UpdateGUI();
		AI_Manager.instance.ResetAI_Vehicles();
		Path_Manager.instance.Refresh_Placed_Parts();
		CityGenerator.instance.ChangeMode();
		UpdateGUI();
	}

	void UpdateGUI()
	{
		soloSelected.SetActive(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER);
		onlineSelected.SetActive(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER);
	}

	// Cloud progress only ever switches online on, as characters only ever unlock.
	public void Load_iCloud_Progress()
	{
		int cloudMode = iCloud_Manager.instance.ReadKey_Integer("mode_game");
		if (cloudMode != 0)
		{
			Select_Mode((Game_Manager._GAMEMODE)cloudMode);
		}
	}
}
