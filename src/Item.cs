using UnityEngine;
using TMPro;

/// <summary>
/// One upgrade (speed, fuel or coins). Its level is saved; its cost grows with the level by the
/// XML constants. Buying pays through the shop coin update, or plays the error sound when short.
/// </summary>
public class Item : MonoBehaviour
{
	public enum ITEMTYPE
	{
		SPEED,
		FUEL,
		COIN
	}

	public ITEMTYPE itemType;
	public int level;
	public float currentCost;
	// Upgrades bought so far, counted from the saved levels.
	public static int totalUpgradeCounter;

	public TextMeshProUGUI lbl_level;
	public TextMeshProUGUI lbl_cost;

	void Awake()
	{
		level = PlayerPrefs.GetInt("item_" + itemType.ToString(), 0);
		totalUpgradeCounter += level;
	}

	// Cost = UPGRADE_COST_BASE * UPGRADE_COST_FACTOR^level, rounded half to even: base 50 and factor
	// 1.5 give 50, 75, 112 ...
	public void on_XML_Update()
	{
		currentCost = Mathf.Round(XML_CONSTANTS.instance.VARIABLE.UPGRADE_COST_BASE * Mathf.Pow(XML_CONSTANTS.instance.VARIABLE.UPGRADE_COST_FACTOR, level));
		lbl_level.text = "LVL " + (level + 1).ToString();
		lbl_cost.text = "<sprite=0>" + RDGlobal.FormatNumber_Without_Decimal_Zero(currentCost);
	}

	public void Upgrade_Click()
	{
		if (currentCost > Inventory_Manager.coinCount)
		{
			AudioManager.instance.PlayOneShot(AudioManager.instance.clip_Error);
			CustomHaptic.instance.Trigger_Error();
			return;
		}
		Inventory_Manager.instance.CoinUpdate_Shop(-currentCost, true);
		level++;
		totalUpgradeCounter++;
		WriteData();
		on_XML_Update();
		Doozy_Manager.instance.mainMenu.rd_UpgradeTutorial.CustomDisable();
	}

	public void WriteData()
	{
		PlayerPrefs.SetInt("item_" + itemType.ToString(), level);
		iCloud_Manager.instance.Write_iCloud_Key("item_" + itemType.ToString(), level.ToString());
	}

	// A higher cloud level replaces the local one, so progress never goes backwards.
	public void Load_iCloud_Progress()
	{
		int cloudLevel = iCloud_Manager.instance.ReadKey_Integer("item_" + itemType.ToString());
		if (cloudLevel > level)
		{
			totalUpgradeCounter += cloudLevel - level;
			level = cloudLevel;
			WriteData();
		}
		on_XML_Update();
	}
}
