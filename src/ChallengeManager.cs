/*
 * Runs a rolling series of gameplay challenges. It picks the current challenge from
 * Challenge_Editor's list, counts the flips, flip combos, perfect landings, distance and coins
 * that gameplay reports, and turns that count into a progress fill. When a challenge completes, it
 * pays a coin reward and advances to the next one. Requirements live in static cr_ fields, where
 * -1 means unused, and progress lives in static ac_ fields. Per-game counters are cleared at game
 * over, while the cumulative counters, index and status are saved to PlayerPrefs. A rewarded video
 * can skip the current challenge and pays the same reward through GiftClick.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeManager : MonoBehaviour
{
    /// <summary>
    /// One-based and never reset here. Set_Challenges maps it onto the list by modulo, so it can
    /// grow past the list length.
    /// </summary>
    public static int challengeIndex = 1;
    /// <summary>
    /// A requirement of -1 means this challenge does not use that measure. Get_ChallengeType relies
    /// on this to pick the type.
    /// </summary>
    public static int cr_Flip = -1;
    public static int cr_TotalFlip = -1;
    public static int cr_FlipSequence = -1;
    public static int cr_FlipSequence_combo = -1;
    public static int cr_Total_FlipSequence_combo = -1;
    public static int cr_PerfectLand = -1;
    public static int cr_TotalPerfectLand = -1;
    public static float cr_Distance = -1f;
    public static float cr_TotalDistance = -1f;
    public static int cr_TotalCoin = -1;

    public enum CHALLENGETYPE { NONE, FLIP, TOTAL_FLIP, FLIP_SEQUENCE, TOTAL_FLIP_SEQUENCE, PERFECT_LAND, TOTAL_PERFECT_LAND, DISTANCE, TOTAL_DISTANCE, TOTAL_COIN };
    public static ChallengeManager instance;
    /// <summary>
    /// Starts as NONE, the enum's first value. Check_Challenge_Status and UpdateChallengeGUI have
    /// no branch for NONE, so nothing is counted or described until Set_Challenges assigns a type.
    /// </summary>
    public static CHALLENGETYPE challengetype;
    public Canvas parentCanvas;
    public RD_Events speedoMeter;

    public RD_Events challengeHome;
    public RD_Events challengeInGame;

    public GameObject skipBtn;
    public GameObject giftBtn;

    public Image[] progressImages;
    public TextMeshProUGUI[] challengeHeaders;
    public TextMeshProUGUI challengeDescription;
    public TextMeshProUGUI challengeComplete_txt;

    public Coin_Beizer challenge_CoinBezier;
    public DOTweenAnimation challengBonus_alpha;
    public TextMeshProUGUI challengeAmount_txt;

    public glowTween ingameGlow;
    public glowTween mainMenuGlow;
    public GameObject mainmenuFlash;

    /// <summary>
    /// 1 means the current challenge is complete and its gift view is shown; 0 means it is in
    /// progress.
    /// </summary>
    public static int challengeStatus;
    /// <summary>
    /// Cleared by ChallengeSuccess so no counter changes between completion and the next challenge
    /// being loaded.
    /// </summary>
    public static bool isActive;
    public static bool isChallengeSuccess;

    /// <summary>
    /// Single-game counters are cleared at every game over, while the Total ones accumulate across
    /// games and are persisted.
    /// </summary>
    public static int ac_Flip;
    public static int ac_TotalFlip;
    public static int ac_FlipSequence_combo;
    public static int ac_Total_FlipSequence_combo;
    public static int ac_PerfectLand;
    public static int ac_TotalPerfectLand;
    public static float ac_Distance;
    public static float ac_TotalDistance;
    public static int ac_TotalCoin;

    /// <summary>
    /// Length of the current uninterrupted flip streak, compared against cr_FlipSequence.
    /// </summary>
    int flipCountRow;
    /// <summary>
    /// Cumulative distance captured at game start, which UpdateDistance adds the run's distance to.
    /// </summary>
    float initialDistance;

    /// <summary>
    /// False until the tutorial is done; every counting method returns early while it is false.
    /// </summary>
    public bool isGlobalActive = true;
    public static int challengeTryCounter;
    /// <summary>
    /// Fill ratio of achieved over required, applied to every progress image.
    /// </summary>
    float challengePercentage;
    /// <summary>
    /// Set by ChallengeSuccess so that Challenge_GameOver loads the next challenge's requirements.
    /// </summary>
    bool prevChallengeDone;
    int nothanksCounter;

    /// <summary>
    /// Loads saved progress first, so that Start sees the restored index, status and totals. The ad
    /// callbacks subscribed here are removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        instance = this;
        ReadData();
        isGlobalActive = false;
        challengeHome.gameObject.SetActive(false);
        skipBtn.gameObject.SetActive(false);
        if (challengeStatus == 1)       //AUTO_COMPLETED
            challengePercentage = 1f;

        Custom_Advertisment.a_onRewardVideoComplete += Sucessfull_video;
        Custom_Advertisment.a_onRewardVideoInComplete += UnSuccessfull_video;
    }

    private void OnDestroy()
    {
        Custom_Advertisment.a_onRewardVideoComplete -= Sucessfull_video;
        Custom_Advertisment.a_onRewardVideoInComplete -= UnSuccessfull_video;
    }

    private void Start()
    {
        isActive = true;

        // During the tutorial the canvas is hidden and counting is off. Challenge_GameOver turns
        // both back on once the tutorial is done.
        if (!Tutorial_Manager.instance.isTutorialDone)
        {
            isGlobalActive = false;
            parentCanvas.enabled = false;
        }
        else
        {
            isGlobalActive = true;
        }

        // Set_Challenges must come before the status check and the GUI updates because they read
        // the cr_ values and challengetype it fills in. Start runs after every Awake, so
        // Challenge_Editor's list is already built.
        ShowChallengeHome();
        Set_Challenges();
        Check_Challenge_Status();
        UpdateGUI();
        UpdateProgressGUI();
        UpdateChallengeGUI();
        SetChallengHome();
        Debug.Log("ch percentagec" + challengePercentage);
    }
    public void StartGame()
    {
        challengeTryCounter++;
        CancelInvoke("HideChallengeHome");
        challengeInGame.CustomDisable();
        challengeHome.CustomDisable();
        // Snapshot for distance challenges: with 120 saved and a run of 50, UpdateDistance gives
        // 170.
        initialDistance = ac_TotalDistance;
    }

    public void _Nothanks_BoosterManager()
    {
        // Only the first call shows the panel, because nothing here resets the counter.
        if (nothanksCounter != 0) return;
        ShowChallengeHome();
        nothanksCounter++;
    }

    public void ShowChallengeHome_Click()
    {
        AudioManager.instance.PlayOneShot(AudioManager.instance.clip_ChallengeOpenSfx);
        ShowChallengeHome();
    }

    public void HideChallengeHome_Click()
    {
        AudioManager.instance.PlayOneShot(AudioManager.instance.clip_ChallengeCloseSfx);
        CancelInvoke("HideChallengeHome");
        HideChallengeHome();
    }


    public void ShowChallengeHome()
    {
        // Cancelling first keeps a single pending hide, so each show restarts the six-second timer
        // instead of stacking hides.
        CancelInvoke("HideChallengeHome");
        Invoke("HideChallengeHome", 6f);
        challengeInGame.gameObject.SetActive(false);
        challengeHome.gameObject.SetActive(true);
    }

    void HideChallengeHome()
    {
        // While the in-app popup screens or the first booster's first extra object is visible,
        // hiding is postponed by re-showing, which schedules another check six seconds later.
        if (Popup_Inapp_Manager.instance.screens_parent.gameObject.activeInHierarchy || Booster_Manager.instance.boosters[0].otherObjects[0].activeInHierarchy)
        {
            ShowChallengeHome();
            return;
        }
        else
        {
            challengeInGame.gameObject.SetActive(true);
            challengeHome.gameObject.SetActive(false);
            mainMenuGlow.gameObject.SetActive(false);
        }
    }

    void SetChallengHome()
    {
        if (challengeStatus == 1)
        {
            challengeDescription.gameObject.SetActive(false);
            challengeComplete_txt.gameObject.SetActive(true);
            giftBtn.SetActive(true);
        }
        else
        {
            challengeDescription.gameObject.SetActive(true);
            challengeComplete_txt.gameObject.SetActive(false);
            giftBtn.SetActive(false);
        }
    }

    public void Challenge_GameOver()
    {

        // Saves, then swaps the challenge panels for the speedometer. It cancels the delayed call
        // left by ShowChalleneSuccess so it cannot fire after game over.
        WriteData();
        CancelInvoke("AutoShowSpeedoMeter");
        AutoShowSpeedoMeter();
        if (Tutorial_Manager.instance.isTutorialDone)
        {
            isGlobalActive = true;
            parentCanvas.enabled = true;
        }
        // Without the tutorial done, nothing below runs, so counters and the try count stay as
        // they are.
        if (!isGlobalActive) return;

        if (challengeStatus != 1) challengeTryCounter++;
        if (challengeTryCounter >= 1)
        {
            skipBtn.SetActive(true);
        }

        // Clears only the single-game counters so the next run starts at zero; the cumulative ones
        // carry over.
        Reset_active_variables();
        Check_Challenge_Status();
        UpdateGUI();
        UpdateChallengeGUI();
        SetChallengHome();
        ShowChallengeHome();

        // ChallengeSuccess already advanced challengeIndex and cleared the counters during play.
        // Here the next challenge's requirements are loaded, progress returns to zero, counting
        // resumes and the result is saved.
        if (prevChallengeDone)
        {
            Reset_active_variables();
            Rest_Total_Variables();
            challengeStatus = 0;
            challengeDescription.gameObject.SetActive(true);
            challengeComplete_txt.gameObject.SetActive(false);
            skipBtn.SetActive(true);
            challengePercentage = 0f;
            Set_Challenges();
            UpdateGUI();
            UpdateProgressGUI();
            UpdateChallengeGUI();
            isActive = true;
            WriteData();
            prevChallengeDone = false;
        }
        else
        {
            skipBtn.SetActive(true);
        }
    }


    public void GiftClick()
    {
        // When called from ChallengeSuccess this still posts the completed challenge's number,
        // because the increment happens afterwards.
        Custom_LeaderBoard._instance.PostChallenges(challengeIndex);
        giftBtn.SetActive(false);
        skipBtn.SetActive(false);
        WriteData();

        mainmenuFlash.SetActive(true);
        DOTween.Sequence().SetDelay(4.0f).OnComplete(() =>
        {
            mainmenuFlash.SetActive(false);
        }
        );

        // Base reward is round(COIN_BASE × local_coin_factor ^ COIN_POWER_FACTOR); for example 10
        // × 2² gives 40.
        float coinBase = Mathf.Round
            (XML_CONSTANTS.instance.VARIABLE.COIN_BASE * Mathf.Pow
                                (XML_CONSTANTS.instance.VARIABLE.local_coin_factor, XML_CONSTANTS.instance.VARIABLE.COIN_POWER_FACTOR));

        // Single-game challenges pay four times the base and cumulative ones eight times, so a
        // base of 40 pays 160 or 320.
        float totalCoins = coinBase * 4;

        if (challengetype == CHALLENGETYPE.TOTAL_FLIP || challengetype == CHALLENGETYPE.TOTAL_FLIP_SEQUENCE ||
            challengetype == CHALLENGETYPE.TOTAL_DISTANCE || challengetype == CHALLENGETYPE.TOTAL_PERFECT_LAND ||
            challengetype == CHALLENGETYPE.TOTAL_COIN)
        {
            totalCoins = coinBase * 8;
        }

        // The animation and the "+amount" label appear only when this is enabled, but the coins
        // are credited below either way.
        if (XML_CONSTANTS.instance.VARIABLE.COIN_BEIZER_ENABLED)
        {
            challengBonus_alpha.gameObject.SetActive(true);
            challengBonus_alpha.DORestart();
            challenge_CoinBezier.transform.position = giftBtn.transform.position;
            challenge_CoinBezier.Spwan_Particles();
            challengeAmount_txt.text = "+" + RDGlobal.FormatNumber_Without_Decimal_Zero(totalCoins) + "<sprite=0>";
        }

        AudioManager.instance.PlayOneShot(AudioManager.instance.clip_afterDoubleCoin);
        Inventory_Manager.instance.CoinUpdate(totalCoins);
        Inventory_Manager.instance.WriteData();
    }



    /// <summary>
    /// Each flip adds to both the single-game and the cumulative count whatever the current type;
    /// only the active type's counter is compared.
    /// </summary>
    public void Increase_Flip(int count)
    {
        if (!isActive || !isGlobalActive) return;
        ac_Flip += count;
        ac_TotalFlip += count;
        Check_Challenge_Status();
        WriteData();
    }

    public void Increase_PerfectLand(int count)
    {
        if (!isActive || !isGlobalActive) return;
        ac_PerfectLand += count;
        ac_TotalPerfectLand += count;
        Check_Challenge_Status();
        WriteData();
    }

    /// <summary>
    /// The count argument is not used; each call lengthens the streak by exactly one.
    /// </summary>
    public void Increase_Flip_Combo(int count)
    {
        if (!isActive || !isGlobalActive) return;
        flipCountRow++;
        // A full streak scores one combo and restarts. With cr_FlipSequence 3, three calls without
        // Reset_Flip_Combo score one triple. A length of -1 never scores.
        if (cr_FlipSequence != -1 && flipCountRow >= cr_FlipSequence)
        {
            flipCountRow = 0;
            if (challengetype == CHALLENGETYPE.FLIP_SEQUENCE)
            {
                ac_FlipSequence_combo++;
            }
            else if (challengetype == CHALLENGETYPE.TOTAL_FLIP_SEQUENCE)
            {
                ac_Total_FlipSequence_combo++;
            }
        }
        Check_Challenge_Status();
        WriteData();
    }

    /// <summary>
    /// The result replaces the stored distance rather than adding to it, and nothing is saved here;
    /// a later WriteData persists it.
    /// </summary>
    public void UpdateDistance(float distance)
    {
        if (!isActive || !isGlobalActive) return;

        if (challengetype != CHALLENGETYPE.DISTANCE && challengetype != CHALLENGETYPE.TOTAL_DISTANCE) return;
        if (challengetype == CHALLENGETYPE.DISTANCE)
        {
            ac_Distance = initialDistance + distance;
        }
        else if (challengetype == CHALLENGETYPE.TOTAL_DISTANCE)
        {
            ac_TotalDistance = initialDistance + distance;
        }
        Check_Challenge_Status();
    }

    /// <summary>
    /// Coins are counted only while a TOTAL_COIN challenge is running.
    /// </summary>
    public void UpdateCoins(int coinCount)
    {
        if (!isActive || !isGlobalActive) return;
        if (challengetype != CHALLENGETYPE.TOTAL_COIN) return;
        ac_TotalCoin += coinCount;
        Debug.Log("actotaol" + ac_TotalCoin + " vs req" + ChallengeManager.cr_TotalCoin);
        Check_Challenge_Status();
        WriteData();
    }

    /// <summary>
    /// Breaks the current flip streak, so combo counting starts again from zero.
    /// </summary>
    public void Reset_Flip_Combo()
    {
        if (!isActive || !isGlobalActive) return;
        flipCountRow = 0;
    }



    /// <summary>
    /// Only the branch for challengetype runs. The 1.0f factor forces float division, so 3 of 5
    /// flips gives 0.6 rather than 0. Reaching the requirement calls ChallengeSuccess, which clears
    /// isActive so later calls stop at the guard.
    /// </summary>
    void Check_Challenge_Status()
    {
        if (!isActive || !isGlobalActive) return;

        if (challengetype == CHALLENGETYPE.FLIP)
        {
            challengePercentage = ac_Flip / (cr_Flip * 1.0f);
            if (ac_Flip >= cr_Flip)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }

        else if (challengetype == CHALLENGETYPE.TOTAL_FLIP)
        {
            challengePercentage = ac_TotalFlip / (cr_TotalFlip * 1.0f);
            if (ac_TotalFlip >= cr_TotalFlip)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }

        else if (challengetype == CHALLENGETYPE.FLIP_SEQUENCE)
        {
            challengePercentage = ac_FlipSequence_combo / (cr_FlipSequence_combo * 1.0f);
            if (ac_FlipSequence_combo >= cr_FlipSequence_combo)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }

        else if (challengetype == CHALLENGETYPE.TOTAL_FLIP_SEQUENCE)
        {
            challengePercentage = ac_Total_FlipSequence_combo / (cr_Total_FlipSequence_combo * 1.0f);
            if (ac_Total_FlipSequence_combo >= cr_Total_FlipSequence_combo)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }

        else if (challengetype == CHALLENGETYPE.PERFECT_LAND)
        {
            challengePercentage = ac_PerfectLand / (cr_PerfectLand * 1.0f);
            if (ac_PerfectLand >= cr_PerfectLand)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }
        else if (challengetype == CHALLENGETYPE.TOTAL_PERFECT_LAND)
        {
            challengePercentage = ac_TotalPerfectLand / (cr_TotalPerfectLand * 1.0f);
            if (ac_TotalPerfectLand >= cr_TotalPerfectLand)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }

        else if (challengetype == CHALLENGETYPE.DISTANCE)
        {
            challengePercentage = ac_Distance / (cr_Distance * 1.0f);
            if (ac_Distance >= cr_Distance)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }
        else if (challengetype == CHALLENGETYPE.TOTAL_DISTANCE)
        {
            challengePercentage = ac_TotalDistance / (cr_TotalDistance * 1.0f);
            if (ac_TotalDistance >= cr_TotalDistance)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }
        else if (challengetype == CHALLENGETYPE.TOTAL_COIN)
        {
            challengePercentage = ac_TotalCoin / (cr_TotalCoin * 1.0f);
            if (ac_TotalCoin >= cr_TotalCoin)
            {
                ChallengeSuccess();
            }
            UpdateGUI();
        }

    }

    public void UpdateGUI()
    {
        // Every progress image gets the same fill.
        for (int i = 0; i < progressImages.Length; i++)
        {
            progressImages[i].fillAmount = challengePercentage;
        }
    }

    /// <summary>
    /// Headers show challengeIndex, and the description is built from the active type's
    /// requirement.
    /// </summary>
    public void UpdateChallengeGUI()
    {
        for (int i = 0; i < challengeHeaders.Length; i++)
            challengeHeaders[i].text = "CHALLENGE " + challengeIndex;

        if (challengetype == CHALLENGETYPE.FLIP)
            challengeDescription.text = "DO " + cr_Flip + " FLIPS IN ONE GAME";

        else if (challengetype == CHALLENGETYPE.TOTAL_FLIP)
            challengeDescription.text = "DO " + cr_TotalFlip + " FLIPS IN TOTAL";

        else if (challengetype == CHALLENGETYPE.FLIP_SEQUENCE)
        {
            // Only sequence lengths 2, 3 and 4 have wording; any other length leaves the previous
            // description text in place.
            if (cr_FlipSequence == 2)
                challengeDescription.text = "DO " + cr_FlipSequence_combo + " DOUBLE FLIPS IN ONE GAME";
            else if (cr_FlipSequence == 3)
                challengeDescription.text = "DO " + cr_FlipSequence_combo + " TRIPLE FLIPS IN ONE GAME";
            else if (cr_FlipSequence == 4)
                challengeDescription.text = "DO " + cr_FlipSequence_combo + " QUADRUPLE FLIPS IN ONE GAME";
        }

        else if (challengetype == CHALLENGETYPE.TOTAL_FLIP_SEQUENCE)
        {
            if (cr_FlipSequence == 2)
                challengeDescription.text = "DO " + cr_Total_FlipSequence_combo + " DOUBLE FLIPS IN TOTAL";
            else if (cr_FlipSequence == 3)
                challengeDescription.text = "DO " + cr_Total_FlipSequence_combo + " TRIPLE FLIPS IN TOTAL";
            else if (cr_FlipSequence == 4)
                challengeDescription.text = "DO " + cr_Total_FlipSequence_combo + " QUADRUPLE FLIPS IN TOTAL";
        }

        else if (challengetype == CHALLENGETYPE.PERFECT_LAND)
            challengeDescription.text = "MAKE " + cr_PerfectLand + " PERFECT LANDINGS IN ONE GAME";

        else if (challengetype == CHALLENGETYPE.TOTAL_PERFECT_LAND)
            challengeDescription.text = "MAKE " + cr_TotalPerfectLand + " PERFECT LANDINGS IN TOTAL";

        else if (challengetype == CHALLENGETYPE.DISTANCE)
            challengeDescription.text = "TRAVEL " + cr_Distance + "m IN ONE GAME";

        else if (challengetype == CHALLENGETYPE.TOTAL_DISTANCE)
            challengeDescription.text = "TRAVEL " + cr_TotalDistance + "m IN TOTAL";

        else if (challengetype == CHALLENGETYPE.TOTAL_COIN)
            challengeDescription.text = "GET " + cr_TotalCoin + " COINS IN TOTAL";
    }

    public void UpdateProgressGUI()
    {
        for (int i = 0; i < progressImages.Length; i++)
        {
            progressImages[i].fillAmount = challengePercentage;
        }
    }



    /// <summary>
    /// Single-game counters; WriteData saves none of them.
    /// </summary>
    void Reset_active_variables()
    {
        ac_Flip = 0;
        ac_FlipSequence_combo = 0;
        ac_PerfectLand = 0;
        ac_Distance = 0;
    }

    /// <summary>
    /// Cumulative counters, cleared only when a challenge is completed or skipped.
    /// </summary>
    void Rest_Total_Variables()
    {
        ac_TotalFlip = 0;
        ac_Total_FlipSequence_combo = 0;
        ac_TotalPerfectLand = 0;
        ac_TotalDistance = 0;
        ac_TotalCoin = 0;
    }


    /// <summary>
    /// The first cr_ field that is not -1, in this fixed order, decides the type. cr_FlipSequence
    /// is not checked because it only gives the combo length. If all are -1, the previous type
    /// stays.
    /// </summary>
    void Get_ChallengeType()
    {
        if (cr_Flip != -1) challengetype = CHALLENGETYPE.FLIP;
        else if (cr_TotalFlip != -1) challengetype = CHALLENGETYPE.TOTAL_FLIP;
        else if (cr_FlipSequence_combo != -1) challengetype = CHALLENGETYPE.FLIP_SEQUENCE;
        else if (cr_Total_FlipSequence_combo != -1) challengetype = CHALLENGETYPE.TOTAL_FLIP_SEQUENCE;
        else if (cr_PerfectLand != -1) challengetype = CHALLENGETYPE.PERFECT_LAND;
        else if (cr_TotalPerfectLand != -1) challengetype = CHALLENGETYPE.TOTAL_PERFECT_LAND;
        else if (cr_Distance != -1) challengetype = CHALLENGETYPE.DISTANCE;
        else if (cr_TotalDistance != -1) challengetype = CHALLENGETYPE.TOTAL_DISTANCE;
        else if (cr_TotalCoin != -1) challengetype = CHALLENGETYPE.TOTAL_COIN;
    }

    void Set_Challenges()
    {
        // The index wraps round the list, and multiple counts completed laps. With 20 entries,
        // challenge 23 uses entry 2, a total of 20 flips, with multiple 1, so the requirement
        // doubles to 40.
        int index = (challengeIndex - 1) % Challenge_Editor.instance.challengeList.Count;
        int multiple = (challengeIndex - 1) / Challenge_Editor.instance.challengeList.Count;
        Challenge challenge = Challenge_Editor.instance.challengeList[index];
        cr_Flip = challenge.required_Filp != -1 ? challenge.required_Filp * (1 + multiple) : -1;
        cr_TotalFlip = challenge.required_TotalFilp != -1 ? challenge.required_TotalFilp * (1 + multiple) : -1;
        // Unused requirements keep -1 instead of being multiplied into another negative number.
        cr_FlipSequence = challenge.required_FlipSequence;//dont multiple this as it is the flip combo sequence(sets double triple etc)
        cr_FlipSequence_combo = challenge.required_FlipSequence_combo != -1 ? challenge.required_FlipSequence_combo * (1 + multiple) : -1;
        cr_Total_FlipSequence_combo = challenge.required_Total_FlipSequence_combo != -1 ? challenge.required_Total_FlipSequence_combo * (1 + multiple) : -1;
        cr_PerfectLand = challenge.required_PerfectLand != -1 ? challenge.required_PerfectLand * (1 + multiple) : -1;
        cr_TotalPerfectLand = challenge.required_TotalPerfectLand != -1 ? challenge.required_TotalPerfectLand * (1 + multiple) : -1;
        cr_Distance = challenge.required_Distance != -1 ? challenge.required_Distance * (1 + multiple) : -1;
        cr_TotalDistance = challenge.required_TotalDistance != -1 ? challenge.required_TotalDistance * (1 + multiple) : -1;
        cr_TotalCoin = challenge.required_Total_Coins != -1 ? challenge.required_Total_Coins * (1 + multiple) : -1;
        Get_ChallengeType();
    }

    void ShowChalleneSuccess()
    {
        speedoMeter.CustomDisable();
        challengeInGame.gameObject.SetActive(false);
        challengeHome.gameObject.SetActive(true);
        AudioManager.instance.PlayOneShot(AudioManager.instance.clip_ChallengeComplete);
        // Challenge_GameOver cancels this if the game ends within the five seconds.
        Invoke("AutoShowSpeedoMeter", 5.0f);
    }

    void AutoShowSpeedoMeter()
    {
        challengeInGame.CustomDisable();
        challengeHome.CustomDisable();
        speedoMeter.gameObject.SetActive(true);
    }

    /// <summary>
    /// Status is set to 1 before SetChallengHome so the completed view shows. GiftClick runs before
    /// challengeIndex++ so the reward type and the posted index belong to the finished challenge.
    /// Status returns to 0 before saving, so a reload does not show it complete.
    /// </summary>
    void ChallengeSuccess()
    {
        isActive = false;
        challengeStatus = 1;
        SetChallengHome();
        ShowChalleneSuccess();
        GiftClick();
        prevChallengeDone = true;
        challengeStatus = 0;
        challengeIndex++;
        Reset_active_variables();
        Rest_Total_Variables();
        WriteData();
    }
    void Update()
    {
    }

    public void SkipChallenge_Click()
    {
        if (Custom_Advertisment.instance.isRewardVideoAvailable(true))
        {
            Custom_Advertisment.instance.Show_Reward_Video(Custom_Advertisment.REWARD_TYPE.SKIP_CHALLENGE);
            Custom_FB.instance.Log_Event("SkipChallenge_Reward_Video");
            Custom_AppFlyer.instance.Log_Event("RV_SkipChallenge", null);
            Custom_FireBase.instance.Log_Event("SkipChallenge_Reward_Video");
        }
        else
        {
            // With no video ready, a preloader shows and every tween update checks again, for up
            // to RewardWaitDuration. If no video becomes ready in that time, the sorry popup
            // appears.
            MNP.ShowPreloader(string.Empty, string.Empty);
            // Declared before assignment so the OnUpdate lambda can kill its own sequence.
            Sequence s = null;
            s = DOTween.Sequence().
               SetDelay(Custom_Advertisment.RewardWaitDuration).
                OnComplete(() =>
                {
                    MNP.HidePreloader();
                    MNPopup message = new MNPopup("Sorry, video not available right now", string.Empty);
                    message.AddAction("OK", delegate { });
                    message.AddDismissListener(delegate { });
                    message.Show();
                }).OnUpdate(() =>
                {
                    // A video that becomes ready kills the wait, which stops the sorry popup, and
                    // the click is retried.
                    if (Custom_Advertisment.instance.isRewardVideoAvailable(true))
                    {
                        MNP.HidePreloader();
                        s.Kill();
                        SkipChallenge_Click();
                    }
                });
        }
    }

    public void UnSuccessfull_video()
    {
        if (Custom_Advertisment.instance.rewardType != Custom_Advertisment.REWARD_TYPE.SKIP_CHALLENGE)
        {
            return;
        }
    }
    public void Sucessfull_video()
    {
        // Only rewards requested by SkipChallenge_Click are handled.
        if (Custom_Advertisment.instance.rewardType != Custom_Advertisment.REWARD_TYPE.SKIP_CHALLENGE)
        {
            return;
        }
        // The skip is marked complete and paid at once through GiftClick with the current type.
        CancelInvoke("HideChallengeHome");
        skipBtn.SetActive(false);
        challengeStatus = 1;
        SetChallengHome();
        GiftClick();
        ShowChallengeHome();
        // After three seconds, the same advance as Challenge_GameOver runs: the next index,
        // cleared counters, new requirements and a save.
        DOTween.Sequence().SetDelay(3.0f).OnComplete(() =>
        {
            ShowChallengeHome();
            mainmenuFlash.SetActive(false);
            mainMenuGlow.gameObject.SetActive(true);
            mainMenuGlow.StartInstant();
            Reset_active_variables();
            Rest_Total_Variables();
            challengeIndex++;
            challengeStatus = 0;
            challengeDescription.gameObject.SetActive(true);
            challengeComplete_txt.gameObject.SetActive(false);
            challengePercentage = 0f;
            Set_Challenges();
            UpdateGUI();
            UpdateProgressGUI();
            UpdateChallengeGUI();
            isActive = true;
            WriteData();
            ShowChallengeHome();
        });
    }

    /// <summary>
    /// Saves only the index, the status and the cumulative counters; single-game counters and the
    /// flip streak exist only in memory.
    /// </summary>
    public void WriteData()
    {
        PlayerPrefs.SetInt("challengeIndex", challengeIndex);
        PlayerPrefs.SetInt("challengeStatus", challengeStatus);
        PlayerPrefs.SetInt("ac_TotalFlip", ac_TotalFlip);
        PlayerPrefs.SetInt("ac_Total_FlipSequence_combo", ac_Total_FlipSequence_combo);
        PlayerPrefs.SetInt("ac_TotalPerfectLand", ac_TotalPerfectLand);
        PlayerPrefs.SetFloat("ac_TotalDistance", ac_TotalDistance);
        PlayerPrefs.SetInt("ac_TotalCoin", ac_TotalCoin);
    }

    public void ReadData()
    {
        // Each current static value is the default, so a missing key keeps it, for example index 1
        // and status 0 on a fresh start.
        challengeIndex = PlayerPrefs.GetInt("challengeIndex", challengeIndex);
        challengeStatus = PlayerPrefs.GetInt("challengeStatus", challengeStatus);
        ac_TotalFlip = PlayerPrefs.GetInt("ac_TotalFlip", ac_TotalFlip);
        ac_Total_FlipSequence_combo = PlayerPrefs.GetInt("ac_Total_FlipSequence_combo", ac_Total_FlipSequence_combo);
        ac_TotalPerfectLand = PlayerPrefs.GetInt("ac_TotalPerfectLand", ac_TotalPerfectLand);
        ac_TotalDistance = PlayerPrefs.GetFloat("ac_TotalDistance", ac_TotalDistance);
        ac_TotalCoin = PlayerPrefs.GetInt("ac_TotalCoin", ac_TotalCoin);
    }

    void OnApplicationPause(bool status)
    {
        // Unity passes false when the app resumes from a pause, and only that case saves here.
        if (!status)
        {
            WriteData();
        }
    }
}
