/*
 * Take_Click stores the booster index and requests a reward video. The shared completion event
 * then calls Sucessfull_video, which starts that booster's countdown and swaps its offer panel for
 * its timer. Update ticks each running booster and hides its timer once the time reaches zero.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Boosters offered for a reward video. A taken booster ticks for its time; booster 0 doubles the
/// coins of each flip. otherObjects[0] is a booster's offer panel, shown at launch once the
/// tutorial is done.
/// </summary>
public class Booster_Manager : MonoBehaviour
{
	public static Booster_Manager instance;

	[System.Serializable]
	public class BOOSTER
	{
		public float time = 60f;
		public bool isTicking;
		public float timeLeft;
		public GameObject[] otherObjects;
		public TextMeshProUGUI lbl_timer;
	}

	public BOOSTER[] boosters;
	/// <summary>
	/// Kept from the video request until the video completes; a second click before then overwrites
	/// it.
	/// </summary>
	int videoBooster;

	void Awake()
	{
		instance = this;
		foreach (BOOSTER b in boosters)
		{
			b.otherObjects[0].SetActive(false);
			b.lbl_timer.gameObject.SetActive(false);
		}
		Custom_Advertisment.a_onRewardVideoComplete += Sucessfull_video;
	}

	void OnDestroy()
	{
		// Unsubscribing stops the static event from calling a destroyed manager.
		Custom_Advertisment.a_onRewardVideoComplete -= Sucessfull_video;
	}

	void Start()
	{
		if (Tutorial_Manager.instance.isTutorialDone)
		{
			boosters[0].otherObjects[0].SetActive(true);
		}
	}

	void Update()
	{
		foreach (BOOSTER b in boosters)
		{
			if (!b.isTicking)
				continue;
			b.timeLeft -= Time.deltaTime;
			// The time is clamped and rounded up, so 0.2 s left shows 1s and the label never shows
			// a negative value.
			b.lbl_timer.text = Mathf.CeilToInt(Mathf.Max(b.timeLeft, 0f)).ToString() + "s";
			if (b.timeLeft <= 0f)
			{
				b.isTicking = false;
				b.lbl_timer.gameObject.SetActive(false);
			}
		}
	}

	public void Take_Click(int index)
	{
		if (Custom_Advertisment.instance.isRewardVideoAvailable(true))
		{
			videoBooster = index;
			Custom_Advertisment.instance.Show_Reward_Video(Custom_Advertisment.REWARD_TYPE.BOOSTER);
		}
	}

	void Sucessfull_video()
	{
		// The continue and coin windows share this event, so only booster rewards count here.
		if (Custom_Advertisment.instance.rewardType != Custom_Advertisment.REWARD_TYPE.BOOSTER)
			return;
		BOOSTER b = boosters[videoBooster];
		b.isTicking = true;
		b.timeLeft = b.time;
		b.otherObjects[0].SetActive(false);
		b.lbl_timer.gameObject.SetActive(true);
	}

	public void NoThanks_Click(int index)
	{
		boosters[index].otherObjects[0].SetActive(false);
		ChallengeManager.instance._Nothanks_BoosterManager();
	}
}
