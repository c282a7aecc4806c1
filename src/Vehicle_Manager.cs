using UnityEngine;

/// <summary>
/// Shows the player car's model for the selected character and hides the others. The shown
/// model's Car_Trigger registers itself with the car; the path takes the vehicle's look.
/// </summary>
public class Vehicle_Manager : MonoBehaviour
{
	public static Vehicle_Manager instance;

	public GameObject[] vehicles;

	void Awake()
	{
		instance = this;
	}

	public void Select_Click(int index)
	{
		for (int i = 0; i < vehicles.Length; i++)
		{
			if (i != index)
				vehicles[i].SetActive(false);
		}
		vehicles[index].SetActive(true);
		Path_Manager.instance.currentPathType = Characters_cls.instance.ch_Items[index].path_Type;
		Path_Manager.instance.Refresh_Placed_Parts();
	}
}
