/*
 * Runs a scripted Game through text commands and checks the screen text it prints for the track,
 * lanes, path looks, city parts, themes, fog, the camera and the editor buttons. Each test builds
 * a Game from saved preferences with Player and runs a '|'-separated script with Play. It then
 * picks lines out of each "hud" screen with Tracks and Line and reads numbers from them with
 * Game.Value. The tests treat s[0] as the first hud of the script, s[1] as the second, and so on.
 * The editor test uses Edit instead, which returns the whole printed output of its commands.
 */
using System.Linq;
using Xunit;

/// <summary>The track, lanes, path looks, city, themes, camera and the editor buttons, from the example.</summary>
public class WorldTests
{
	/// <summary>
	/// Every game starts with the tutorial done and a high score of 1000. The extra arguments are
	/// more key and value pairs that are saved on top.
	/// </summary>
	static Game Player(params string[] more) { return new Game().Saved("isTutorialDone", "1", "HighScore", "1000").Saved(more); }

	static string[] Play(Game game, string script) { return Game.Screens(game.Play(script.Split('|'))); }

	/// <summary>
	/// Keeps only the lines for placed track parts, one line per part.
	/// </summary>
	static string[] Tracks(string screen) { return screen.Split('\n').Where(l => l.StartsWith("track ")).ToArray(); }

	/// <summary>
	/// First throws when no line has the prefix, so a missing line fails the test at this point.
	/// </summary>
	static string Line(string screen, string start) { return screen.Split('\n').First(l => l.StartsWith(start)); }

	[Fact]
	public void The_track_is_laid_end_to_end_ahead_of_the_car_and_taken_back_behind_it()
	{
		using Game game = Player();
		string[] s = Play(game, "hud|click btn_NoThanksBooster|touch|wait 12|hud");
		string[] start = Tracks(s[0]), later = Tracks(s[1]);
		// The parts start at -50 and are 200 apart, so the first three sit at -50, 150 and 350.
		Assert.Equal(new float[] { -50, 150, 350 }, start.Select(t => Game.Value(t, " x ")));
		Assert.All(start, t => Assert.Contains(" coins 5 ", t));
		Assert.Contains("pads 0 ", start[2]);
		Assert.Contains("pads off", start[1]);
		float carX = Game.Value(s[1], "engine x ");
		// A part covers x to x+200. With the car at 1000, the first part must start above 650, so
		// nothing ends more than 150 behind the car.
		Assert.True(Game.Value(later[0], " x ") + 200 > carX - 150, "parts far behind are taken back");
		// The last part must end at least 400 ahead of the car, for example at 1400 or more when
		// the car is at 1000.
		Assert.True(Game.Value(later.Last(), " x ") + 200 >= carX + 400, "parts are placed ahead");
		// Each part starts exactly where the previous one ends, with no gaps or overlaps.
		for (int i = 1; i < later.Length; i++) Assert.Equal(Game.Value(later[i - 1], " x ") + 200, Game.Value(later[i], " x "));
	}

	[Fact]
	public void After_a_crash_far_along_the_next_run_starts_on_the_track()
	{
		using Game game = Player("currentLevel", "9");
		// The first hud comes after the collect screen, before the new run starts. The second hud
		// comes 5 seconds into the new run.
		string[] s = Play(game, "click btn_NoThanksBooster|touch|wait 20|release|crash|wait 2.5|click btn_Collect|wait 4|hud|touch|wait 5|hud");
		Assert.Equal(-50, Game.Value(Tracks(s[0])[0], " x "));
		Assert.True(Game.Value(s[1], "engine x ") > 50, "the car drives");
		// A height of 0.0 and the grounded flag together mean the car rests on the track after the
		// restart.
		Assert.Contains(" y 0.0 ", Line(s[1], "car "));
		Assert.Contains(" grounded ", Line(s[1], "car "));
	}

	[Fact]
	public void Online_every_racer_stays_on_the_track_to_the_finish_while_the_player_lags()
	{
		using Game game = Player("mode_game", "1", "currentLevel", "3");
		// Five hud screens are taken 4 seconds apart after release, while the player lags behind
		// the others.
		string[] s = Play(game, "click btn_NoThanksBooster|touch|wait 8|release|wait 4|hud|wait 4|hud|wait 4|hud|wait 4|hud|wait 4|hud");
		foreach (string screen in s)
			Assert.All(screen.Split('\n').Where(l => l.StartsWith("ai ") || l.StartsWith("car ")), racer => Assert.True(Game.Value(racer, " y ") > -0.5f, "on the track: " + racer));
		// By the last screen, all three AI racers report LEVEL_FINISH.
		Assert.Equal(3, s.Last().Split('\n').Count(l => l.StartsWith("ai ") && l.EndsWith("LEVEL_FINISH")));
	}

	[Fact]
	public void The_fire_ring_of_a_part_is_chosen_by_the_level_alone()
	{
		// Both games use the same level but different seeds, so only the level can set the ring.
		const string level = "7";
		using Game one = Player("currentLevel", level).Option("--seed 1");
		using Game two = Player("currentLevel", level).Option("--seed 99");
		// Takes the word after " ring " on each track line, drops duplicates and joins what is
		// left with spaces.
		string ring(Game g) => string.Join(" ", Tracks(Play(g, "hud")[0]).Select(t => t.Split(" ring ")[1].Split(' ')[0]).Distinct());
		Assert.Equal(ring(one), ring(two));
		// A result with no space means every part on screen shares a single ring.
		Assert.DoesNotContain(" ", ring(one));
	}

	[Theory]
	[InlineData("0", "SINGLE", "lanes 0 ", "fire rings 3")]
	[InlineData("1", "MULTI", "lanes 0,1,2 ", "fire rings 0")]
	[InlineData("1", "DUAL", "lanes 0,2 ", "fire rings 0")]
	public void Solo_shows_one_lane_with_fire_rings_and_online_the_lanes_of_the_lane_type(string mode, string lanes, string shown, string rings)
	{
		using Game game = Player("mode_game", mode).Option("--lanes " + lanes);
		string screen = Play(game, "hud")[0];
		// Every track line must list exactly the lanes expected for the mode and lane type.
		Assert.All(Tracks(screen), t => Assert.Contains(shown, t));
		Assert.Contains(rings, screen);
	}

	[Theory]
	[InlineData(0, "path NORMAL", "lanes 0 roller off rail on path_grey")]
	[InlineData(2, "path HOVER", "lanes 0 roller off rail on path_grey")]
	[InlineData(3, "path WHITE", "lanes 0 roller off rail off path_white")]
	[InlineData(5, "path ROLLER", "lanes  roller on rail on path_grey")]
	public void The_path_takes_the_look_of_the_selected_vehicle(int vehicle, string path, string look)
	{
		using Game game = Player("ScS" + vehicle, "1", "ScurrentSelected", vehicle.ToString());
		string screen = Play(game, "hud")[0];
		Assert.Contains(path, screen);
		// The roller row has no lane numbers, which is why "lanes" is followed by two spaces.
		Assert.All(Tracks(screen), t => Assert.EndsWith(look, t));
	}

	[Theory]
	[InlineData("0", "1", "city City_Blocks", "25-230 far 300")]
	[InlineData("1", "1", "city City_1 parts at 0 120", "25-270 far 400")]
	[InlineData("1", "11", "city City_2 parts at 0 120", "25-310 far 500")]
	public void The_city_follows_mode_and_level_with_its_fog_and_far_plane(string mode, string level, string city, string fog)
	{
		using Game game = Player("mode_game", mode, "currentLevel", level);
		string screen = Play(game, "hud")[0];
		Assert.Contains(city + " theme", screen);
		Assert.Contains(fog, screen);
	}

	[Fact]
	public void City_parts_keep_pace_with_the_car_and_two_come_back_at_the_reset()
	{
		using Game game = Player("mode_game", "1", "currentLevel", "10").Constant("FUEL_BASE", "300");
		string[] s = Play(game, "click btn_NoThanksBooster|touch|wait 40|hud|wait 20|click btn_Collect|wait 3|hud|touch|wait 9|hud");
		void AroundTheCar(string screen)
		{
			// Reads the numbers between " parts at " and " theme" as the x positions of the city
			// parts.
			float[] parts = Line(screen, "city ").Split(" parts at ")[1].Split(" theme")[0].Split(' ').Select(float.Parse).ToArray();
			// The car must lie between the nearest and the farthest city part.
			Assert.InRange(Game.Value(screen, "engine x "), parts.Min(), parts.Max());
		}
		AroundTheCar(s[0]);
		// After collecting, the city parts are back at 0 and 120, as they are at launch.
		Assert.Contains(" parts at 0 120 theme", s[1]);
		AroundTheCar(s[2]);
	}

	[Theory]
	[InlineData("3", "theme night", "fog RGBA(0.13, 0.13, 0.25, 1.00)")]
	public void The_theme_goes_by_level_at_launch(string level, string theme, string fog)
	{
		using Game game = Player("currentLevel", level);
		string screen = Play(game, "hud")[0];
		Assert.Contains(theme, screen);
		Assert.Contains(fog, screen);
	}

	[Fact]
	public void A_level_up_in_the_run_changes_the_theme_and_its_fog()
	{
		using Game game = Player();
		string screen = Play(game, "click btn_NoThanksBooster|touch|wait 8|hud")[0];
		// Eight seconds of driving from level 1 reach level 2, which brings the dusk theme.
		Assert.Contains("label lbl_currentLevel: 2", screen);
		Assert.Contains("theme dusk", screen);
		Assert.Contains("fog RGBA(0.94, 0.63, 0.44, 1.00) 25-200", screen);
	}

	[Fact]
	public void The_camera_follows_the_car_along_x_and_y_and_goes_back_at_the_reset()
	{
		using Game game = Player();
		string[] s = Play(game, "hud|click btn_NoThanksBooster|touch|wait 5|hud|air|wait 0.3|hud|release|crash|wait 2|click btn_NoThanks|wait 2|click btn_Collect|wait 3|hud");
		// Takes the text inside "camera (" and ")", which holds the camera coordinates separated
		// by ", ".
		string Camera(string screen) => Line(screen, "world").Split("camera (")[1].Split(')')[0];
		float carX = Game.Value(s[1], "engine x ");
		float camX = Game.Value(Camera(s[1]), "");
		// The camera stays no more than 15 units behind the car along x.
		Assert.InRange(camX, carX - 15, carX);
		// The second coordinate is y. It must be higher after 0.3 seconds in the air than on the
		// ground.
		Assert.True(Game.Value(Camera(s[2]).Split(", ")[1], "") > Game.Value(Camera(s[1]).Split(", ")[1], ""), "the camera rises with the car");
		// After crash, no-thanks and collect, the camera is back where it was before the run.
		Assert.Equal(Camera(s[0]), Camera(s[3]));
	}

	static string Edit(params string[] commands)
	{
		// Starts the game in the editor and returns all printed output of the commands.
		using var game = new Game().Option("--editor");
		return game.Play(commands);
	}

	[Fact]
	public void The_editor_buttons_work_on_the_scene()
	{
		Assert.Contains("Hover_Set\n  HoverMesh_0 at (0.00, 0.00, 0.00) HoverMesh\n", Edit("button Part_1/mainSetup/Hover_Set Map Mehses", "show Part_1/mainSetup/Hover_Set"));
		string white = Edit("button Part_0 Reposition Hover Path", "button Part_0 Switch to White Mode", "button Part_0 Disable Spline Scripts", "show Part_0/mainSetup");
		Assert.Contains("mainSetup at (0.00, 0.00, 0.00) SplineComputer(off) SplineMesh(off) WaveformGenerator(off) EdgeColliderGenerator(off) Node(off)", white);
		Assert.Contains("HoverMesh_0 at (0.00, 0.00, 0.00) HoverMesh\n      path at (0.00, 0.00, 0.00) MeshRenderer(path_white)\n      rail (inactive)", white);
		Assert.Contains("HoverMesh_1 at (0.00, 0.00, -3.00)", white);
		Assert.Contains("HoverMesh_2 at (0.00, 0.00, 3.00)", white);
		string roller = Edit("button Part_0 Disable Spline Scripts", "button Part_0 Switch to Roller Mode", "show Part_0/mainSetup", "button Part_0 Update Lanes Count", "button Part_0 Enable Spline Scripts", "show Part_0/mainSetup");
		// Splitting at the "Update Lanes Count" command text separates the output printed before
		// that button from the output printed after it.
		Assert.Contains("HoverMesh_0 (inactive)", roller.Split("Update Lanes Count")[0]);
		Assert.Contains("  RollerMesh at", roller.Split("Update Lanes Count")[0]);
		// Enable Spline Scripts turns the spline components back on, so they no longer show
		// "(off)".
		Assert.Contains("mainSetup at (0.00, 0.00, 0.00) SplineComputer SplineMesh WaveformGenerator EdgeColliderGenerator Node\n", roller.Split("Update Lanes Count")[1]);
		Assert.Contains("    HoverMesh_0 at", roller.Split("Update Lanes Count")[1]);
		string hover = Edit("button Part_2 Switch to White Mode", "button Part_2 Switch to Hover Mode", "show Part_2/mainSetup");
		Assert.Contains("    HoverMesh_0 at (0.00, 0.00, 0.00) HoverMesh\n      path at (0.00, 0.00, 0.00) MeshRenderer(path_grey)\n      rail at", hover);
		Assert.Contains("RollerMesh (inactive)", hover);
		string normal = Edit("button Part_2 Switch to Roller Mode", "button Part_2 Switch to Normal Mode", "show Part_2/mainSetup");
		Assert.Contains("    HoverMesh_0 at (0.00, 0.00, 0.00) HoverMesh\n      path at (0.00, 0.00, 0.00) MeshRenderer(path_grey)\n      rail at", normal);
		Assert.Contains("RollerMesh (inactive)", normal);
		// In test mode, a part placed first with Place as First becomes the first track part at
		// -50 once play starts.
		using (Game testMode = new Game().Option("--editor --test-mode"))
			Assert.Contains("track Part_3 x -50 ", testMode.Play("button Part_3 Place as First", "play", "hud"));
		Assert.Contains("HoverMesh_2 at", Edit("button Part_4 Assign Inspector", "show Part_4/mainSetup/Hover_Set"));
		using Game online = Player("mode_game", "1");
		// Change City on the CityGenerator switches the online city to City_2.
		Assert.Contains("city City_2 parts", Play(online, "button CityGenerator Change City|hud")[0]);
	}
}
