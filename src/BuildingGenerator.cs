using UnityEngine;

/// <summary>
/// Places the next city part of every shown city each time the car has driven placeInterval
/// further.
/// </summary>
public class BuildingGenerator : MonoBehaviour
{
	public static BuildingGenerator instance;

	public float placeInterval = 100f;
	float nextPlaceX;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		ResetBuilding();
	}

	public void ResetBuilding()
	{
		nextPlaceX = Car.instance.transform.position.x + placeInterval;
	}

	void Update()
	{
		while (Car.instance.transform.position.x >= nextPlaceX)
		{
			nextPlaceX += placeInterval;
			foreach (City city in CityGenerator.instance.Cities)
			{
				if (city.gameObject.activeInHierarchy)
					city.Place_City();
			}
		}
	}
}
