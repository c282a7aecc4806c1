using UnityEngine;

/// <summary>
/// The outfits of a person; one of them is worn at a time. The Animator sits beside this script.
/// </summary>
public class scr_Selector : MonoBehaviour
{
	public GameObject[] outfits;

	public void ChangeRandomOutFit()
	{
		int pick = Random.Range(0, outfits.Length);
		for (int i = 0; i < outfits.Length; i++)
		{
			outfits[i].SetActive(i == pick);
		}
	}
}
