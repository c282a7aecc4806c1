/*
 * Builds the fixed, ordered list of challenge definitions that ChallengeManager cycles through. In
 * Awake, one helper per challenge kind creates a Challenge with a single requirement set and
 * appends it, so list position is play order. ChallengeManager reads the list in its Start, which
 * runs after this Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class Challenge_Editor : MonoBehaviour
{
    public static Challenge_Editor instance;
    public List<Challenge> challengeList = new List<Challenge>();
    /// <summary>
    /// Overwritten with the real list size in Awake and only logged.
    /// </summary>
    int challengeCount = 11;

    private void Awake()
    {
        // The instance is published before the list is filled; readers in Start then see the full
        // list.
        instance = this;
        Set_Challenges();
        challengeCount = challengeList.Count;
        Debug.Log("total Challenges" + challengeCount);
    }

    //Edit as per requirment 
    void Set_Flip_Challenge(int requiredFlip)
    {
        Challenge ch = new Challenge();
        ch.required_Filp = requiredFlip;
        challengeList.Add(ch);
    }

    void Set_Total_Flip_Challenge(int requiredFlip)
    {
        Challenge ch = new Challenge();
        ch.required_TotalFilp = requiredFlip;
        challengeList.Add(ch);
    }

    void Set_Flip_Sequence_Challenge(int sequence, int requiredFlip)
    {
        // requiredFlip counts completed combos of this length, not single flips.
        Challenge ch = new Challenge();
        ch.required_FlipSequence = sequence;        //eg sequence 2 =double flip : 3 = triple flip : 4 = quad flip
        ch.required_FlipSequence_combo = requiredFlip;
        challengeList.Add(ch);
    }

    void Set_Total_Flip_Sequence_Challenge(int sequence, int requiredFlip)
    {
        Challenge ch = new Challenge();
        // Shares the combo length field with the single-game variant, so ChallengeManager reads
        // both kinds from cr_FlipSequence.
        ch.required_FlipSequence = sequence;
        ch.required_Total_FlipSequence_combo = requiredFlip;
        challengeList.Add(ch);
    }

    void Set_Perfect_Landing_Challenge(int requriedLanding)
    {
        Challenge ch = new Challenge();
        ch.required_PerfectLand = requriedLanding;
        challengeList.Add(ch);
    }

    void Set_Total_Perfect_Landing_Challenge(int requriedLanding)
    {
        Challenge ch = new Challenge();
        ch.required_TotalPerfectLand = requriedLanding;
        challengeList.Add(ch);
    }

    void Set_Distance_Challenge(int requieDistance)
    {
        Challenge ch = new Challenge();
        ch.required_Distance = requieDistance;
        challengeList.Add(ch);
    }

    void Set_Total_Distance_Challenge(int requieDistance)
    {
        Challenge ch = new Challenge();
        ch.required_TotalDistance = requieDistance;
        challengeList.Add(ch);
    }

    void Set_Total_Coins_Challenge(int requieCoins)
    {
        Challenge ch = new Challenge();
        ch.required_Total_Coins = requieCoins;
        challengeList.Add(ch);
    }

    /// <summary>
    /// Each call appends all twenty entries, so calling it again would duplicate them. The second
    /// block repeats the kinds with higher targets, and ChallengeManager scales every entry again
    /// on each lap through the list.
    /// </summary>
    public void Set_Challenges()
    {
        //CHALLENGE 1
        Set_Flip_Challenge(5);
        Set_Distance_Challenge(100);
        Set_Total_Flip_Challenge(20);
        Set_Perfect_Landing_Challenge(4);
        Set_Flip_Sequence_Challenge(2, 2);
        Set_Total_Coins_Challenge(20);
        Set_Total_Distance_Challenge(300);
        Set_Total_Flip_Sequence_Challenge(3, 2);
        Set_Total_Perfect_Landing_Challenge(15);
        Set_Total_Flip_Sequence_Challenge(2, 10);

        //----------CHALLENGE 2(INCREASED NUMBER)
        Set_Distance_Challenge(135);
        Set_Flip_Challenge(12);
        Set_Perfect_Landing_Challenge(8);
        Set_Flip_Sequence_Challenge(2, 4);
        Set_Total_Flip_Challenge(30);
        Set_Total_Distance_Challenge(350);
        Set_Total_Coins_Challenge(35);
        Set_Total_Flip_Sequence_Challenge(3, 4);
        Set_Total_Perfect_Landing_Challenge(25);
        Set_Total_Flip_Sequence_Challenge(2, 14);
    }
}
