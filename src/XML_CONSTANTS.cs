/*
 * Reads the game's tuning values from an XML text asset into one shared VARIABLES object during
 * Awake, then raises on_XML_Loaded in Start. Each XML name is matched to a VARIABLES field by
 * reflection, so it must equal a public field name exactly. Character unlock rules are collected
 * in document order. Update_Local_Variables later turns inventory upgrade levels into the three
 * local factors.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// The game's tuning constants, read from the shipped XML file. Subscribers of on_XML_Loaded hear
/// of it in Start, after their own Awake has run.
/// </summary>
public class XML_CONSTANTS : MonoBehaviour
{
	public static XML_CONSTANTS instance;
	public static event System.Action on_XML_Loaded;

	public TextAsset xmlFile;

	[System.Serializable]
	public class CHARACTER
	{
		public Character_Item.UNLOCKTYPE TYPE;
		public int VIDEO_R;
		public float COIN_R;
		public int LEVEL_R;
	}

	[System.Serializable]
	public class VARIABLES
	{
		public float GRAVITY_SCALE;
		public float LINEAR_DRAG;
		public float ANGULAR_DRAG;
		public float SPEED_BASE;
		public float SPEED_POWER_FACTOR;
		public float SPEED_LIMIT_VELOCITY;
		public float SPEED_FLIP_SPEED;
		public float FUEL_BASE;
		public float FUEL_POWER_FACTOR;
		public float FUEL_DECREASE_FACTOR;
		public float COIN_BASE;
		public float COIN_POWER_FACTOR;
		public bool COIN_BEIZER_ENABLED;
		public float LEVEL_BASE;
		public float LEVEL_MULTIPLIER;
		public float LEVEL_POWER_FACTOR;
		public float PERFECT_CHECKTIME;
		public float FLIP_WINDOW_TIME;
		public float ZERO_ANGULAR_TIME;
		public float CONTINUE_PERCENTAGE;
		public int CONTINUE_FREQUENCY;
		public int FREE_REVIVE_FREQUENCY;
		public int FREQUENCY_TYPE;
		public int FREQUENCY_NUMBER;
		public float FREQUENCY_DURATION;
		public float UPGRADE_COST_BASE;
		public float UPGRADE_COST_FACTOR;
		public float UPGRADE_STEP;
		/// <summary>
		/// These start at 1, so until Update_Local_Variables runs they leave the base values
		/// unchanged.
		/// </summary>
		public float local_speed_factor = 1f;
		public float local_fuel_Capacity = 1f;
		public float local_coin_factor = 1f;
		/// <summary>
		/// An empty array rather than null, so code that reads characters before parsing sees a
		/// length of zero.
		/// </summary>
		public CHARACTER[] characters = new CHARACTER[0];
	}

	public VARIABLES VARIABLE = new VARIABLES();

	void Awake()
	{
		instance = this;
		Read_XML();
	}

	void Start()
	{
		on_XML_Loaded?.Invoke();
	}

	// Each <VARIABLE NAME="..." VALUE="..."/> sets the field of that name; each <CHARACTER/> adds
	// the unlock rule of the next character index.
	void Read_XML()
	{
		XElement root = XElement.Parse(xmlFile.text);
		// Invariant culture, so a value such as "0.5" parses the same on a device whose locale
		// uses a decimal comma.
		System.Globalization.CultureInfo c = System.Globalization.CultureInfo.InvariantCulture;
		foreach (XElement e in root.Elements("VARIABLE"))
		{
			// GetField finds only public fields, so an unknown NAME gives null and SetValue then
			// throws.
			FieldInfo f = typeof(VARIABLES).GetField((string)e.Attribute("NAME"));
			f.SetValue(VARIABLE, System.Convert.ChangeType((string)e.Attribute("VALUE"), f.FieldType, c));
		}
		List<CHARACTER> list = new List<CHARACTER>();
		foreach (XElement e in root.Elements("CHARACTER"))
		{
			CHARACTER ch = new CHARACTER();
			// Enum.Parse is case-sensitive here, so TYPE must spell a member name exactly.
			ch.TYPE = (Character_Item.UNLOCKTYPE)System.Enum.Parse(typeof(Character_Item.UNLOCKTYPE), (string)e.Attribute("TYPE"));
			// The explicit XAttribute casts throw when the attribute is missing.
			ch.VIDEO_R = (int)e.Attribute("VIDEO_R");
			ch.COIN_R = (float)e.Attribute("COIN_R");
			ch.LEVEL_R = (int)e.Attribute("LEVEL_R");
			list.Add(ch);
		}
		VARIABLE.characters = list.ToArray();
	}

	// Each upgrade level adds UPGRADE_STEP to its factor, so level 0 leaves the base values.
	public void Update_Local_Variables()
	{
		foreach (Item item in Inventory_Manager.instance.INVENTORY_ITMES)
		{
			// For example, level 3 with UPGRADE_STEP 0.1 gives 1.3. If two items share a type, the
			// later one wins.
			float factor = 1f + item.level * VARIABLE.UPGRADE_STEP;
			if (item.itemType == Item.ITEMTYPE.SPEED)
				VARIABLE.local_speed_factor = factor;
			else if (item.itemType == Item.ITEMTYPE.FUEL)
				VARIABLE.local_fuel_Capacity = factor;
			else if (item.itemType == Item.ITEMTYPE.COIN)
				VARIABLE.local_coin_factor = factor;
		}
	}
}
