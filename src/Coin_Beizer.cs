using UnityEngine;
using DG.Tweening;

/// <summary>
/// Sends a few coins from this point along a quadratic bezier to the coin label, one after another.
/// </summary>
public class Coin_Beizer : MonoBehaviour
{
	public GameObject coinPrefab;
	public Transform target;
	public int coinCount = 5;
	public float duration = 0.6f;
	public Vector3 controlOffset = new Vector3(0f, 3f, 0f);

	public void Spwan_Particles()
	{
		Vector3 start = transform.position;
		Vector3 end = target.position;
		Vector3 control = (start + end) * 0.5f + controlOffset;
		for (int i = 0; i < coinCount; i++)
		{
			GameObject coin = Instantiate(coinPrefab);
			coin.SetActive(true);
			coin.transform.position = start;
			DOTween.To(t => coin.transform.position = Bezier(start, control, end, t), 0f, 1f, duration)
				.SetDelay(i * 0.05f).SetEase(Ease.InQuad).OnComplete(() => Destroy(coin));
		}
	}

	static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
		float u = 1f - t;
		return p0 * (u * u) + p1 * (2f * u * t) + p2 * (t * t);
	}
}
