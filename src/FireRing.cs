using UnityEngine;
using DG.Tweening;

/// <summary>
/// A ring of fire on the track. Driving through it makes it grow, fade and go; placing the part
/// again restores it.
/// </summary>
public class FireRing : MonoBehaviour
{
	public MeshRenderer[] ringRenderers;
	public Collider2D ringCollider;
	public bool isFaded;

	public void FadeAway()
	{
		if (isFaded)
			return;
		isFaded = true;
		ringCollider.enabled = false;
		transform.DOScale(Vector3.one * 1.5f, 0.3f).OnComplete(() => gameObject.SetActive(false));
		foreach (MeshRenderer r in ringRenderers)
		{
			r.material.DOFade(0f, 0.3f);
		}
	}

	public void Reset()
	{
		isFaded = false;
		ringCollider.enabled = true;
		transform.localScale = Vector3.one;
		foreach (MeshRenderer r in ringRenderers)
		{
			Color c = r.material.color;
			c.a = 1f;
			r.material.color = c;
		}
	}

	public void AssignInsepctor()
	{
		ringRenderers = GetComponentsInChildren<MeshRenderer>(true);
		ringCollider = GetComponentInChildren<Collider2D>(true);
	}
}
