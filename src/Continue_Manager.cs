using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// The continue offer after a crash or an empty tank: free every FREE_REVIVE_FREQUENCY games,
/// otherwise for a reward video. No thanks, or letting the timer run out, ends the run.
/// </summary>
public class Continue_Manager : MonoBehaviour
{
	public static Continue_Manager instance;

	public static bool isCancelPressed;
	public static bool isFreeRevive;
	static int freeReviveGame = -1;

	public GameObject continuePanel;
	public GameObject freeTag;
	public TextMeshProUGUI lbl_timer;
	public float waitTime = 5f;

	void Awake()
	{
		instance = this;
		continuePanel.SetActive(false);
		Custom_Advertisment.a_onRewardVideoComplete += Sucessfull_video;
	}

	void OnDestroy()
	{
		Custom_Advertisment.a_onRewardVideoComplete -= Sucessfull_video;
	}

	// The game counter counts finished games, so with frequency 5 the fifth, tenth ... game over
	// gets one free revive.
	public void CheckFreeRevive()
	{
		int frequency = XML_CONSTANTS.instance.VARIABLE.FREE_REVIVE_FREQUENCY;
		isFreeRevive = frequency > 0 && (Game_Manager.global_gameover_Counter + 1) % frequency == 0 && freeReviveGame != Game_Manager.global_gameover_Counter;
	}

	public bool isContinueAvailable(bool log)
	{
		return isFreeRevive || Custom_Advertisment.instance.isRewardVideoAvailable(log);
	}

	public void ShowContinue()
	{
		continuePanel.SetActive(true);
		freeTag.SetActive(isFreeRevive);
		StopAllCoroutines();
		StartCoroutine(TimeOut());
	}

	IEnumerator TimeOut()
	{
		for (float left = waitTime; left > 0f; left -= 1f)
		{
			lbl_timer.text = Mathf.CeilToInt(left).ToString();
			yield return new WaitForSeconds(1f);
		}
		NoThanks_Click();
	}

	public void Continue_Click()
	{
		if (isFreeRevive)
		{
			isFreeRevive = false;
			freeReviveGame = Game_Manager.global_gameover_Counter;
			Continue();
		}
		else if (Custom_Advertisment.instance.isRewardVideoAvailable(true))
		{
			Custom_Advertisment.instance.Show_Reward_Video(Custom_Advertisment.REWARD_TYPE.CONTINUE);
		}
	}

	void Sucessfull_video()
	{
		if (Custom_Advertisment.instance.rewardType == Custom_Advertisment.REWARD_TYPE.CONTINUE && continuePanel.activeSelf)
		{
			Continue();
		}
	}

	void Continue()
	{
		StopAllCoroutines();
		continuePanel.SetActive(false);
		Car.instance.Continue_Successfull();
	}

	public void NoThanks_Click()
	{
		StopAllCoroutines();
		continuePanel.SetActive(false);
		isCancelPressed = true;
		Car.instance.Continue_Un_Successfull();
	}
}
