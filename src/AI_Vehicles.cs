using UnityEngine;

/// <summary>
/// The vehicle models of one AI car and the type of the one shown. Showing a model enables its
/// Car_Trigger, which registers itself with the AI car.
/// </summary>
public class AI_Vehicles : MonoBehaviour
{
	public Character_Item.CHARTYPE ai_Char_Type;
	public GameObject[] vehicles;
	public Character_Item.CHARTYPE[] vehicleTypes;

	public void Show(int index)
	{
		for (int i = 0; i < vehicles.Length; i++)
		{
			if (i != index)
				vehicles[i].SetActive(false);
		}
		ai_Char_Type = vehicleTypes[index];
		vehicles[index].SetActive(true);
	}

	public void ShowRandom()
	{
		Show(Random.Range(0, vehicles.Length));
	}
}
