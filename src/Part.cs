/*
 * Controls one track segment both in the editor and at run time. Inspector buttons choose which
 * child meshes show: roller meshes, or the first hover mesh of each Hover_Set with a grey or white
 * material. Other buttons toggle or strip the spline-generation components and set lane visibility
 * and lateral offsets. GetRefrences fills hoverSet, rollerMeshObj and coinObjects, and most
 * methods read those arrays, so they must be filled first; the mode switches refresh them only
 * outside play mode. At run time Awake strips spline components, Set_Lane_Type applies
 * Path_Manager's lane settings, and OnPlaced and OnDePlaced bring the segment into and out of use.
 */
using UnityEngine;

using Sirenix.OdinInspector;
using Dreamteck.Splines;
[ExecuteInEditMode]
public class Part : MonoBehaviour
{

    public enum PATH_TYPE
    {
        SOLID,
        BREAK
    }
    public PATH_TYPE path_type;
    public Transform mainSetup;
    public Path_Manager pm;
    public Transform lastNode;
    [Title("Basic")]
    [HideInInspector]
    public bool isAvaialbe = true;



    [Title("Materials")]
    public Material grey_path_Mat;
    public Material white_path_Mat;
    [Title("Sets")]
    public Hover_Set[] hoverSet;
    /// <summary>
    /// Filled from the children by GetRefrences, by DestroySpline_Component and by Awake in play
    /// mode, not by hand.
    /// </summary>
    [HideInInspector]
    public RollerMesh[] rollerMeshObj;

    public Transform loop_Parent;

    /// <summary>
    /// Set_Lane_Type applies the same index rules to pad i as to hover mesh i, so the pad order
    /// should match the lane order.
    /// </summary>
    public BoostPad[] boostPads;
    /// <summary>
    /// Found by the child name BoostPad_Parent in AssignInsepctor; hidden by OnPlaced and shown
    /// again by ActivateBooster.
    /// </summary>
    public GameObject boostPad_Parent;
    public FireRing[] fireRings;
    /// <summary>
    /// Must be assigned by hand: AssignInsepctor reads fireRings from it but never searches for it.
    /// </summary>
    public GameObject fireRing_Parent;
    public pathCoinObj[] coinObjects;
    public GameObject stick_Parent;

    /// <summary>
    /// Shown by OnPlaced and hidden again by OnDePlaced.
    /// </summary>
    public Transform startTrigger;

    [Button("Place as First", ButtonSizes.Medium)]
    void PlaceAsFirst_Editor()
    {
        // Requires pm to be assigned; the placement itself happens in Path_Manager.
        pm.Editor_Place_Part(this);
    }

    [Title("Toogle Spline Scripts")]
    [Button("Enable Spline Scripts", ButtonSizes.Medium)]
    public void Enable_Spline_Scripts_Editor()
    {
        // Passing true also finds components on inactive children, so the whole hierarchy is
        // switched, not only the visible part.
        SplineComputer[] rdSplineComponents = GetComponentsInChildren<SplineComputer>(true);
        SplineMesh[] rdSplineMeshes = GetComponentsInChildren<SplineMesh>(true);
        WaveformGenerator[] rdWaveformGenerators = GetComponentsInChildren<WaveformGenerator>(true);
        EdgeColliderGenerator[] rdEdgeColliderGenerators = GetComponentsInChildren<EdgeColliderGenerator>(true);
        Node[] rdNodes = GetComponentsInChildren<Node>(true);

        foreach (var item in rdSplineComponents)
        {
            item.enabled = true;
        }

        foreach (var item in rdSplineMeshes)
        {
            item.enabled = true;
        }
        foreach (var item in rdWaveformGenerators)
        {
            item.enabled = true;
        }
        foreach (var item in rdEdgeColliderGenerators)
        {
            item.enabled = true;
        }
        foreach (var item in rdNodes)
        {
            item.enabled = true;
        }
    }
    [Button("Disable Spline Scripts", ButtonSizes.Medium)]
    void Disable_Spline_Scripts_Editor()
    {
        // Same five component types and the same search as Enable_Spline_Scripts_Editor, with
        // enabled set to false. The components stay on the objects; DestroySpline_Component
        // removes them instead.
        SplineComputer[] rdSplineComponents = GetComponentsInChildren<SplineComputer>(true);
        SplineMesh[] rdSplineMeshes = GetComponentsInChildren<SplineMesh>(true);
        WaveformGenerator[] rdWaveformGenerators = GetComponentsInChildren<WaveformGenerator>(true);
        EdgeColliderGenerator[] rdEdgeColliderGenerators = GetComponentsInChildren<EdgeColliderGenerator>(true);
        Node[] rdNodes = GetComponentsInChildren<Node>(true);

        foreach (var item in rdSplineComponents)
        {
            item.enabled = false;
        }

        foreach (var item in rdSplineMeshes)
        {
            item.enabled = false;
        }
        foreach (var item in rdWaveformGenerators)
        {
            item.enabled = false;
        }
        foreach (var item in rdEdgeColliderGenerators)
        {
            item.enabled = false;
        }
        foreach (var item in rdNodes)
        {
            item.enabled = false;
        }
    }

    [Title("Path Switch")]
    [Button("Switch to Roller Mode", ButtonSizes.Medium)]
    public void SwitchRollerMode()
    {
        // In play mode the cached arrays are used as they are, so they must already hold the hover
        // sets and roller meshes; in the editor they are rebuilt first so new children are picked
        // up.
        if (!Application.isPlaying)
        {
            GetRefrences();
        }

        for (int i = 0; i < hoverSet.Length; i++)
        {
            // Only mesh 0 of each set is hidden; the other lane meshes keep their current state.
            RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[0].gameObject, false);
        }
        foreach (var item in rollerMeshObj)
        {
            RDGlobal.CustomActive(item.gameObject, true);
        }
    }
    [Button("Switch to Hover Mode", ButtonSizes.Medium)]
    public void SwitchHoverMode()
    {
        if (!Application.isPlaying)
        {
            GetRefrences();
        }

        for (int i = 0; i < hoverSet.Length; i++)
        {
            RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[0].gameObject, true);
        }
        foreach (var item in rollerMeshObj)
        {
            RDGlobal.CustomActive(item.gameObject, false);
        }
        for (int i = 0; i < hoverSet.Length; i++)
        {
            // hoverMR[1] must exist: indexing throws if the first hover mesh has fewer than two
            // renderers, and the null check only skips a missing or destroyed renderer.
            if (hoverSet[i].sm_hoverMeshes[0].hoverMR[1] != null)
            {
                RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[0].hoverMR[1].gameObject, true);
            }
        }

        for (int i = 0; i < hoverSet.Length; i++)
        {
            // This loop runs once, for j = 0, so only the first hover mesh of each set gets the
            // material. Setting sharedMaterial assigns it without creating a per-renderer copy.
            for (int j = 0; j < 1; j++)
            {
                hoverSet[i].sm_hoverMeshes[j].hoverMR[0].sharedMaterial = grey_path_Mat;
            }
        }

    }
    /// <summary>
    /// Same steps as hover mode, except that the second renderer of each first hover mesh is hidden
    /// and the first gets white_path_Mat.
    /// </summary>
    [Button("Switch to White Mode", ButtonSizes.Medium)]
    public void SwitchWhiteMode()
    {
        if (!Application.isPlaying)
        {
            GetRefrences();
        }

        for (int i = 0; i < hoverSet.Length; i++)
        {
            RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[0].gameObject, true);
        }
        foreach (var item in rollerMeshObj)
        {
            RDGlobal.CustomActive(item.gameObject, false);
        }
        for (int i = 0; i < hoverSet.Length; i++)
        {
            if (hoverSet[i].sm_hoverMeshes[0].hoverMR[1] != null)
            {
                RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[0].hoverMR[1].gameObject, false);
            }
        }

        for (int i = 0; i < hoverSet.Length; i++)
        {
            for (int j = 0; j < 1; j++)
            {
                hoverSet[i].sm_hoverMeshes[j].hoverMR[0].sharedMaterial = white_path_Mat;
            }
        }

    }
    /// <summary>
    /// Performs the same steps as SwitchHoverMode: second renderer shown, first renderer grey.
    /// </summary>
    [Button("Switch to Normal Mode", ButtonSizes.Medium)]
    public void SwitchNormalMode()
    {
        if (!Application.isPlaying)
        {
            GetRefrences();
        }

        for (int i = 0; i < hoverSet.Length; i++)
        {
            RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[0].gameObject, true);
        }
        foreach (var item in rollerMeshObj)
        {
            RDGlobal.CustomActive(item.gameObject, false);
        }
        for (int i = 0; i < hoverSet.Length; i++)
        {
            if (hoverSet[i].sm_hoverMeshes[0].hoverMR[1] != null)
            {
                RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[0].hoverMR[1].gameObject, true);
            }
        }
        for (int i = 0; i < hoverSet.Length; i++)
        {
            for (int j = 0; j < 1; j++)
            {
                hoverSet[i].sm_hoverMeshes[j].hoverMR[0].sharedMaterial = grey_path_Mat;
            }
        }
    }

    public void ActivateLoop(bool status)
    {
        // Does nothing when loop_Parent is unset, so parts without a loop still pass through
        // Set_Lane_Type.
        if (loop_Parent != null)
        {
            loop_Parent.gameObject.SetActive(status);
        }
    }
    public void ActivateFireRings(bool status)
    {
        if (fireRing_Parent != null)
        {
            fireRing_Parent.gameObject.SetActive(status);
        }
    }
    [Title("Multipath Script")]
    [Button("Update Lanes Count", ButtonSizes.Medium)]
    public void Update_Lanes_Count()
    {
        // Lanes are counted from 1 here, so with NUMBER_OF_LANES = 3 meshes 0, 1 and 2 stay active
        // and mesh 3 onwards is hidden. SetActive is called directly rather than through
        // RDGlobal.CustomActive.
        for (int i = 0; i < hoverSet.Length; i++)
        {
            for (int j = 0; j < hoverSet[i].sm_hoverMeshes.Length; j++)
            {
                if ((j + 1) > Path_Manager.NUMBER_OF_LANES)
                {
                    hoverSet[i].sm_hoverMeshes[j].gameObject.SetActive(false);

                }
                else
                {
                    hoverSet[i].sm_hoverMeshes[j].gameObject.SetActive(true);
                }
            }
        }
    }
    [Button("Reposition Hover Path", ButtonSizes.Medium)]
    public void Reposition_Hover_Paths()
    {
        for (int i = 0; i < hoverSet.Length; i++)
        {
            for (int j = 0; j < hoverSet[i].sm_hoverMeshes.Length; j++)
            {
                // Index 0 stays centred, index 1 goes to the negative side, and index 2 onwards
                // steps out on the positive side. With AI_PATH_OFFSET = 2: j=0 gives 0, j=1 gives
                // -2, j=2 gives 2, j=3 gives 4.
                if (j > 1)
                {
                    hoverSet[i].sm_hoverMeshes[j].xOffSet = (j - 1) * Path_Manager.AI_PATH_OFFSET;
                }
                else
                {
                    hoverSet[i].sm_hoverMeshes[j].xOffSet = -(j) * Path_Manager.AI_PATH_OFFSET;
                }
                // HoverMesh.RePosition_Offset writes the offset to local z, not x.
                hoverSet[i].sm_hoverMeshes[j].RePosition_Offset();
            }

        }

    }

    [Title("Other")]
    [Button("Assign Inspector", ButtonSizes.Medium)]
    public void AssignInsepctor()
    {
        GetRefrences();

        Transform[] rdTransForm = GetComponentsInChildren<Transform>(true);
        foreach (var item in rdTransForm)
        {

            // Every child with this name overwrites the field, so with duplicates the last one
            // found wins; if none exists, the earlier value is kept.
            if (item.gameObject.name == "BoostPad_Parent")
            {
                boostPad_Parent = item.gameObject;
            }

        }
        if (boostPad_Parent != null)
        {
            boostPads = boostPad_Parent.transform.GetComponentsInChildren<BoostPad>(true);
        }
        if (fireRing_Parent != null)
        {
            fireRings = fireRing_Parent.transform.GetComponentsInChildren<FireRing>(true);
        }

        // fireRings must be non-null here: when fireRing_Parent is unset, it keeps whatever value
        // it held before.
        foreach (var item in fireRings)
        {
            item.AssignInsepctor();
        }
    }

    public void Set_Lane_Type()
    {
        // Single-player mode takes this branch even when laneType is MULTI or DUAL. The branches
        // only touch the meshes and pads they name: MULTI shows lanes below NUMBER_OF_LANES but
        // never hides the rest, while SINGLE and DUAL hide the others. In multiplayer, a laneType
        // that matches no branch changes nothing.
        if (Path_Manager.instance.laneType == Path_Manager.LANETYPE.SINGLE || Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
        {
            for (int i = 0; i < hoverSet.Length; i++)
            {
                for (int j = 0; j < hoverSet[i].sm_hoverMeshes.Length; j++)
                {
                    if (j != 0)
                    {
                        RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[j].gameObject, false);
                    }
                }
            }

            // Pad 0 keeps whatever state it had; only the others are hidden.
            for (int i = 0; i < boostPads.Length; i++)
            {
                if (i != 0)
                {
                    boostPads[i].gameObject.SetActive(false);
                }
            }
            ActivateLoop(true);
            ActivateFireRings(true);
        }
        else if (Path_Manager.instance.laneType == Path_Manager.LANETYPE.MULTI)
        {
            for (int i = 0; i < hoverSet.Length; i++)
            {
                for (int j = 0; j < hoverSet[i].sm_hoverMeshes.Length; j++)
                {
                    if (j < Path_Manager.NUMBER_OF_LANES)
                    {
                        // In roller mode lane 0 is left alone, because SwitchRollerMode hides mesh
                        // 0 and shows the roller meshes instead.
                        if (j != 0 || Path_Manager.instance.currentPathType != Path_Manager.PATHTYPE.ROLLER )
                        {
                            RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[j].gameObject, true);
                        }

                    }
                }
            }

            for (int i = 0; i < boostPads.Length; i++)
            {
                if (i < Path_Manager.NUMBER_OF_LANES)
                {
                    boostPads[i].gameObject.SetActive(true);
                }
            }
            ActivateLoop(false);
            ActivateFireRings(false);
        }
        else if (Path_Manager.instance.laneType == Path_Manager.LANETYPE.DUAL)
        {
            for (int i = 0; i < hoverSet.Length; i++)
            {
                for (int j = 0; j < hoverSet[i].sm_hoverMeshes.Length; j++)
                {
                    // Dual uses lanes 0 and 2. With the offsets from Reposition_Hover_Paths these
                    // sit at 0 and +AI_PATH_OFFSET, which leaves out lane 1 on the negative side.
                    if (j == 2 || j == 0)
                    {
                        if (j != 0 || Path_Manager.instance.currentPathType != Path_Manager.PATHTYPE.ROLLER)
                        {
                            RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[j].gameObject, true);
                        }
                    }
                    else
                    {

                        RDGlobal.CustomActive(hoverSet[i].sm_hoverMeshes[j].gameObject, false);
                    }

                }
            }

            for (int i = 0; i < boostPads.Length; i++)
            {
                if (i == 2 || i == 0)
                {
                    boostPads[i].gameObject.SetActive(true);
                }
                else
                {

                    boostPads[i].gameObject.SetActive(false);
                }
            }
            ActivateLoop(false);
            ActivateFireRings(false);

        }
    }

    void GetRefrences()
    {
        rollerMeshObj = GetComponentsInChildren<RollerMesh>(true);
        coinObjects = GetComponentsInChildren<pathCoinObj>(true);
        hoverSet = GetComponentsInChildren<Hover_Set>(true);
        // Each Hover_Set re-maps its meshes. That also renames them HoverMesh_0, HoverMesh_1 and
        // so on, and refreshes their renderer arrays.
        for (int i = 0; i < hoverSet.Length; i++)
        {
            hoverSet[i].Map_Spline_Computer();
        }
    }

    public void DestroySpline_Component()
    {

        // DestroyImmediate removes the components at once, as edit mode requires. On a scene or
        // prefab object this strips the spline generators for good, and
        // Enable_Spline_Scripts_Editor cannot bring them back.
        SplineComputer[] rdSplineComponents = GetComponentsInChildren<SplineComputer>(true);
        SplineMesh[] rdSplineMeshes = GetComponentsInChildren<SplineMesh>(true);
        WaveformGenerator[] rdWaveformGenerators = GetComponentsInChildren<WaveformGenerator>(true);
        EdgeColliderGenerator[] rdEdgeColliderGenerators = GetComponentsInChildren<EdgeColliderGenerator>(true);
        Node[] rdNodes = GetComponentsInChildren<Node>(true);
        rollerMeshObj = GetComponentsInChildren<RollerMesh>(true);
        foreach (var item in rdSplineComponents)
        {
            DestroyImmediate(item);
        }

        foreach (var item in rdSplineMeshes)
        {
            DestroyImmediate(item);
        }
        foreach (var item in rdWaveformGenerators)
        {
            DestroyImmediate(item);
        }
        foreach (var item in rdEdgeColliderGenerators)
        {
            DestroyImmediate(item);
        }
        foreach (var item in rdNodes)
        {
            DestroyImmediate(item);
        }
    }

    void Awake()
    {
        // ExecuteInEditMode makes Awake run in the editor too, but both blocks are guarded, so in
        // edit mode it changes nothing.
        if (Application.isPlaying)
        {
            // Outside test mode the setup stays hidden until OnPlaced shows it.
            if (!Path_Manager.instance.isTestMode)
            {
                mainSetup.gameObject.SetActive(false);
            }
        }

        if (Application.isPlaying)
        {
            SplineComputer[] rdSplineComponents = GetComponentsInChildren<SplineComputer>(true);
            SplineMesh[] rdSplineMeshes = GetComponentsInChildren<SplineMesh>(true);
            WaveformGenerator[] rdWaveformGenerators = GetComponentsInChildren<WaveformGenerator>(true);
            EdgeColliderGenerator[] rdEdgeColliderGenerators = GetComponentsInChildren<EdgeColliderGenerator>(true);
            Node[] rdNodes = GetComponentsInChildren<Node>(true);
            rollerMeshObj = GetComponentsInChildren<RollerMesh>(true);
            // Destroy is deferred to the end of the frame, so these components still exist for the
            // rest of this Awake. rollerMeshObj is filled here because the mode switches do not
            // refresh it in play mode.
            foreach (var item in rdSplineComponents)
            {
                Destroy(item);
            }

            foreach (var item in rdSplineMeshes)
            {
                Destroy(item);
            }
            foreach (var item in rdWaveformGenerators)
            {
                Destroy(item);
            }
            foreach (var item in rdEdgeColliderGenerators)
            {
                Destroy(item);
            }
            foreach (var item in rdNodes)
            {
                Destroy(item);
            }
        }
    }

    public void UpdateParallax()
    {
    }

    public void ActivateBooster()
    {
        // Counterpart to OnPlaced, which hides the boost pads; needs boostPad_Parent to be set.
        boostPad_Parent.SetActive(true);
    }
    public void OnPlaced()
    {
        boostPad_Parent.SetActive(false);
        mainSetup.gameObject.SetActive(true);
        isAvaialbe = false;
        startTrigger.gameObject.SetActive(true);

        // Every ring is reset and hidden first, so that only the ring picked below ends up
        // visible.
        foreach (var item in fireRings)
        {
            item.Reset();
            item.gameObject.SetActive(false);
        }

        // The generator state is saved and restored, so seeding by level leaves the random
        // sequence seen by other code unchanged. The same currentLevel always picks the same ring;
        // with four rings, Range(0, 4) gives an index from 0 to 3. At least one fire ring is
        // needed, because Range(0, 0) returns 0 and fireRings[0] would then be out of range.
        var prevState = UnityEngine.Random.state;
        Random.InitState(Inventory_Manager.currentLevel);
        int rdFirering = UnityEngine.Random.Range(0, fireRings.Length);
        UnityEngine.Random.state = prevState;
        fireRings[rdFirering].gameObject.SetActive(true);

        // Every coin is reactivated each time the segment is placed.
        foreach (var item in coinObjects)
        {
            item.gameObject.SetActive(true);
        }
    }
    public void OnDePlaced()
    {
        // mainSetup is hidden only in single-player builds other than the video build; in any
        // other case it stays visible after the segment is released.
        if (Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
        {
            if (Test_Manager.instance._BUILD_TYPE != Test_Manager.BUILDTYPE.VIDEO_BUILD)
            {
                mainSetup.gameObject.SetActive(false);
            }
        }
        isAvaialbe = true;
        startTrigger.gameObject.SetActive(false);

    }
}
