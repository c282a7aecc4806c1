/*
 * Launches a phone with nothing saved and expects the main menu: 30 coins, level 1 heading to 2,
 * best 0 m, full fuel, solo chosen, no running score.
 */
using Xunit;

public class LaunchTests
{
	[Fact]
	public void A_first_launch_shows_the_main_menu()
	{
		using var game = new Game();
		string screen = Game.Screens(game.Play("hud"))[0];
		Assert.Contains("label lbl_coinCount: <sprite=0>30", screen);
		Assert.Contains("label lbl_currentLevel: 1", screen);
		Assert.Contains("label lbl_destLevel: 2", screen);
		Assert.Contains("label lbl_bestscore: best 0m", screen);
		Assert.Contains("label lbl_fuelAmount: 100%", screen);
		Assert.Contains("label lbl_SoloSelected: SOLO", screen);
		Assert.DoesNotContain("label lbl_score:", screen);
	}
}
