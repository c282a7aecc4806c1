/*
 * Dims or restores an item by writing shader floats on every material of the renderer arrays that
 * Character_Item.GetIndex fills. MakeLocked sets _OverallBrightNess to -0.65 on mesh and skinned
 * materials and _LockAlpha to -0.3 on skinned ones. MakeUnLocked sets these to 0 and 0.5. A
 * property is written only when the material's shader declares it. If an array is still null, for
 * example before GetIndex, that array is skipped.
 */
using UnityEngine;

public class Character_Item_Locked : MonoBehaviour
{
    public MeshRenderer[] msh;
    public SkinnedMeshRenderer[] Smsh;

    public Material lockedMat;
    public Material normalMat;

    public float _Metalic;

    public void MakeLocked()
    {
        if (msh != null)
        {
            for (int i = 0; i < msh.Length; i++)
            {
                // Renderer.materials returns this renderer's own material instances, so the change
                // stays on this renderer and does not touch shared assets.
                Material[] m = msh[i].materials;

                for (int j = 0; j < m.Length; j++)
                {

                    if (m[j].HasProperty("_OverallBrightNess"))
                    {
                        m[j].SetFloat("_OverallBrightNess", -0.65f);
                    }




                }

            }
        }

        if (Smsh != null)
        {
            for (int i = 0; i < Smsh.Length; i++)
            {
                Material[] m = Smsh[i].materials;

                for (int j = 0; j < m.Length; j++)
                {
                    if (m[j].HasProperty("_OverallBrightNess"))
                    {
                        m[j].SetFloat("_OverallBrightNess", -0.65f);
                    }

                    
                    // _LockAlpha is set only on skinned meshes; plain mesh materials get only the
                    // brightness change.
                    if (m[j].HasProperty("_LockAlpha"))
                    {
                        m[j].SetFloat("_LockAlpha", -0.3f);
                    }
                }

            }
        }




    }
    public void MakeUnLocked()
    {
        if (msh != null)
        {
            for (int i = 0; i < msh.Length; i++)
            {
                Material[] m = msh[i].materials;

                for (int j = 0; j < m.Length; j++)
                {
                   
                    
                    if (m[j].HasProperty("_OverallBrightNess"))
                    {
                        m[j].SetFloat("_OverallBrightNess", 0);
                    }


                  
                    

                }

            }
        }

        if (Smsh != null)
        {
            for (int i = 0; i < Smsh.Length; i++)
            {
                Material[] m = Smsh[i].materials;

                for (int j = 0; j < m.Length; j++)
                {
                    if (m[j].HasProperty("_OverallBrightNess"))
                    {
                        m[j].SetFloat("_OverallBrightNess", 0);
                    }

                    

                    if (m[j].HasProperty("_LockAlpha"))
                    {
                        m[j].SetFloat("_LockAlpha", 0.5f);
                    }
                }

            }
        }


    }
    private void OnApplicationQuit()
    {
    }
}
