using UnityEngine;

/// <summary>
/// Turns the centred shop vehicle about y while enabled.
/// </summary>
public class prviewobjectRotate : MonoBehaviour
{
	public float speed = 40f;

	void Update()
	{
		Vector3 e = transform.localEulerAngles;
		transform.localRotation = Quaternion.Euler(e.x, e.y + speed * Time.unscaledDeltaTime, e.z);
	}
}
