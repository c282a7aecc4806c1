/*
 * Plays solo runs through Game from a phone whose tutorial is done and whose best is 1000. Scripts
 * hold, release, jump, hit pickups and crash, then read car, fuel, coins and panels from the
 * printed screens; Constant lowers fuel, burn or ad frequency where a case needs it. Some tests
 * relaunch on the same prefs file to check what was saved.
 */
using Xunit;

/// <summary>The solo run, played from the example: a phone whose tutorial is done, best far away.</summary>
public class SoloRunTests
{
	static Game Veteran(params string[] more)
	{
		var game = new Game().Saved("isTutorialDone", "1", "HighScore", "1000");
		return more.Length > 0 ? game.Saved(more) : game;
	}

	const string NoBooster = "click btn_NoThanksBooster";

	[Fact]
	public void A_touch_counts_down_then_holding_drives_and_burns_fuel_and_releasing_coasts()
	{
		using Game game = Veteran();
		// 0.2 s after the touch the countdown shows 3 and the best is hidden; by 3.2 s the run is
		// on, burning fuel above speed 20.
		string[] s = Game.Screens(game.Play(NoBooster, "touch", "wait 0.2", "hud", "wait 3", "hud", "release", "wait 0.1", "hud", "wait 1", "hud"));
		Assert.Contains("label lbl_countdown: 3", s[0]);
		Assert.DoesNotContain("label lbl_bestscore", s[0]);
		Assert.DoesNotContain("label lbl_countdown", s[1]);
		Assert.DoesNotContain("label lbl_SoloSelected", s[1]);
		Assert.True(Game.Value(s[1], "label lbl_score: ") > 0);
		Assert.True(Game.Value(s[1], "bar progress_level: ") > 0);
		Assert.True(Game.Value(s[1], "label lbl_fuelAmount: ") < 100);
		Assert.True(Game.Value(s[1], " speed ") > 20);
		// Fuel read 0.1 s and 1.1 s after the release must match while the car keeps moving
		// forward.
		Assert.Equal(Game.Value(s[2], " fuel "), Game.Value(s[3], " fuel "));
		Assert.True(Game.Value(s[3], "engine x ") > Game.Value(s[2], "engine x "));
	}

	[Fact]
	public void Flips_pay_coins_and_a_flat_landing_after_a_flip_refills_fuel_up_to_the_full_tank_with_rising_pitch()
	{
		using Game game = Veteran();
		// Game.Play joins commands with newlines, so each part of this one string becomes its own
		// command; it screens just after the release and 0.6 s after landing.
		string jump = "air\nwait 1.3\nrelease\nwait 0.1\nhud\nground\nwait 0.6\nhud\ntouch\nwait 0.5";
		string output = game.Play(NoBooster, "touch", "wait 2", jump, jump);
		string[] s = Game.Screens(output);
		Assert.Contains("label lbl_Coin_amount: +3<sprite=0>", s[0]);
		Assert.Contains("label lbl_coinCount: <sprite=0>33", s[1]);
		// The landing after a flip adds 6 fuel, checked to one decimal.
		Assert.Equal(Game.Value(s[0], " fuel ") + 6f, Game.Value(s[1], " fuel "), 1);
		Assert.Contains("label lbl_coinCount: <sprite=0>36", s[3]);
		Assert.Contains("sound perfect pitch 1.00", output);
		// The second perfect landing plays at pitch 1.20 after the first at 1.00.
		Assert.Contains("sound perfect pitch 1.20", output);

		using Game boosted = Veteran();
		string[] b = Game.Screens(boosted.Play("click btn_TakeBooster", "touch", "wait 2", jump));
		// Boosted, one flip pays 6: 30 becomes 36.
		Assert.Contains("label lbl_Coin_amount: +6<sprite=0>", b[0]);
		Assert.Contains("label lbl_coinCount: <sprite=0>36", b[1]);

		using Game nearlyFull = Veteran().Constant("FUEL_DECREASE_FACTOR", "0.1");
		string full = nearlyFull.Play(NoBooster, "touch", "wait 2", jump);
		Assert.Contains("sound perfect", full);
		// With burn cut to 0.1 the tank is nearly full, and the refill stops at the 120 capacity.
		Assert.Contains(" fuel 120.0/120.0 ", Game.Screens(full)[1]);
	}

	[Fact]
	public void A_landing_without_a_flip_or_too_soon_is_not_perfect()
	{
		using Game game = Veteran();
		// The first landing follows no flip, the car being released before it is airborne; the
		// second holds only 0.7 s in the air, against the 1.3 s the other jumps use.
		string output = game.Play(NoBooster, "touch", "wait 2", "release", "air", "wait 1.3", "ground", "wait 0.6", "touch", "air", "wait 0.7", "release", "ground", "wait 0.6", "hud");
		Assert.DoesNotContain("sound perfect", output);
	}

	[Fact]
	public void Pickups_a_coin_adds_one_a_boost_pad_pushes_and_a_fire_ring_fades_away()
	{
		using Game game = Veteran();
		// A coin makes 30 into 31; a boost pad adds over 10 speed; a fire ring leaves the count
		// one lower after 0.5 s.
		string[] s = Game.Screens(game.Play(NoBooster, "touch", "wait 2.5", "release", "hud", "hit Coin", "wait 1", "hud", "hit BoostPad", "hud", "hit FireRing", "wait 0.5", "hud"));
		Assert.Contains("label lbl_coinCount: <sprite=0>31", s[1]);
		Assert.True(Game.Value(s[2], " speed ") > Game.Value(s[1], " speed ") + 10);
		Assert.Equal(Game.Value(s[2], " fire rings ") - 1, Game.Value(s[3], " fire rings "));
	}

	[Fact]
	public void Reaching_the_target_finishes_the_level_inside_the_run()
	{
		using Game game = Veteran();
		// The first finish line is at x 200; by 8.5 s the level-2 message shows, the detector sits
		// between 750 and 800 and the level bar is below half; by 14.5 s the message is gone, the
		// finish line is at the detector and no coin window has opened.
		string[] s = Game.Screens(game.Play(NoBooster, "touch", "wait 2.5", "hud", "wait 6", "hud", "wait 6", "hud"));
		Assert.Equal(200, Game.Value(s[0], "world finish x "));
		Assert.Contains("label lbl_levelComplete: Level 2", s[1]);
		Assert.Contains("label lbl_currentLevel: 2", s[1]);
		Assert.Contains("label lbl_destLevel: 3", s[1]);
		float detector = Game.Value(s[1], " detector x ");
		Assert.True(detector > 750 && detector < 800, "the detector moves one level-2 target further: " + detector);
		Assert.True(Game.Value(s[1], "bar progress_level: ") < 0.5f);
		Assert.DoesNotContain("lbl_levelComplete", s[2]);
		Assert.Equal(detector, Game.Value(s[2], "world finish x "));
		Assert.DoesNotContain("panel coinWindow", s[2]);
	}

	[Fact]
	public void A_crash_past_half_the_level_offers_a_continue_that_refills_and_rights_the_car()
	{
		using Game game = Veteran();
		// After 6 s of driving the crash leaves the car upside down with the continue panel;
		// continuing refills to 100% and sets it upright on the ground.
		string[] s = Game.Screens(game.Play(NoBooster, "touch", "wait 6", "release", "crash", "wait 1.5", "hud", "click btn_Continue", "wait 1", "hud"));
		Assert.Contains("panel continuePanel", s[0]);
		Assert.Contains("angle 180", s[0]);
		Assert.DoesNotContain("panel continuePanel", s[1]);
		Assert.Contains("label lbl_fuelAmount: 100%", s[1]);
		Assert.Contains("angle 0", s[1]);
		Assert.Contains(" grounded", s[1]);
	}

	[Fact]
	public void No_thanks_then_collect_shows_the_run_coins_and_resets_to_the_menu()
	{
		using Game game = Veteran();
		// The coin window earns only the one coin hit; after collect the best stays 1000 and car,
		// fuel, bar and camera are back at the start with no panel.
		string[] s = Game.Screens(game.Play(NoBooster, "touch", "wait 3", "hit Coin", "wait 3", "release", "crash", "wait 1.5", "click btn_NoThanks", "wait 1.5", "hud", "click btn_Collect", "wait 3", "hud"));
		Assert.Contains("panel coinWindow", s[0]);
		Assert.Contains("label lbl_earnAmount: <sprite=0>1", s[0]);
		Assert.Contains("label lbl_bestscore: best 1000m", s[1]);
		Assert.Contains("label lbl_fuelAmount: 100%", s[1]);
		Assert.Contains("bar progress_level: 0.00", s[1]);
		Assert.Contains("engine x 0.0 y 0.0 angle 0 speed 0.0", s[1]);
		Assert.True(Game.Value(s[1], "camera (") < 1f, "the camera is back at the start");
		Assert.DoesNotContain("panel", s[1]);
	}

	[Fact]
	public void Letting_the_continue_offer_run_out_ends_the_run_in_the_coin_window()
	{
		using Game game = Veteran();
		// Six seconds without a click close the continue panel and open the coin window.
		string[] s = Game.Screens(game.Play(NoBooster, "touch", "wait 6", "release", "crash", "wait 1.5", "hud", "wait 6", "hud"));
		Assert.Contains("panel continuePanel", s[0]);
		Assert.DoesNotContain("continuePanel", s[1]);
		Assert.Contains("panel coinWindow", s[1]);
	}

	[Fact]
	public void A_level_reached_in_a_run_is_still_the_level_after_the_game_over_and_a_relaunch()
	{
		using Game game = Veteran();
		// The second Play is a relaunch that must still show level 2.
		game.Play(NoBooster, "touch", "wait 8", "release", "crash", "wait 2", "click btn_NoThanks", "wait 2", "click btn_Collect", "wait 3");
		Assert.Contains("label lbl_currentLevel: 2", Game.Screens(game.Play("hud"))[0]);
	}

	[Fact]
	public void The_pivot_multiplier_bought_with_a_video_multiplies_the_run_coins()
	{
		using Game game = Veteran();
		string[] s = Game.Screens(game.Play(NoBooster, "touch", "wait 3", "hit Coin", "wait 0.1", "hit Coin", "wait 1", "crash", "wait 2.5", "hud", "click btn_Multiply", "wait 1", "hud"));
		float multiplier = Game.Value(s[0], "label lbl_multiplier: x");
		// Two coins times the multiplier read from the screen must match the earned label and the
		// total over 30.
		Assert.Contains("label lbl_earnAmount: <sprite=0>" + 2 * multiplier, s[1]);
		Assert.Contains("label lbl_coinCount: <sprite=0>" + (30 + 2 * multiplier), s[1]);
	}

	[Fact]
	public void An_empty_tank_ends_the_run_once_the_car_slows()
	{
		using Game game = Veteran().Constant("FUEL_BASE", "2");
		// With a tank of 2 the car runs dry within 6 s without a crash, with the fuel game-over
		// sound and the coin window.
		string output = game.Play(NoBooster, "touch", "wait 6", "hud");
		Assert.Contains("sound clip_Fuel_Gameover", output);
		Assert.Contains("panel coinWindow", Game.Screens(output)[0]);
	}

	[Theory]
	[InlineData("a level finished earlier in the run", true, "touch|wait 7.5|release|crash|wait 2|hud")]
	[InlineData("too little of the level", false, "touch|wait 3|release|crash|wait 2|hud")]
	[InlineData("past half but no ads", false, "ads off|touch|wait 6|release|crash|wait 2|hud")]
	[InlineData("a second crash in the same run", false, "touch|wait 6|release|crash|wait 1.5|click btn_Continue|wait 1|touch|wait 1|crash|wait 2|hud")]
	public void The_continue_is_offered_only_when_its_conditions_hold(string why, bool offered, string script)
	{
		using Game game = Veteran();
		string screen = Game.Screens(game.Play((NoBooster + "|" + script).Split('|')))[0];
		// Together the two checks require exactly one of the continue panel and the coin window.
		Assert.True(offered == screen.Contains("panel continuePanel"), why);
		Assert.True(offered != screen.Contains("panel coinWindow"), why);
	}

	[Fact]
	public void Every_fifth_game_gets_a_free_revive_even_without_ads()
	{
		using Game game = Veteran("global_gameover_Counter", "4");
		// A saved counter of 4 makes this the fifth game; the revive is offered with ads off and a
		// crash at 3 s, which the theory above shows gets no offer otherwise.
		string[] s = Game.Screens(game.Play(NoBooster, "ads off", "touch", "wait 3", "release", "crash", "wait 2", "hud", "click btn_Continue", "wait 0.5", "hud"));
		Assert.Contains("panel continuePanel", s[0]);
		Assert.Contains("label lbl_FreeRevive: FREE", s[0]);
		Assert.Contains("label lbl_fuelAmount: 100%", s[1]);
	}

	[Theory]
	[InlineData("0", "4", "2", "", 1, "by games: the second game shows one")]
	[InlineData("0", "3", "2", "", 0, "never below level 4")]
	[InlineData("1", "4", "2", "", 0, "by time: two quick games show none")]
	[InlineData("1", "4", "9", "wait 20|", 1, "by time: a game after the duration shows one")]
	[InlineData("2", "4", "2", "", 1, "games or time: the count is enough")]
	[InlineData("2", "4", "9", "wait 20|", 1, "games or time: the time is enough")]
	public void Interstitials_follow_the_frequency_rules(string type, string level, string number, string between, int ads, string why)
	{
		using Game game = Veteran("currentLevel", level).Constant("FREQUENCY_TYPE", type).Constant("FREQUENCY_NUMBER", number).Constant("FREQUENCY_DURATION", "15");
		string oneGame = "touch|wait 2|release|crash|wait 2.5|click btn_Collect|wait 3|";
		string output = game.Play((NoBooster + "|" + oneGame + between + oneGame).Split('|'));
		// Ads are counted by splitting the output on the marker; the message carries the output.
		Assert.True(ads == output.Split("AD interstitial").Length - 1, why + ":\n" + output);
	}

	[Fact]
	public void No_interstitial_once_ads_are_removed()
	{
		using Game game = Veteran("currentLevel", "9", "isRemoveAd", "1").Constant("FREQUENCY_NUMBER", "1");
		string oneGame = "touch|wait 2|release|crash|wait 2.5|click btn_Collect|wait 3|";
		Assert.DoesNotContain("AD interstitial", game.Play((NoBooster + "|" + oneGame + oneGame).Split('|')));
	}

	[Fact]
	public void Passing_the_best_plays_the_effect_and_is_saved()
	{
		using Game game = new Game().Saved("isTutorialDone", "1", "HighScore", "5");
		// A best of 5 is passed within 4 s; after collect it must exceed 5 and reappear unchanged
		// after a relaunch.
		string output = game.Play(NoBooster, "touch", "wait 4", "hud", "release", "crash", "wait 2.5", "click btn_Collect", "wait 3", "hud");
		Assert.Contains("sound clip_NewHighScore", output);
		Assert.Contains("label lbl_bestscore: best", Game.Screens(output)[0]);
		float best = Game.Value(Game.Screens(output)[1], "label lbl_bestscore: best ");
		Assert.True(best > 5);
		Assert.Contains("label lbl_bestscore: best " + best + "m", Game.Screens(game.Play("hud"))[0]);
	}

	[Fact]
	public void On_level_1_the_tutorial_shows_speed_up_then_pauses_on_the_first_jump_until_a_touch()
	{
		using var game = new Game();
		string[] s = Game.Screens(game.Play("hud", "touch", "wait 2", "hud", "air", "wait 0.5", "hud", "release", "wait 1", "hud", "touch", "wait 0.5", "hud"));
		Assert.Contains("label lbl_Tutorial_SpeedUp: HOLD TO SPEED UP", s[0]);
		Assert.DoesNotContain("lbl_Tutorial_SpeedUp", s[1]);
		Assert.Contains("label lbl_Tutorial_Spin: HOLD IN THE AIR TO FLIP", s[2]);
		// Paused on the first jump, the value after at stays the same through the one-second wait,
		// and grows after a touch.
		Assert.Equal(Game.Value(s[2], " at "), Game.Value(s[3], " at "));
		Assert.DoesNotContain("lbl_Tutorial_Spin", s[4]);
		Assert.True(Game.Value(s[4], " at ") > Game.Value(s[3], " at "));
	}
}
