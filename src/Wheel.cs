using UnityEngine;

/// <summary>
/// Spins a wheel with the car's speed, which Car sets every physics step.
/// </summary>
public class Wheel : MonoBehaviour
{
	public static float speed;
	public float radius = 0.5f;

	void Update()
	{
		Vector3 e = transform.localEulerAngles;
		transform.localRotation = Quaternion.Euler(e.x, e.y, e.z - speed / radius * Mathf.Rad2Deg * Time.deltaTime);
	}
}
