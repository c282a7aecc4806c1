using UnityEngine;

/// <summary>
/// Sits on the level-end detector. Once per level, when the car comes within placeDistance of it,
/// the finish object is put on the track there.
/// </summary>
public class LevelEndTrigger : MonoBehaviour
{
	public static bool isPlaced;
	public float placeDistance = 300f;

	void Update()
	{
		if (isPlaced || !GameData.isStarted)
			return;
		if (transform.position.x - Car.instance.transform.position.x < placeDistance)
		{
			Vector3 pos = Car.instance._levelEndObject.transform.position;
			pos.x = transform.position.x;
			Car.instance._levelEndObject.transform.position = pos;
			isPlaced = true;
		}
	}
}
