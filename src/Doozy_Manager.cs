using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Doozy.Engine.UI;

/// <summary>
/// Holds the menu and HUD elements that the scripts reach, the full-screen touch detector and the
/// fade and flash overlays. The start and game-over triggers switch between the menu and HUD views.
/// </summary>
public class Doozy_Manager : MonoBehaviour
{
	public static Doozy_Manager instance;

	// True while the touch detector is held.
	public static bool isTouchDetectPressed;
	public static event System.Action onTouchDetectClicked;

	[System.Serializable]
	public class MAINMENU
	{
		public TextMeshProUGUI lbl_score;
		public TextMeshProUGUI lbl_bestscore;
		public TextMeshProUGUI lbl_coinCount;
		public TextMeshProUGUI lbl_coinCount_Ch_Sreen;
		public TextMeshProUGUI lbl_coinCount_shop_Sreen;
		public TextMeshProUGUI lbl_currentLevel;
		public TextMeshProUGUI lbl_destLevel;
		public TextMeshProUGUI lbl_fuelAmount;
		public TextMeshProUGUI lbl_levelComplete;
		public Image progress_fuel;
		public Image progress_energy;
		public Image progress_level;
		public RD_Events rd_Lowfuel;
		public RD_Events rd_LevelComplete;
		public RD_Events rd_UpgradeTutorial;
	}

	[System.Serializable]
	public class CAMERAS
	{
		public Camera mainCam;
	}

	[System.Serializable]
	public class DG_ANIMATION
	{
		public DOTweenAnimation fuel_Alpha;
		public DOTweenAnimation flipBonus_Alpha;
		public DOTweenAnimation flipBonus_Move;
		public DOTweenAnimation perfectBonus_Alpha;
		public DOTweenAnimation perfectBonus_Move;
	}

	[System.Serializable]
	public class HUD_NOTIFICATION
	{
		public TextMeshProUGUI lbl_Coin_amount;
	}

	[System.Serializable]
	public class EFFECTS
	{
		public ParticleSystem gift_Par;
	}

	public MAINMENU mainMenu;
	public CAMERAS cameras;
	public DG_ANIMATION DG_Animation;
	public HUD_NOTIFICATION HUD_notification;
	public EFFECTS effects;

	public UIButton touch_Detector;
	public UIButton startGameTrigger;
	public UIButton gameOverTrigger;
	public GameObject view_MainMenu;
	public GameObject view_GamePlay;
	public Image fadeImage;
	public Image flashImage;

	void Awake()
	{
		instance = this;
		touch_Detector.OnPointerDown.AddListener(TouchDetect_Down);
		touch_Detector.OnPointerUp.AddListener(TouchDetect_Up);
		startGameTrigger.OnClick.AddListener(() => ShowView(false));
		gameOverTrigger.OnClick.AddListener(() => ShowView(true));
		ShowView(true);
	}

	void TouchDetect_Down()
	{
		isTouchDetectPressed = true;
		onTouchDetectClicked?.Invoke();
	}

	void TouchDetect_Up()
	{
		isTouchDetectPressed = false;
	}

	void ShowView(bool isMenu)
	{
		view_MainMenu.SetActive(isMenu);
		view_GamePlay.SetActive(!isMenu);
	}

	// Fades the screen to the colour over d seconds and back over another d.
	public void DoFade(Color color, float d)
	{
		color.a = 0f;
		fadeImage.color = color;
		fadeImage.gameObject.SetActive(true);
		fadeImage.DOFade(1f, d).SetEase(Ease.Linear).OnComplete(() =>
		{
			fadeImage.DOFade(0f, d).SetEase(Ease.Linear).OnComplete(() => fadeImage.gameObject.SetActive(false));
		});
	}

	// Shows the colour at the given alpha and lets it fade out over d seconds.
	public void DoFlash(Color color, float alpha, float d)
	{
		color.a = alpha;
		flashImage.color = color;
		flashImage.gameObject.SetActive(true);
		flashImage.DOFade(0f, d).OnComplete(() => flashImage.gameObject.SetActive(false));
	}
}
