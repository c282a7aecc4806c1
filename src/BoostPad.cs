using UnityEngine;

/// <summary>
/// Marks a boost pad of a track part; Car pushes along its angle.
/// </summary>
public class BoostPad : MonoBehaviour
{
}
