/*
 * Collects every HoverMesh below it, renames each by its index (HoverMesh_0, HoverMesh_1, ...) and
 * makes each cache its own mesh renderers.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Dreamteck.Splines;

[ExecuteInEditMode]
public class Hover_Set : MonoBehaviour
{
    public HoverMesh[] sm_hoverMeshes;
    [Button("Map Mehses",ButtonSizes.Medium)]
    public void Map_Spline_Computer()
    {
        sm_hoverMeshes = GetComponentsInChildren<HoverMesh>(true);

        int i = 0;
        foreach (var item in sm_hoverMeshes)
        {
            item.gameObject.name = "HoverMesh_"+i.ToString();
            item.Map_Spline_Computer();
            i++;
        }
    }


}
