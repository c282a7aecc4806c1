/*
 * Plays the vehicle shop, upgrades and gift through Game, starting each phone with the tutorial
 * done and a given coin count. Open declines the booster, opens the shop and waits; Item picks one
 * entry's printed line, whose scale and brightness tell centred, locked and unlocked apart.
 * Several tests launch more than once on the same prefs file to check what is saved.
 */
using System.Linq;
using Xunit;

/// <summary>The vehicle shop, the upgrades, the retention gifts and saving, played from the example.</summary>
public class GarageTests
{
	static Game Player(string coins, params string[] more)
	{
		return new Game().Saved("isTutorialDone", "1", "coinCount", coins).Saved(more);
	}

	const string Open = "click btn_NoThanksBooster|click btn_Vehicles|wait 1.2";

	static string[] Play(Game game, string script) { return Game.Screens(game.Play(script.Split('|'))); }

	/// <summary>
	/// The trailing space keeps index 1 from matching items 10 and up; First throws when the item
	/// is not printed.
	/// </summary>
	static string Item(string screen, int index) { return screen.Split('\n').First(l => l.StartsWith("shop item " + index + " ")); }

	[Fact]
	public void Scrolling_the_shop_selects_the_centred_vehicle_and_shows_the_button_of_its_state()
	{
		using Game game = Player("30");
		// Each scroll moves the centre on, passing the owned start vehicle, a coin vehicle, a
		// video vehicle, level vehicles and finally one with no buttons.
		string output = game.Play((Open + "|hud|scroll 1|hud|scroll 1|hud|scroll 1|hud|scroll 2|hud|scroll 1|hud").Split('|'));
		string[] s = Game.Screens(output);
		Assert.Contains("button btn_Select", s[0]);
		Assert.Contains("scale 1.00 brightness 0.00", Item(s[0], 0));
		// An unselected locked neighbour is shrunk to 0.40 and darkened to -0.65.
		Assert.Contains("scale 0.40 brightness -0.65", Item(s[0], 1));
		Assert.Contains("label lbl_Coin: <sprite=0>100 (alpha 0.65)", s[1]);
		Assert.Contains("scale 1.00 brightness -0.65", Item(s[1], 1));
		Assert.Contains("label lbl_Video: 3 LEFT", s[2]);
		Assert.Contains("label lbl_Level: LEVEL 3", s[3]);
		Assert.Contains("label lbl_Level: LEVEL 5", s[4]);
		Assert.DoesNotContain("shop item 5", s[4]);
		Assert.DoesNotContain("shop item 8", s[4]);
		Assert.Contains("scale 1.00", Item(s[5], 7));
		// No button may appear between the vehicle panel and the close button while item 7 is
		// centred.
		Assert.DoesNotContain("button btn_", s[5].Substring(s[5].IndexOf("panel character_RD"), s[5].IndexOf("button btn_CloseShop") - s[5].IndexOf("panel character_RD")));
		// Five scroll commands must give five swipe sounds, counted by splitting the output on the
		// sound name.
		Assert.Equal(5, output.Split("sound clip_Shop_Swipe").Length - 1);
	}

	[Fact]
	public void Buying_with_exactly_the_price_unlocks_after_a_moment_and_takes_it()
	{
		using Game game = Player("100");
		// Right after the click the vehicle is still dark; it unlocks only after the 0.8 s wait,
		// leaving 100 - 100 = 0 coins.
		string[] s = Play(game, Open + "|scroll 1|click btn_Coin|hud|wait 0.8|hud");
		Assert.Contains("brightness -0.65", Item(s[0], 1));
		Assert.Contains("brightness 0.00", Item(s[1], 1));
		Assert.Contains("button btn_Select", s[1]);
		Assert.Contains("label lbl_coinCount: <sprite=0>0", s[1]);
	}

	[Fact]
	public void Buying_with_too_few_coins_errs_and_opens_the_coin_shop_where_nothing_is_paid()
	{
		using Game game = Player("30");
		// 30 coins against a price of 100: the error sound plays and the coin shop opens with the
		// count untouched; closing it removes the panel.
		string output = game.Play((Open + "|scroll 1|click btn_Coin|wait 1|hud|click btn_CloseCoinShop|hud").Split('|'));
		string[] s = Game.Screens(output);
		Assert.Contains("sound clip_Error", output);
		Assert.Contains("panel coinShop", s[0]);
		Assert.Contains("label lbl_coinCount: <sprite=0>30", s[0]);
		Assert.Contains("brightness -0.65", Item(s[0], 1));
		Assert.DoesNotContain("coinShop", s[1]);
	}

	[Fact]
	public void Reward_videos_count_down_and_the_last_one_unlocks_and_without_ads_a_popup_says_so()
	{
		using Game game = Player("30");
		// One video leaves 2 of 3; with ads off a preloader shows first, then the popup, with the
		// count still 2; two more videos with ads on unlock it.
		string[] s = Play(game, Open + "|scroll 2|click btn_Video|hud|ads off|click btn_Video|wait 0.5|hud|wait 3|hud|click OK|ads on|click btn_Video|click btn_Video|hud");
		Assert.Contains("label lbl_Video: 2 LEFT", s[0]);
		Assert.Contains("preloader", s[1]);
		Assert.DoesNotContain("popup", s[1]);
		Assert.Contains("popup \"Sorry, video not available right now\" [OK]", s[2]);
		Assert.Contains("label lbl_Video: 2 LEFT", s[2]);
		Assert.Contains("button btn_Select", s[3]);
		Assert.Contains("brightness 0.00", Item(s[3], 2));
		Assert.DoesNotContain("popup", s[3]);
	}

	[Fact]
	public void A_level_vehicle_unlocks_once_the_level_is_reached_and_a_locked_one_errs()
	{
		using Game game = Player("30", "currentLevel", "3");
		// With level 3 saved, the LEVEL 3 vehicle is already unlocked, while clicking the LEVEL 5
		// one errs.
		string output = game.Play((Open + "|scroll 3|hud|scroll 2|click btn_Level|hud").Split('|'));
		string[] s = Game.Screens(output);
		Assert.Contains("button btn_Select", s[0]);
		Assert.Contains("brightness 0.00", Item(s[0], 3));
		Assert.Contains("label lbl_Level: LEVEL 5", s[1]);
		Assert.Contains("sound clip_Error", output);
	}

	[Theory]
	[InlineData(4, "Vehicle_4 footsteps", "bar progress_energy", "path NORMAL")]
	[InlineData(2, "Vehicle_2 engine", "bar progress_fuel", "path HOVER")]
	public void Selecting_a_vehicle_shows_its_model_sound_bar_and_path(int index, string model, string bar, string path)
	{
		using Game game = Player("30", "ScS" + index, "1");
		// ScS with the index is saved as 1 so btn_Select can be clicked on that vehicle; two
		// seconds after the touch it must exceed speed 5.
		string[] s = Play(game, Open + "|scroll " + index + "|click btn_Select|hud|touch|wait 2|hud");
		Assert.Contains("car " + index + " " + model, s[0]);
		Assert.Contains(bar, s[0]);
		Assert.Contains(path, s[0]);
		Assert.DoesNotContain("panel character_RD", s[0]);
		Assert.True(Game.Value(s[1], " speed ") > 5, "it drives");
	}

	[Fact]
	public void Upgrades_pay_their_cost_and_raise_speed_fuel_and_flip_coins_of_the_next_run()
	{
		using Game game = Player("150");
		// 150 coins buy the first level of all three upgrades down to 0, so the second speed level
		// at 75 errs; the run then shows a tank of 144 where the unupgraded one is 120, and flips
		// pay 4 instead of 3.
		string output = game.Play("click btn_NoThanksBooster", "click btn_UpgradeSpeed", "click btn_UpgradeFuel", "click btn_UpgradeCoin", "wait 1", "hud", "click btn_UpgradeSpeed", "wait 1", "hud", "touch", "wait 2", "hud");
		string[] s = Game.Screens(output);
		Assert.Contains("label lbl_coinCount: <sprite=0>0", s[0]);
		Assert.Contains("label lbl_CoinLevel: LVL 2", s[0]);
		Assert.Contains("label lbl_SpeedLevel: LVL 2", s[0]);
		Assert.Contains("label lbl_SpeedCost: <sprite=0>75", s[0]);
		Assert.Contains("sound clip_Error", output);
		Assert.Contains("label lbl_coinCount: <sprite=0>0", s[1]);
		Assert.Contains("label lbl_SpeedLevel: LVL 2", s[1]);
		Assert.Contains("/144.0 power 12.0 flip coins 4", s[2]);
	}

	[Fact]
	public void The_upgrade_hint_shows_at_a_reset_while_nothing_was_bought_and_the_cheapest_is_affordable()
	{
		// One run back to the menu: 60 coins shows the hint, 40 does not, and a saved fuel level
		// hides it even with 60.
		string run = "click btn_NoThanksBooster|touch|wait 2|release|crash|wait 2.5|click btn_Collect|wait 3|hud";
		using Game rich = Player("60");
		Assert.Contains("label lbl_UpgradeHint: UPGRADE!", Play(rich, run)[0]);
		using Game poor = Player("40");
		Assert.DoesNotContain("UpgradeHint", Play(poor, run)[0]);
		using Game upgraded = Player("60", "item_FUEL", "1");
		Assert.DoesNotContain("UpgradeHint", Play(upgraded, run)[0]);
	}

	[Fact]
	public void A_gift_due_shows_its_button_and_claiming_unlocks_and_shows_it_and_keeps_the_selection()
	{
		using Game game = Player("30");
		// Neither of the first two launches shows the gift button; the third, after their hours
		// commands, does.
		string first = Game.Screens(game.Play("wait 1", "hud", "hours 23"))[0];
		Assert.DoesNotContain("btn_Gift", first);
		Assert.DoesNotContain("btn_Gift", Game.Screens(game.Play("wait 1", "hud", "hours 2"))[0]);
		Assert.Contains("notification 0 in 863", first);
		Assert.Contains("notification 1 in 2591", first);
		// Claiming unlocks item 5 and centres it with btn_Select, yet after closing the shop car 0
		// is still on the track.
		string[] s = Play(game, "wait 1|hud|click btn_NoThanksBooster|click btn_Gift|wait 1|hud|click btn_CloseShop|hud");
		Assert.Contains("label lbl_giftNumber: 1", s[0]);
		Assert.DoesNotContain("notification 0", s[0]);
		Assert.Contains("notification 1 in 1", s[0]);
		Assert.Contains("scale 1.00 brightness 0.00", Item(s[1], 5));
		Assert.Contains("button btn_Select", s[1]);
		Assert.DoesNotContain("btn_Gift", s[2]);
		Assert.Contains("car 0 Vehicle_0", s[2]);
		// On a later launch only notification 1 may remain; removing that text must leave no
		// other.
		Assert.DoesNotContain("notification", Game.Screens(game.Play("wait 1", "hud"))[0].Replace("notification 1", ""));
	}

	[Fact]
	public void Progress_survives_a_relaunch()
	{
		using Game game = Player("400");
		// The first launch buys and selects vehicle 1, upgrades fuel, watches one video on vehicle
		// 2 and runs hours 25; the second claims the gift; the third checks it all.
		game.Play((Open + "|scroll 1|click btn_Coin|wait 0.5|click btn_Select|click btn_UpgradeFuel|click btn_Vehicles|scroll 1|click btn_Video|hours 25|pause").Split('|'));
		game.Play("click btn_NoThanksBooster", "click btn_Gift", "wait 1", "click btn_CloseShop");
		string[] s = Play(game, Open + "|hud|scroll 1|hud");
		// 400 less 100 for vehicle 1 and 50 for the fuel upgrade.
		Assert.Contains("label lbl_coinCount: <sprite=0>250", s[0]);
		Assert.Contains("car 1 Vehicle_1", s[0]);
		Assert.Contains("label lbl_FuelLevel: LVL 2", s[0]);
		Assert.Contains("brightness 0.00", Item(s[0], 5));
		Assert.DoesNotContain("btn_Gift", s[0]);
		Assert.Contains("label lbl_Video: 2 LEFT", s[1]);
	}
}
