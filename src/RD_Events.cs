using UnityEngine;

/// <summary>
/// A panel that the scripts show with SetActive and close with CustomDisable. One that starts
/// hidden is still loaded with the scene, so its children run their Awake first; a banner hides
/// itself autoHideTime seconds after it is shown.
/// </summary>
public class RD_Events : MonoBehaviour
{
	public bool startHidden;
	public float autoHideTime;

	void OnEnable()
	{
		if (autoHideTime > 0f)
		{
			CancelInvoke("CustomDisable");
			Invoke("CustomDisable", autoHideTime);
		}
	}

	void Start()
	{
		if (startHidden)
		{
			gameObject.SetActive(false);
		}
	}

	public void CustomDisable()
	{
		gameObject.SetActive(false);
	}
}
