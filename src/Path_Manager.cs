using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the track: parts end to end from the start point, each at the previous part's lastNode,
/// placed ahead of the car (online, of the leading racer) and taken back once far behind it
/// (online, behind the last racer). Every boosterEvery-th part gets its boost pads. Lanes and the
/// path look follow the game mode and the selected vehicle.
/// </summary>
public class Path_Manager : MonoBehaviour
{
	public static Path_Manager instance;

	public enum LANETYPE
	{
		SINGLE,
		MULTI,
		DUAL
	}

	public enum PATHTYPE
	{
		NORMAL,
		HOVER,
		WHITE,
		ROLLER
	}

	public static int NUMBER_OF_LANES = 3;
	public static float AI_PATH_OFFSET = 3f;

	public Part[] parts;
	public LANETYPE laneType;
	public PATHTYPE currentPathType;
	public bool isTestMode;
	public Transform startPoint;
	public float aheadDistance = 400f;
	public float behindDistance = 150f;
	public int boosterEvery = 3;

	List<Part> placed = new List<Part>();
	int placedCount;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		ResetPath();
	}

	void Update()
	{
		float front = Car.instance.transform.position.x;
		float back = front;
		if (Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
		{
			foreach (playerInfo racer in AI_Manager.instance.playersInfo)
			{
				front = Mathf.Max(front, racer.transform.position.x);
				back = Mathf.Min(back, racer.transform.position.x);
			}
		}
		Lay(front, back);
	}

	// Takes back the parts far behind the last racer, then places parts ahead of the leading one.
	void Lay(float front, float back)
	{
		while (placed.Count > 1 && placed[0].lastNode.position.x < back - behindDistance)
		{
			placed[0].OnDePlaced();
			placed.RemoveAt(0);
		}
		while (placed.Count == 0 || placed[placed.Count - 1].lastNode.position.x < front + aheadDistance)
		{
			PlaceNext();
		}
	}

	// The track starts again at the start point, wherever the cars are.
	public void ResetPath()
	{
		foreach (Part part in parts)
		{
			part.OnDePlaced();
		}
		placed.Clear();
		placedCount = 0;
		Lay(startPoint.position.x, startPoint.position.x);
	}

	// A free part at random (in test mode the first part is parts[0], the one placed first in the
	// editor); when none is free the oldest placed part is taken back for it.
	void PlaceNext()
	{
		List<Part> free = new List<Part>();
		foreach (Part p in parts)
		{
			if (p.isAvaialbe && !placed.Contains(p))
				free.Add(p);
		}
		Part part;
		if (free.Count > 0)
		{
			part = isTestMode && placed.Count == 0 ? parts[0] : free[Random.Range(0, free.Count)];
		}
		else
		{
			part = placed[0];
			placed.RemoveAt(0);
			part.OnDePlaced();
		}
		part.transform.position = placed.Count == 0 ? startPoint.position : placed[placed.Count - 1].lastNode.position;
		part.OnPlaced();
		Set_Path_Type(part);
		part.Set_Lane_Type();
		placedCount++;
		if (placedCount % boosterEvery == 0)
		{
			part.ActivateBooster();
		}
		placed.Add(part);
	}

	void Set_Path_Type(Part part)
	{
		if (currentPathType == PATHTYPE.ROLLER)
			part.SwitchRollerMode();
		else if (currentPathType == PATHTYPE.HOVER)
			part.SwitchHoverMode();
		else if (currentPathType == PATHTYPE.WHITE)
			part.SwitchWhiteMode();
		else
			part.SwitchNormalMode();
	}

	// Gives the parts on the track the look of the current path type and the lanes of the mode.
	public void Refresh_Placed_Parts()
	{
		foreach (Part part in placed)
		{
			Set_Path_Type(part);
			part.Set_Lane_Type();
		}
	}

	public void Editor_Place_Part(Part part)
	{
		int index = System.Array.IndexOf(parts, part);
		parts[index] = parts[0];
		parts[0] = part;
		part.transform.position = startPoint.position;
	}
}
