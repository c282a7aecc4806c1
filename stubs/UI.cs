// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, Canvas, RectTransform), TextMesh Pro
// (TMPro) and Unity IAP (UnityEngine.Purchasing, which the game names but does not use). Not the
// real packages: labels keep their text, images their fill, buttons call their listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction a) { calls.Add(a); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}
}

namespace UnityEngine.Purchasing
{
	/// <summary>The game opens this namespace and buys nothing through it.</summary>
	public static class PurchasingNamespace { }
}

namespace UnityEngine
{
	public class RectTransform
	{
		public Vector2 anchoredPosition, sizeDelta;
	}

	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		readonly RectTransform rt = new RectTransform();
		public RectTransform rectTransform { get { return rt; } }
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Filled }
		public Type type;
		public float fillAmount = 1f;
	}

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}

namespace TMPro
{
	public class TMP_Text : UnityEngine.UI.Graphic
	{
		public string text = "";
		public float alpha { get { return color.a; } set { color.a = value; } }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
