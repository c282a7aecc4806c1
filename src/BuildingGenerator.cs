using UnityEngine;

/// <summary>
/// Places the next city part of every shown city once the car comes within aheadDistance of the
/// last part placed there, so the city keeps pace with the car.
/// </summary>
public class BuildingGenerator : MonoBehaviour
{
	public static BuildingGenerator instance;

	public float aheadDistance = 120f;

	void Awake()
	{
		instance = this;
	}

	// Nothing is kept here to reset: the next part is due by the city's last part, which
	// CityGenerator.ResetAll_City lays again from the start.
	public void ResetBuilding()
	{
	}

	void Update()
	{
		foreach (City city in CityGenerator.instance.Cities)
		{
			Transform last = city.cityPart[(city.cityPartIndex + city.cityPart.Length - 1) % city.cityPart.Length].transform;
			if (city.gameObject.activeInHierarchy && last.position.x < Car.instance.transform.position.x + aheadDistance)
				city.Place_City();
		}
	}
}
