/*
 * Plays the online mode against three AI cars with the default seed: Online saves mode_game as 1
 * on a finished tutorial, and Ai picks one AI car's printed line, from which position, angle,
 * flips, time, rank and state are read. Outcomes are forced by crash on an AI car or by the player
 * releasing and falling behind.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The online race against the three AI cars, played from the example with a fixed seed.</summary>
public class OnlineRaceTests
{
	static Game Online() { return new Game().Saved("isTutorialDone", "1", "HighScore", "1000", "mode_game", "1"); }

	const string NoBooster = "click btn_NoThanksBooster";

	static string Ai(string screen, int index) { return screen.Split('\n').First(l => l.StartsWith("ai " + index + " ")); }

	[Theory]
	[InlineData("SINGLE", "x -12.0 y 0.0 angle 0 z 0.0", "x -6.0 y 0.0 angle 0 z 0.0", "x 6.0 y 0.0 angle 0 z 0.0")]
	[InlineData("MULTI", "x 0.0 y 0.0 angle 0 z -3.0", "x 0.0 y 0.0 angle 0 z 3.0", "x 0.0 y 0.0 angle 0 z 6.0")]
	[InlineData("DUAL", "x -6.0 y 0.0 angle 0 z 3.0", "x -6.0 y 0.0 angle 0 z 0.0", "x 0.0 y 0.0 angle 0 z 3.0")]
	public void Choosing_online_puts_the_named_AI_cars_on_their_slots_and_solo_hides_them(string lanes, string ai1, string ai2, string ai3)
	{
		using Game game = new Game().Saved("isTutorialDone", "1").Option("--lanes " + lanes);
		// The --lanes option sets the layout; each row gives the slots of AI cars 1 to 3, and
		// switching back to solo removes the cars and their name labels.
		string[] s = Game.Screens(game.Play(NoBooster, "hud", "click btn_Online", "hud", "click btn_Solo", "hud"));
		Assert.DoesNotContain("ai 1", s[0]);
		Assert.Contains(ai1, Ai(s[1], 1));
		Assert.Contains(ai2, Ai(s[1], 2));
		Assert.Contains(ai3, Ai(s[1], 3));
		Assert.Matches("label lbl_AI_Name_1: [A-Z][a-z]+", s[1]);
		Assert.Contains("label lbl_OnlineSelected: ONLINE", s[1]);
		Assert.DoesNotContain("ai 1", s[2]);
		Assert.DoesNotContain("lbl_AI_Name", s[2]);
	}

	[Fact]
	public void A_touch_counts_down_then_the_AI_cars_drive_jump_and_flip_by_themselves()
	{
		using Game game = Online();
		string[] s = Game.Screens(game.Play(NoBooster, "hud", "touch", "wait 1.2", "hud", "wait 3", "hud", "wait 8", "hud"));
		Assert.Contains("label lbl_countdown: 2", s[1]);
		// The score label prints empty while the countdown shows 2, 1.2 s after the touch.
		Assert.Contains("label lbl_score: \n", s[1]);
		Assert.Contains("LEVEL_RUNNING", Ai(s[2], 1));
		for (int i = 1; i <= 3; i++)
			Assert.True(Game.Value(Ai(s[2], i), " x ") > 10, "AI " + i + " drives");
		// Flips are summed, so one flipping car is enough.
		Assert.True(Enumerable.Range(1, 3).Sum(i => Game.Value(Ai(s[3], i), " flips ")) > 0, "the AI cars flip");
	}

	[Fact]
	public void An_AI_car_landing_on_its_roof_is_righted()
	{
		using Game game = Online();
		// crash 2 overturns AI car 2; two seconds later it is upright, grounded and further along.
		string[] s = Game.Screens(game.Play(NoBooster, "touch", "wait 4", "crash 2", "wait 0.2", "hud", "wait 2", "hud"));
		Assert.Contains("angle 180", Ai(s[0], 2));
		Assert.Contains("y 0.0 angle 0 ", Ai(s[1], 2));
		Assert.True(Game.Value(Ai(s[1], 2), " x ") > Game.Value(Ai(s[0], 2), " x "), "it drives on");
	}

	[Fact]
	public void Finishing_first_passes_the_level_resets_the_tries_and_shows_the_placement_then_the_coin_window_and_ranks_the_rest()
	{
		using Game game = Online().Saved("ai_tryCount", "2");
		// With two tries saved and car 2 overturned, the player wins: level 2, tries back to 0,
		// car 2 still running at rank 4, and the placement window gives way to the coin window
		// within 1.5 s.
		string output = game.Play(NoBooster, "touch", "wait 4", "crash 2", "wait 4.8", "hud", "wait 1.5", "hud");
		string[] s = Game.Screens(output);
		Assert.Contains("sound clip_LevelComplete", output);
		Assert.Contains("label lbl_currentLevel: 2", s[0]);
		Assert.Contains("panel placementWindow", s[0]);
		Assert.Contains("label lbl_placement: #1", s[0]);
		Assert.Contains("race player rank 1 LEVEL_FINISH tries 0", s[0]);
		Assert.Matches("ai 2 .* rank 4 LEVEL_RUNNING", s[0]);
		Assert.DoesNotContain("placementWindow", s[1]);
		Assert.Contains("panel coinWindow", s[1]);
		Assert.Contains("label lbl_multiplier", s[1]);
	}

	[Fact]
	public void Finishing_behind_the_AI_cars_fails_counts_a_try_and_ranks_finishers_by_time()
	{
		using Game game = Online();
		// Releasing for three seconds lets the AI cars pass: rank 4, tries 1, level still 1.
		string output = game.Play(NoBooster, "touch", "wait 3", "release", "wait 3", "touch", "wait 6", "hud");
		string screen = Game.Screens(output)[0];
		Assert.Contains("race player rank 4 LEVEL_FINISH tries 1", screen);
		Assert.Contains("label lbl_currentLevel: 1", screen);
		Assert.Contains("panel coinWindow", screen);
		// Finished AI cars ordered by time must hold ranks 1, 2 and 3 in that order.
		var byTime = Enumerable.Range(1, 3).Select(i => Ai(screen, i)).Where(l => l.Contains("LEVEL_FINISH")).OrderBy(l => Game.Value(l, " time ")).Select(l => (int)Game.Value(l, " rank "));
		Assert.Equal(new[] { 1, 2, 3 }, byTime);
	}

	[Fact]
	public void An_empty_tank_online_fails_the_race()
	{
		using Game game = Online().Constant("FUEL_BASE", "2");
		string output = game.Play(NoBooster, "touch", "wait 8", "hud");
		// An empty tank ends the race while still running and counts a try; the rank digit is not
		// checked.
		Assert.Matches("race player rank . LEVEL_RUNNING tries 1", Game.Screens(output)[0]);
		Assert.Contains("panel coinWindow", Game.Screens(output)[0]);
	}

	[Fact]
	public void After_collect_the_AI_cars_are_back_on_their_slots_with_new_names_and_no_ranks()
	{
		using Game game = Online();
		string[] s = Game.Screens(game.Play(NoBooster, "hud", "touch", "wait 3", "release", "wait 3", "touch", "wait 6", "release", "wait 1.5", "click btn_Collect", "wait 3", "hud"));
		// Names joins the three AI names so new ones after collect are detected.
		string Names(string screen) => string.Join(",", Regex.Matches(screen, "lbl_AI_Name_.: (\\w+)").Select(m => m.Groups[1].Value));
		Assert.NotEqual(Names(s[0]), Names(s[1]));
		Assert.Contains("race player rank 0 LEVEL_IDEAL", s[1]);
		for (int i = 1; i <= 3; i++)
		{
			// Car 1 expects -3.0, car 2 3*(2-1) = 3.0, car 3 6.0: the same slots as the MULTI row
			// above.
			Assert.Contains("x 0.0 y 0.0 angle 0 z " + (i == 1 ? "-3.0" : (3 * (i - 1)).ToString("0.0")), Ai(s[1], i));
			Assert.Contains("rank 0 LEVEL_IDEAL", Ai(s[1], i));
		}
	}
}
