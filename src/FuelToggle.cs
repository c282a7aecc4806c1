using UnityEngine;

/// <summary>
/// Shows the fuel bar for vehicles and the energy bar for people.
/// </summary>
public class FuelToggle : MonoBehaviour
{
	public static FuelToggle instance;

	public enum FUELMODE
	{
		FUEL,
		ENERGY
	}

	public FUELMODE _fuelmode;
	public GameObject fuelBar;
	public GameObject energyBar;

	void Awake()
	{
		instance = this;
	}

	public void Update_GUI()
	{
		fuelBar.SetActive(_fuelmode == FUELMODE.FUEL);
		energyBar.SetActive(_fuelmode == FUELMODE.ENERGY);
	}
}
