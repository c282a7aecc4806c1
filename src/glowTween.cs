using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A glow that pulses a few times from full brightness.
/// </summary>
public class glowTween : MonoBehaviour
{
	public Image glow;

	public void StartInstant()
	{
		Color c = glow.color;
		c.a = 1f;
		glow.color = c;
		glow.DOFade(0.3f, 0.5f).SetLoops(6, LoopType.Yoyo);
	}
}
