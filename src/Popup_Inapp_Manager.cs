using UnityEngine;

/// <summary>
/// The coin shop popups. They open from the shop's redirect button; buying goes to the store,
/// which is not part of this game, so nothing is ever paid here.
/// </summary>
public class Popup_Inapp_Manager : MonoBehaviour
{
	public static Popup_Inapp_Manager instance;

	public GameObject screens_parent;

	void Awake()
	{
		instance = this;
		screens_parent.SetActive(false);
	}

	public void Open_Click()
	{
		screens_parent.SetActive(true);
	}

	public void Close_Click()
	{
		screens_parent.SetActive(false);
	}
}
