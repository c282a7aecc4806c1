using UnityEngine;
using TMPro;

/// <summary>
/// Turns the needle from 120 degrees at rest to -120 at maxSpeed and shows the speed.
/// </summary>
public class SpeedoMeter : MonoBehaviour
{
	public float currentSpeed;
	public float maxSpeed = 60f;
	public Transform needle;
	public TextMeshProUGUI lbl_speed;

	public void UpdateSpeed()
	{
		float ratio = Mathf.Clamp01(Mathf.Abs(currentSpeed) / maxSpeed);
		needle.localRotation = Quaternion.Euler(0f, 0f, 120f - 240f * ratio);
		lbl_speed.text = Mathf.RoundToInt(Mathf.Abs(currentSpeed)).ToString();
	}
}
