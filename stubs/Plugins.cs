// Stand-ins for editor and UI plug-ins the game names: Odin Inspector's attributes
// (Sirenix.OdinInspector, editor only), NGUI's scroll view, panel and grid, Dreamteck Splines'
// components (Dreamteck.Splines) and Doozy UI's button (Doozy.Engine.UI). Not the real packages.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Sirenix.OdinInspector
{
	public enum TitleAlignments { Left, Centered, Right, Split }
	public enum ButtonSizes { Small, Medium, Large, Gigantic }
	public class ReadOnlyAttribute : Attribute { }
	public class TitleAttribute : Attribute
	{
		public TitleAttribute(string title, string subtitle = null, TitleAlignments alignment = TitleAlignments.Left) { }
	}
	public class ButtonAttribute : Attribute
	{
		public readonly string Name;
		public ButtonAttribute(string name, ButtonSizes size = ButtonSizes.Small) { Name = name; }
	}
}

public class UIPanel : MonoBehaviour
{
	public Vector2 clipOffset;
}

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition() { }
}

/// <summary>Lays its active children out cellWidth apart along x, as NGUI's grid does.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 100f;

	void Update()
	{
		int i = 0;
		foreach (Transform child in transform.children)
			if (child.gameObject.activeSelf) child.localPosition = new Vector3(cellWidth * i++, 0f, 0f);
	}
}

namespace Dreamteck.Splines
{
	public class SplineComputer : MonoBehaviour { }
	public class SplineMesh : MonoBehaviour { }
	public class WaveformGenerator : MonoBehaviour { }
	public class EdgeColliderGenerator : MonoBehaviour { }
	public class Node : MonoBehaviour { }
}

namespace Doozy.Engine.UI
{
	/// <summary>A button with click, press and release events; SendButtonClick clicks it from code.</summary>
	public class UIButton : MonoBehaviour
	{
		public UnityEvent OnClick = new UnityEvent();
		public UnityEvent OnPointerDown = new UnityEvent();
		public UnityEvent OnPointerUp = new UnityEvent();
		public void SendButtonClick() { OnClick.Invoke(); }
	}
}
