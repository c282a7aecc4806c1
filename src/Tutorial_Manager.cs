using UnityEngine;

/// <summary>
/// The first-game hints: the speed-up text in the menu of level 1, then the spin text on the
/// first jump, which pauses the game until a touch. Finishing it is saved.
/// </summary>
public class Tutorial_Manager : MonoBehaviour
{
	public static Tutorial_Manager instance;

	public bool isTutorialDone;
	public bool isTutorialActive;

	public GameObject speedUp_Text;
	public GameObject spin_Text;

	void Awake()
	{
		instance = this;
		isTutorialDone = PlayerPrefs.GetInt("isTutorialDone", 0) == 1;
		speedUp_Text.SetActive(false);
		spin_Text.SetActive(false);
	}

	void Start()
	{
		if (!isTutorialDone && Inventory_Manager.currentLevel == 1 && Test_Manager.instance._BUILD_TYPE != Test_Manager.BUILDTYPE.VIDEO_BUILD)
		{
			make_Speed_up_Text();
		}
	}

	public void make_Speed_up_Text()
	{
		speedUp_Text.SetActive(true);
	}

	public void hide_speedup_text()
	{
		speedUp_Text.SetActive(false);
	}

	// The next touch ends the pause that Car starts with this text.
	public void make_Spin_Text()
	{
		spin_Text.SetActive(true);
		isTutorialActive = true;
	}

	public void finish_Tutorial()
	{
		isTutorialDone = true;
		isTutorialActive = false;
		speedUp_Text.SetActive(false);
		spin_Text.SetActive(false);
		PlayerPrefs.SetInt("isTutorialDone", 1);
	}
}
