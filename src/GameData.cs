/// <summary>
/// Whether a run is being played: set by Car when it starts and cleared at game over.
/// </summary>
public static class GameData
{
	public static bool isStarted;
}
