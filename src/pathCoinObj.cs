using UnityEngine;

/// <summary>
/// Marks a coin of a track part; placing the part shows its coins again.
/// </summary>
public class pathCoinObj : MonoBehaviour
{
}
