using UnityEngine;

/// <summary>
/// Marks the roller coaster rail of a track part.
/// </summary>
public class RollerMesh : MonoBehaviour
{
}
