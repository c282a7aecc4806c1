/*
 * Animates a set of board transforms along Z. A bounce blocks the normal squeeze animations while
 * it runs, and the squeeze and unsqueeze calls tween toward fixed Z scales.
 */
using DG.Tweening;
using UnityEngine;

public class HoverBoards : MonoBehaviour
{
    public static HoverBoards instance;
    public Transform[] objects;


    bool isBounceState;
    private void Awake()
    {
        instance = this;
    }

    public void MakeBounce()
    {
        // The empty sequence serves only as a 0.4 s timer. This matches the bounce, which runs 0.2
        // s out and 0.2 s back as two yoyo loops, so squeeze calls are ignored until the bounce
        // ends.
        isBounceState = true;

        DOTween.Sequence().SetDelay(0.4f).OnComplete(() =>
          {
              isBounceState = false;
          });
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].transform.localScale = new Vector3(0.46f,0.46f,0.46f);
            objects[i].DOScaleZ(0.32f, 0.2f).SetEase(Ease.InOutBounce).SetLoops(2, LoopType.Yoyo);



        }
    }

    public void MakeSqueeze_Normal()
    {
        if (isBounceState)
            return;
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].DOScaleZ(0.36f, 0.2f).SetEase(Ease.InQuad).SetLoops(1, LoopType.Yoyo);



        }

    }

    public void MakeAntiSqueeze_Normal()
    {
        if (isBounceState) 
            return;
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].DOScaleZ(0.46f, 0.2f).SetEase(Ease.InCubic).SetLoops(1, LoopType.Yoyo);



        }

    }
    public void MakeSqueeze()
    {

    }

    public void MakeAntiSqueeze()
    {
        
    }

}
