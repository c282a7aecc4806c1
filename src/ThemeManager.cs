using UnityEngine;

/// <summary>
/// Colour themes of the world, changed by level. The theme gives the fog its colour and end.
/// </summary>
public class ThemeManager : MonoBehaviour
{
	public static ThemeManager instance;

	[System.Serializable]
	public class THEME
	{
		public string name;
		public Color fogColor;
		public float fogEndDistance = 230f;
	}

	public THEME[] themes;
	public int currentTheme = -1;

	void Awake()
	{
		instance = this;
	}

	// An initial call for the theme already shown changes nothing.
	public void ChangeTheme(bool isInitial, bool isAnimate, int index)
	{
		if (isInitial && index == currentTheme)
			return;
		currentTheme = index;
		SetFog();
	}

	public void SetFog()
	{
		RenderSettings.fogColor = themes[currentTheme].fogColor;
		RenderSettings.fogEndDistance = themes[currentTheme].fogEndDistance;
	}
}
