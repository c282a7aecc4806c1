/*
 * Drives the challenge flow through Game: each phone is saved with the tutorial done, a best of
 * 1000 and a challenge index, then plays scripts built from Start, Jump and End, and the tests
 * read labels and bars from the printed screens. Separate Play calls on one Game are separate
 * launches sharing one prefs file, which is how carry-over across relaunches is checked.
 */
using Xunit;

/// <summary>Challenges, their skip and the boosters, played from the example.</summary>
public class ChallengeTests
{
	static Game At(int challenge, params string[] more)
	{
		return new Game().Saved("isTutorialDone", "1", "HighScore", "1000", "challengeIndex", challenge.ToString()).Saved(more);
	}

	const string Start = "click btn_NoThanksBooster|touch|wait 2|";
	/// <summary>
	/// The data below counts each Jump as one flip, e.g. two jumps give 2 of challenge 3's 20
	/// flips.
	/// </summary>
	const string Jump = "air|wait 1.3|release|ground|wait 0.6|touch|";
	/// <summary>
	/// Ends a run by crashing, declining the continue and collecting, with waits between the
	/// panels.
	/// </summary>
	const string End = "release|crash|wait 2|click btn_NoThanks|wait 2|click btn_Collect|wait 3|";

	static string[] Play(Game game, string script) { return Game.Screens(game.Play(script.Split('|'))); }

	[Fact]
	public void The_home_panel_names_the_challenge_and_gives_way_to_the_progress_panel_after_six_seconds()
	{
		using Game game = At(1);
		// The description still shows seven seconds in and one second after the booster is
		// declined, and is gone six seconds later, so the six seconds run from the decline.
		string[] s = Play(game, "hud|wait 7|hud|click btn_NoThanksBooster|wait 1|hud|wait 6|hud");
		Assert.Contains("label lbl_challengeHeader: CHALLENGE 1", s[0]);
		Assert.Contains("label lbl_challengeDescription: DO 5 FLIPS IN ONE GAME", s[0]);
		Assert.Contains("lbl_challengeDescription", s[1]);
		Assert.Contains("lbl_challengeDescription", s[2]);
		Assert.DoesNotContain("lbl_challengeDescription", s[3]);
		Assert.Contains("label lbl_challengeHeaderInGame: CHALLENGE 1", s[3]);
		Assert.Contains("bar progress_challengeInGame: 0.00", s[3]);
		// A phone with nothing saved prints no challenge text.
		using var fresh = new Game();
		Assert.DoesNotContain("challenge", Play(fresh, "hud")[0]);
	}

	[Theory]
	[InlineData(1, Start + Jump + Jump + Jump + End, 0f)]
	[InlineData(3, Start + Jump + Jump + End, 0.10f)]
	[InlineData(6, Start + "hit Coin|" + End, 0.05f)]
	[InlineData(9, Start + Jump + End, 0.07f)]
	public void Totals_carry_over_games_and_relaunches_while_counts_of_one_game_restart(int challenge, string script, float after)
	{
		using Game game = At(challenge);
		// Worked values: 3 flips leave 0 because a one-game count restarts; 2 of 20 total flips
		// give 0.10, 1 of 20 coins 0.05 and 1 of 15 perfect landings 0.0667, compared to two
		// decimals. The second Play is a relaunch and must show the same bar.
		Assert.Equal(after, Game.Value(Play(game, script + "hud")[0], "bar progress_challenge: "), 2);
		Assert.Equal(after, Game.Value(Play(game, "hud")[0], "bar progress_challenge: "), 2);
	}

	const string FiveJumps = Jump + Jump + Jump + Jump + Jump;

	[Theory]
	[InlineData(1, FiveJumps, 12, 15, "TRAVEL 100m IN ONE GAME")]
	[InlineData(2, "wait 24|", 12, 0, "DO 20 FLIPS IN TOTAL")]
	[InlineData(3, FiveJumps, 24, 15, "MAKE 4 PERFECT LANDINGS IN ONE GAME")]
	[InlineData(6, "hit Coin|", 24, 1, "TRAVEL 300m IN TOTAL")]
	public void Completing_a_challenge_pays_its_reward_and_the_next_one_follows_the_game_over(int challenge, string play, int reward, int runCoins, string next)
	{
		using Game game = At(challenge, "ac_TotalFlip", "15", "ac_TotalCoin", "19", "item_FUEL", "3");
		// The saved totals sit one short: 15 flips plus five make challenge 3's 20, and 19 coins
		// plus one hit make challenge 6's 20.
		string output = game.Play((Start + play + "hud|" + End + "hud").Split('|'));
		string[] s = Game.Screens(output);
		Assert.Contains("sound clip_ChallengeComplete", output);
		Assert.Contains("label lbl_challengeComplete: CHALLENGE COMPLETE!", s[0]);
		Assert.Contains("label lbl_challengeAmount: +" + reward + "<sprite=0>", s[0]);
		// The starting 30, plus the run's coins (three per flip, so 15 for five jumps), plus the
		// reward; challenge 1 gives 30 + 15 + 12 = 57.
		Assert.Contains("label lbl_coinCount: <sprite=0>" + (30 + runCoins + reward), s[1]);
		Assert.Contains("label lbl_challengeHeader: CHALLENGE " + (challenge + 1), s[1]);
		Assert.Contains("label lbl_challengeDescription: " + next, s[1]);
		Assert.Contains("bar progress_challenge: 0.00", s[1]);
	}

	[Theory]
	[InlineData(1, "DO 5 FLIPS IN ONE GAME")]
	[InlineData(2, "TRAVEL 100m IN ONE GAME")]
	[InlineData(3, "DO 20 FLIPS IN TOTAL")]
	[InlineData(4, "MAKE 4 PERFECT LANDINGS IN ONE GAME")]
	[InlineData(5, "DO 2 DOUBLE FLIPS IN ONE GAME")]
	[InlineData(6, "GET 20 COINS IN TOTAL")]
	[InlineData(7, "TRAVEL 300m IN TOTAL")]
	[InlineData(8, "DO 2 TRIPLE FLIPS IN TOTAL")]
	[InlineData(9, "MAKE 15 PERFECT LANDINGS IN TOTAL")]
	[InlineData(21, "DO 10 FLIPS IN ONE GAME")]
	public void Each_challenge_reads_its_type_and_the_list_repeats_with_growing_requirements(int challenge, string text)
	{
		using Game game = At(challenge);
		Assert.Contains("label lbl_challengeDescription: " + text, Play(game, "hud")[0]);
	}

	[Fact]
	public void A_skip_video_pays_the_reward_and_moves_on_after_three_seconds_and_without_ads_or_closed_early_it_does_not()
	{
		using Game game = At(1);
		// Screens in order: without ads the popup appears and nothing changes; a video cut short
		// by skipvideo pays nothing; a full video completes the challenge, 42 being 30 plus
		// challenge 1's reward of 12; three seconds on, challenge 2 is shown.
		string[] s = Play(game, Start + End + "ads off|click btn_SkipChallenge|wait 3.5|hud|click OK|ads on|skipvideo|click btn_SkipChallenge|wait 0.5|hud|wait 1|click btn_ShowChallenge|click btn_SkipChallenge|wait 0.5|hud|wait 3|hud");
		Assert.Contains("popup \"Sorry, video not available right now\" [OK]", s[0]);
		Assert.Contains("label lbl_challengeDescription: DO 5 FLIPS IN ONE GAME", s[0]);
		Assert.Contains("label lbl_challengeDescription: DO 5 FLIPS IN ONE GAME", s[1]);
		Assert.DoesNotContain("CHALLENGE COMPLETE!", s[1]);
		Assert.Contains("label lbl_coinCount: <sprite=0>30", s[1]);
		Assert.Contains("label lbl_challengeComplete: CHALLENGE COMPLETE!", s[2]);
		Assert.Contains("label lbl_coinCount: <sprite=0>42", s[2]);
		Assert.Contains("label lbl_challengeHeader: CHALLENGE 2", s[3]);
		Assert.Contains("label lbl_challengeDescription: TRAVEL 100m IN ONE GAME", s[3]);
	}

	[Fact]
	public void A_booster_taken_with_a_video_ticks_for_its_time_then_flips_pay_single_coins_and_no_thanks_shows_the_challenge_once()
	{
		using Game game = At(1);
		// Taking the booster removes its panel and starts a timer gone after 60 s; a flip after
		// that pays +3, not the +6 seen while boosted.
		string[] s = Play(game, "hud|click btn_TakeBooster|wait 1.5|hud|wait 60|hud|touch|wait 2|air|wait 1.3|release|wait 0.1|hud");
		Assert.Contains("panel boosterPanel", s[0]);
		Assert.DoesNotContain("boosterPanel", s[1]);
		Assert.Contains("label lbl_boosterTimer: 59s", s[1]);
		Assert.DoesNotContain("lbl_boosterTimer", s[2]);
		Assert.Contains("label lbl_Coin_amount: +3<sprite=0>", s[3]);
		using Game other = At(1);
		// Declining at five seconds, the description is still there five seconds on and gone 1.5 s
		// later.
		string[] t = Play(other, "wait 5|click btn_NoThanksBooster|wait 5|hud|wait 1.5|hud");
		Assert.Contains("lbl_challengeDescription", t[0]);
		Assert.DoesNotContain("lbl_challengeDescription", t[1]);
	}
}
