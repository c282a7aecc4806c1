/*
 * Plain holder for challenge targets: flips, flip sequences, perfect landings, distances and
 * coins.
 */
using UnityEngine;

public class Challenge
{
    public int required_Filp;
    public int required_TotalFilp;
    public int required_FlipSequence;
    public int required_FlipSequence_combo;
    public int required_Total_FlipSequence_combo;
    public int required_PerfectLand;
    public int required_TotalPerfectLand;
    public float required_Distance;
    public float required_TotalDistance;
    public int required_Total_Coins;
    public int required_exact_FlipSequence;

    /// <summary>
    /// Each target starts at -1 rather than 0 until it is assigned.
    /// </summary>
    public Challenge()
    {
        required_Filp = -1;
        required_TotalFilp = -1;
        required_FlipSequence = -1;
        required_FlipSequence_combo = -1;
        required_Total_FlipSequence_combo = -1;
        required_TotalPerfectLand = -1;
        required_PerfectLand = -1;
        required_Distance = -1;
        required_TotalDistance = -1;
        required_Total_Coins = -1;
        required_exact_FlipSequence = -1;
    }


}
