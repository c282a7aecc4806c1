using UnityEngine;
using TMPro;

/// <summary>
/// The end-of-run coin window: the coins of the run, the pivot's multiplier offered for a reward
/// video, the online placement, and the collect button that lets the car reset.
/// </summary>
public class Coin_Earn_Manager : MonoBehaviour
{
	public static Coin_Earn_Manager instance;

	// Set once the player has collected, so the reset that follows waits less.
	public static bool wasActive;

	public float amount;

	public GameObject coinWindow;
	public TextMeshProUGUI lbl_amount;
	public GameObject pivottWindow;
	public Transform pivott;
	public TextMeshProUGUI lbl_multiplier;
	public GameObject placementWindow;
	public TextMeshProUGUI lbl_placement;
	public int[] multipliers = { 2, 3, 4, 5, 4, 3 };

	int currentMultiplier = 2;

	void Awake()
	{
		instance = this;
		coinWindow.SetActive(false);
		pivottWindow.SetActive(false);
		placementWindow.SetActive(false);
		Custom_Advertisment.a_onRewardVideoComplete += Sucessfull_video;
	}

	void OnDestroy()
	{
		Custom_Advertisment.a_onRewardVideoComplete -= Sucessfull_video;
	}

	// The pivot swings across the multipliers, one every 0.25 s, while its window is open.
	void Update()
	{
		if (!pivottWindow.activeInHierarchy)
			return;
		int slot = Mathf.FloorToInt(Time.unscaledTime * 4f) % multipliers.Length;
		currentMultiplier = multipliers[slot];
		pivott.localRotation = Quaternion.Euler(0f, 0f, (slot - multipliers.Length / 2) * 30f);
		lbl_multiplier.text = "x" + currentMultiplier.ToString();
	}

	public void ShowWindow()
	{
		coinWindow.SetActive(true);
		lbl_amount.text = "<sprite=0>" + RDGlobal.FormatNumber_Without_Decimal_Zero(amount);
	}

	public void ShowPivottWindow()
	{
		pivottWindow.SetActive(true);
	}

	public void HidePivottWindow()
	{
		pivottWindow.SetActive(false);
	}

	public void ShowPlacementWindow()
	{
		placementWindow.SetActive(true);
		lbl_placement.text = "#" + Car.instance.infoPlayer.player_Rank.ToString();
	}

	public void HidePlacementWindow()
	{
		placementWindow.SetActive(false);
	}

	public void Multiply_Click()
	{
		if (Custom_Advertisment.instance.isRewardVideoAvailable(true))
		{
			Custom_Advertisment.instance.Show_Reward_Video(Custom_Advertisment.REWARD_TYPE.COIN_MULTIPLIER);
		}
	}

	// The run's coins are already in the balance, so the multiplier adds (x - 1) times them.
	void Sucessfull_video()
	{
		if (Custom_Advertisment.instance.rewardType != Custom_Advertisment.REWARD_TYPE.COIN_MULTIPLIER || !pivottWindow.activeInHierarchy)
			return;
		HidePivottWindow();
		float bonus = amount * (currentMultiplier - 1);
		amount += bonus;
		Inventory_Manager.instance.CoinUpdate(bonus);
		AudioManager.instance.PlayOneShot(AudioManager.instance.clip_afterDoubleCoin);
		ShowWindow();
	}

	public void Collect_Click()
	{
		wasActive = true;
		coinWindow.SetActive(false);
		HidePivottWindow();
		HidePlacementWindow();
		Car.instance.Gameover_Coin_Collect();
	}
}
