/*
 * Caches every child MeshRenderer, including inactive ones, and moves this object along local z to
 * the offset a parent assigns.
 */
using UnityEngine;

using Dreamteck.Splines;
[ExecuteInEditMode]
public class HoverMesh : MonoBehaviour
{
    public MeshRenderer[] hoverMR;
    [HideInInspector]
    public float xOffSet;


    public void Map_Spline_Computer()
    {
        hoverMR = GetComponentsInChildren<MeshRenderer>(true);
    }


    public void RePosition_Offset()
    {
        Vector3 rePos = transform.localPosition;
        rePos.z = xOffSet;
        transform.localPosition = rePos;
    }

}
