using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Names the AI racers: every race draws new names for their labels.
/// </summary>
public class Name_Manager : MonoBehaviour
{
	public static Name_Manager instance;

	public string[] names;
	public TextMeshProUGUI[] lbl_names;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		ResetGame();
	}

	// Distinct names: each label takes a random one of those not yet used this time.
	public void ResetGame()
	{
		List<string> pool = new List<string>(names);
		for (int i = 0; i < lbl_names.Length && pool.Count > 0; i++)
		{
			int pick = Random.Range(0, pool.Count);
			lbl_names[i].text = pool[pick];
			pool.RemoveAt(pick);
		}
	}
}
