using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Counts down on a label before a run, then starts the car. Online races count whole seconds
/// from 3; a solo run counts faster, or starts at once.
/// </summary>
public class Countdown_Timer : MonoBehaviour
{
	public static Countdown_Timer instance;

	public TextMeshProUGUI lbl_countdown;

	void Awake()
	{
		instance = this;
		lbl_countdown.gameObject.SetActive(false);
	}

	public void StartInitial_Timer()
	{
		StartCoroutine(CountDown(3, 1f));
	}

	public void StartInitial_Timer_SinglePlayer(bool isCount)
	{
		StartCoroutine(CountDown(isCount ? 3 : 0, 0.5f));
	}

	IEnumerator CountDown(int from, float step)
	{
		lbl_countdown.gameObject.SetActive(from > 0);
		for (int i = from; i > 0; i--)
		{
			lbl_countdown.text = i.ToString();
			yield return new WaitForSeconds(step);
		}
		lbl_countdown.gameObject.SetActive(false);
		Car.instance.StartGame();
	}
}
