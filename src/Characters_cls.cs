/*
 * Runs the character shop: it gathers the Character_Item children of the shop scroll view and
 * keeps a per-character unlock flag array ScS (1 unlocked, 0 locked) plus the applied and browsed
 * selections. Awake collects the items and reads the saved flags. Start sorts the items by their
 * Index, applies free and test unlocks, hides locked deleted or retention items, then hands the
 * selection to Vehicle_Manager. Characters unlock by delayed coin purchase, by the rewarded-video
 * callback, or by level and video progress in Refresh_Character_Stats. Each path saves through
 * Write_Achievement_Data to EncryptedPlayerPrefs and, for nonzero flags, to iCloud, then redraws
 * the requirement buttons.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Characters_cls : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, assigned in Awake.
    /// </summary>
    public static Characters_cls instance;

    /// <summary>
    /// Selection used when no "ScurrentSelected" key has been saved yet.
    /// </summary>
    public int DEFAULT_CHAR_INDEX = 47;

    /// <summary>
    /// Applied and saved selection; currentSelected is the one being browsed and is copied here
    /// only by ApplyCharacter.
    /// </summary>
    public static int ScurrentSelected;
    public static int currentSelected;
    public static int character_Count;

    public Character_Item[] ch_Items;
    /// <summary>
    /// Holds each item's Index, used only as sort keys in Start.
    /// </summary>
    private int[] ch_keys;
    /// <summary>
    /// Unlock flag per character, paired by position with ch_Items after Start sorts them; saved
    /// under "ScS" plus the position.
    /// </summary>
    public int[] ScS;

    [Title("Window Values")]
    public UIScrollView shop_scrollView;
    public RD_Events character_RD;

    public Button shopRediectBtn;
    //< Video >
    [Title("Video Button Values")]
    public GameObject req_Video_Btn;
    public GameObject req_Coin_Btn;
    public GameObject req_Level_Btn;
    public TextMeshProUGUI req_Video_lbl;
    public TextMeshProUGUI req_Coin_lbl;
    public TextMeshProUGUI req_Level_lbl;
    //< Select >
    [Title("Select Button Values")]
    public GameObject select_Btn;

    /// <summary>
    /// Placeholder until Awake replaces it with the UIGrid cell width.
    /// </summary>
    private float CellWidth = 100f;

    private UIPanel shop_Panel;

    /// <summary>
    /// Static counter raised by GetTotalUnlockedCar and by counted unlocks; UnlockCharacter
    /// compares it to 3 for the rating prompt.
    /// </summary>
    public static int totalUnlockedCar;

    public Character_Item current_Ch_Item;

    /// <summary>
    /// Captured when a video starts, so the reward callback credits the character viewed at that
    /// moment even if the browsed selection changes meanwhile.
    /// </summary>
    private int earnCharIndex;
    /// <summary>
    /// Captured for the 0.2 s Invoke in Coin_Click, for the same reason.
    /// </summary>
    private int delayUnlockIndex;

    /// <summary>
    /// Cleared by Load_iCloud_Progress so the save that follows does not push cloud values back to
    /// the cloud; every save sets it true again.
    /// </summary>
    bool isCloudWrite = true;

    //< ------------------------------- Awake ------------------------------- >
    void Awake()
    {
        instance = this;

        // Both subscriptions are undone in OnDestroy.
        XML_CONSTANTS.on_XML_Loaded += on_XML_Update;

        shop_Panel = shop_scrollView.GetComponent<UIPanel>();
        Custom_Advertisment.a_onRewardVideoComplete += Sucessfull_video;

        // RefreshCharacters must run before Read_Achievement_Data, because it sets character_Count
        // and sizes ScS.
        CellWidth = shop_scrollView.GetComponent<UIGrid>().cellWidth;
        RefreshCharacters();

        Read_Achievement_Data();
        // Browsing starts on the applied character.
        currentSelected = ScurrentSelected;
    }

    void OnDestroy()
    {
        XML_CONSTANTS.on_XML_Loaded -= on_XML_Update;
        Custom_Advertisment.a_onRewardVideoComplete -= Sucessfull_video;
    }

    // Characteristics XML Changed Event.
    private void on_XML_Update()
    {
        for (int i = 0; i < character_Count; i++)
        {
            // Config entries match items by position; items beyond the config's length keep their
            // serialized requirements.
            if (i < XML_CONSTANTS.instance.VARIABLE.characters.Length)
            {
                ch_Items[i].unlock_Type = XML_CONSTANTS.instance.VARIABLE.characters[i].TYPE;
                ch_Items[i].REQUIRED_VIDEO_AMOUNT = XML_CONSTANTS.instance.VARIABLE.characters[i].VIDEO_R;
                ch_Items[i].REQUIRED_COIN_AMOUNT = XML_CONSTANTS.instance.VARIABLE.characters[i].COIN_R;
                ch_Items[i].REQUIRED_LEVEL_COUNT = XML_CONSTANTS.instance.VARIABLE.characters[i].LEVEL_R;
            }
        }

        Refresh_Character_Stats();
    }

    public void GetTotalUnlockedCar()
    {
        for (int i = 0; i < character_Count; i++)
        {
            if (ScS[i] == 1)
            {
                totalUnlockedCar += 1;
            }
        }
    }

    // Sets the characters index to shop grid index.
    public void UpdatePlacedIndex()
    {
        // GetComponentsInChildren skips inactive objects by default, so items hidden in Start get
        // no slot and the visible ones get consecutive grid positions.
        Character_Item[] placedItems = shop_scrollView.GetComponentsInChildren<Character_Item>();
        for (int i = 0; i < placedItems.Length; i++)
        {
            placedItems[i].PlacedIndex = i;
        }
    }

    void CheckLevelCharacter()
    {
        for (int i = 0; i < character_Count; i++)
        {
            if (ch_Items[i].unlock_Type == Character_Item.UNLOCKTYPE.LEVEL)
            {
                if ((ScS[i] == 0) && ch_Items[i].REQUIRED_LEVEL_COUNT <= Inventory_Manager.currentLevel)
                {
                    print("New char available");
                }
            }
        }
    }

    // Refresh characters grid list.
    void RefreshCharacters()
    {
        // Active children only, in hierarchy order; Start later reorders them by Index.
        ch_Items = shop_scrollView.GetComponentsInChildren<Character_Item>();
        character_Count = ch_Items.Length;
        ScS = new int[character_Count];
        ch_keys = new int[character_Count];
        for (int i = 0; i < character_Count; i++)
        {
            ch_Items[i].GetIndex();
            ch_Items[i].PlacedIndex = i;
        }
    }

    //< Test Method > Cheat Method.
    public void Test_UnlockAll_Characters()
    {
        for (int i = 0; i < character_Count; i++)
        {
            ScS[i] = 1;
            Write_Achievement_Data();
        }
    }

    public void WriteXml()
    {
    }

    void Start()
    {
        for (int i = 0; i < character_Count; i++)
        {
            ch_keys[i] = ch_Items[i].Index;
        }

        // Sorts ch_Items together with their keys in ascending Index order. ScS was already read
        // in Awake, so saved flag i now belongs to the item with the i-th smallest Index.
        Array.Sort(ch_keys, ch_Items);

        for (int i = 0; i < character_Count; i++)
        {
            if (ch_Items[i].unlock_Type == Character_Item.UNLOCKTYPE.FREE)
            {
                ScS[i] = 1;
            }

            // Video builds and the global test mode unlock every character and select 51.
            if (Test_Manager.instance._BUILD_TYPE == Test_Manager.BUILDTYPE.VIDEO_BUILD)
            {
                ScS[i] = 1;
                ScurrentSelected = 51;
                currentSelected = 51;
            }

            if (Test_Manager.instance._CHARACTER_UNLOCK_TEST == Test_Manager.TESTMODE.GLOBAL)
            {
                ScS[i] = 1;
                ScurrentSelected = 51;
                currentSelected = 51;
            }

            // Deleted and retention characters stay visible only once unlocked.
            if (ch_Items[i].unlock_Type == Character_Item.UNLOCKTYPE.DELETED && ScS[i] == 0)
            {
                ch_Items[i].gameObject.SetActive(false);
            }

            if ((ch_Items[i].unlock_Type == Character_Item.UNLOCKTYPE.RETENTION) && (ScS[i] == 0))
            {
                ch_Items[i].gameObject.SetActive(false);
            }

            ch_Items[i].Unlock_Status = ScS[i] == 1;
        }

        // Recomputed after hiding, so grid positions skip the hidden items.
        UpdatePlacedIndex();
        Write_Achievement_Data();
        current_Ch_Item = ch_Items[ScurrentSelected];
        Vehicle_Manager.instance.Select_Click(ScurrentSelected);
        Car.instance.UpdateAudio();
        GetTotalUnlockedCar();
        Refresh_Character_Stats();
    }

    //< ------------------------------- Logic Methods ------------------------------- >

    public bool isUnlockAvailable()
    {
        return false;
    }

    void Scroll_Update()
    {
        // PlacedIndex, not the array index, gives the cell position. Example: placed index 3 with
        // CellWidth 100 moves the view to x = -300 and the clip offset to 300, centring that cell.
        int index = ch_Items[ScurrentSelected].PlacedIndex;

        shop_scrollView.transform.localPosition = new Vector3(index * -CellWidth, 0f, 0f);
        shop_Panel.clipOffset = new Vector2(index * CellWidth, 0f);
        shop_scrollView.ResetPosition();
    }

    /* Main window methods */

    public void Character_Window_Click(bool isGift)
    {
        if (!isGift)
        {
            // Analytics are logged only for a user click, not a gift opening.
            Custom_FB.instance.Log_Event("Vehicle_Button_Click");
        }

        Scroll_Update();
        character_RD.gameObject.SetActive(true);
        Refresh_Character_Stats();
    }

    public void ApplyCharacter()
    {
        ScurrentSelected = currentSelected;
        Write_Achievement_Data();

        current_Ch_Item = ch_Items[ScurrentSelected];
        Vehicle_Manager.instance.Select_Click(ScurrentSelected);
        Car.instance.UpdateAudio();
    }

    public void Select_Click()
    {
        ApplyCharacter();
        character_RD.CustomDisable();
    }

    public void Close_Click()
    {
        Write_Achievement_Data();
        character_RD.CustomDisable();
    }

    public void RefreshLock()
    {

    }

    public void LevelClick()
    {
        AudioManager.instance.PlayOneShot(AudioManager.instance.clip_Error);
        CustomHaptic.instance.Trigger_Error();
    }

    /* Unlock methods */
    public void VideoEarn_Click()
    {
        // When no video is ready, a preloader shows while a tween waits up to RewardWaitDuration.
        // Each update polls for a video; if one appears, the sequence is killed without completing
        // and this method reruns through the ready branch. If the wait runs out, an apology popup
        // appears instead.
        if (Custom_Advertisment.instance.isRewardVideoAvailable(true))
        {

            earnCharIndex = currentSelected;
            Custom_Advertisment.instance.Show_Reward_Video(Custom_Advertisment.REWARD_TYPE.CHARACTER_EARN);
            Custom_FB.instance.Log_Event("Character_Reward_Video");
            Custom_AppFlyer.instance.Log_Event("RV_Character", null);
            Custom_FireBase.instance.Log_Event("RV_Character");
        }
        else
        {
            MNP.ShowPreloader(string.Empty, string.Empty);

            // Declared before assignment so the OnUpdate lambda can kill its own sequence.
            Sequence prev_seq = null;
            prev_seq = DOTween.Sequence().SetDelay(Custom_Advertisment.RewardWaitDuration)
                .OnComplete(() =>
                {
                    MNP.HidePreloader();
                    new MNPopup("Sorry, video not available right now", string.Empty)
                    .AddAction("OK", () => { })
                    .AddDismissListener(() => { })
                    .Show();
                })
                .OnUpdate(() =>
                {
                    if (Custom_Advertisment.instance.isRewardVideoAvailable(true))
                    {
                        MNP.HidePreloader();
                        // Kill(false) skips OnComplete, so the apology popup does not also appear.
                        prev_seq.Kill(false);
                        VideoEarn_Click();
                    }
                });
        }
    }

    public void Coin_Click()
    {
        // Only affordability is checked here; coins are deducted in DealyUnlock.
        if (ch_Items[currentSelected].REQUIRED_COIN_AMOUNT <= Inventory_Manager.coinCount)
        {
            delayUnlockIndex = currentSelected;
            // Cancelling first means repeated taps within 0.2 s schedule a single unlock.
            CancelInvoke("DealyUnlock");
            Invoke("DealyUnlock", 0.2f);
        }
        else
        {
            // Not enough coins: opens the coin shop and plays error feedback.
            shopRediectBtn.onClick.Invoke();
            AudioManager.instance.PlayOneShot(AudioManager.instance.clip_Error);
            CustomHaptic.instance.Trigger_Error();
        }
    }

    void DealyUnlock()
    {
        UnlockCharacter(delayUnlockIndex);
        ch_Items[delayUnlockIndex].Write_Data();
        Refresh_Character_Stats();
        // The negated price makes the call subtract coins.
        Inventory_Manager.instance.CoinUpdate_Shop(-ch_Items[delayUnlockIndex].REQUIRED_COIN_AMOUNT, true);
    }

    public void Sucessfull_video()
    {
        // The video-complete event fires for every reward type, so other rewards are ignored here.
        if (Custom_Advertisment.instance.rewardType != Custom_Advertisment.REWARD_TYPE.CHARACTER_EARN)
        {
            return;
        }
        ch_Items[earnCharIndex].watchedVideoAmount += 1;

        // Example: 3 required and 3 watched gives 0, so the character unlocks; the ScS check stops
        // a second unlock on later videos.
        if (ch_Items[earnCharIndex].REQUIRED_VIDEO_AMOUNT - ch_Items[earnCharIndex].watchedVideoAmount <= 0 && ScS[earnCharIndex] == 0)
        {
            UnlockCharacter(earnCharIndex);
        }
        ch_Items[earnCharIndex].Write_Data();
        Refresh_Character_Stats();
    }
    // For testing
    public void UnlockDirect(int ch_Index)
    {
        ScS[ch_Index] = 1;
        Write_Achievement_Data();
    }
    public void UnlockCharacter(int ch_Index)
    {
        ScS[ch_Index] = 1;
        Write_Achievement_Data();
        // Retention unlocks skip analytics and the unlock count, so they never trigger the
        // third-unlock rating prompt.
        if (ch_Items[ch_Index].unlock_Type != Character_Item.UNLOCKTYPE.RETENTION)
        {
            Custom_FB.instance.LogVehicleUnlock(ch_Index.ToString());
            Custom_FireBase.instance.LogVehicleUnlock(ch_Index);

            totalUnlockedCar += 1;

            if (totalUnlockedCar == 3)
            {
                NGUI_Links.instance.Show_Native_Rating();
            }
        }

        CustomHaptic.instance.Trigger_Medium();
        AudioManager.instance.PlayOneShot(AudioManager.instance.clip_New_Character);
        Doozy_Manager.instance.effects.gift_Par.Play();
    }

    // Update locked or unlocked states of characters.
    void Refresh_Character_Stats()
    {
        for (int i = 0; i < character_Count; i++)
        {

            // VIDEOS and LEVEL items unlock here silently, without the sound, haptic and counting
            // done by UnlockCharacter. For example, a level-5 requirement unlocks once
            // currentLevel reaches 5.
            if (ch_Items[i].unlock_Type == Character_Item.UNLOCKTYPE.VIDEOS)
            {
                if (ch_Items[i].REQUIRED_VIDEO_AMOUNT - ch_Items[i].watchedVideoAmount <= 0)
                {
                    ScS[i] = 1;
                }
            }

            if (ch_Items[i].unlock_Type == Character_Item.UNLOCKTYPE.LEVEL)
            {
                if (ch_Items[i].REQUIRED_LEVEL_COUNT <= Inventory_Manager.currentLevel)
                {
                    ScS[i] = 1;
                }
            }

            // Flag values other than 0 or 1, which cloud loading can assign, get neither call.
            if (ScS[i] == 1)
            {
                ch_Items[i].MakeUnlock();
            }
            else if (ScS[i] == 0)
            {
                ch_Items[i].MakeLock();
            }
        }

        Write_Achievement_Data();
        Update_GUI();
    }

    // Update Character Shop GUI.
    public void Update_GUI()
    {
        // Every button is hidden first, so exactly one shows at most.
        select_Btn.SetActive(false);

        req_Video_Btn.SetActive(false);
        req_Coin_Btn.SetActive(false);
        req_Level_Btn.SetActive(false);

        if (ScS[currentSelected] == 1)
        {
            select_Btn.SetActive(true);
        }
        else if (ch_Items[currentSelected].unlock_Type == Character_Item.UNLOCKTYPE.VIDEOS)
        {
            req_Video_Btn.SetActive(true);
            // Shows the remaining video count, for example "2 LEFT".
            req_Video_lbl.text = (ch_Items[currentSelected].REQUIRED_VIDEO_AMOUNT - ch_Items[currentSelected].watchedVideoAmount).ToString() + " LEFT";
        }
        else if (ch_Items[currentSelected].unlock_Type == Character_Item.UNLOCKTYPE.COINS)
        {
            if (Inventory_Manager.coinCount < ch_Items[currentSelected].REQUIRED_COIN_AMOUNT)
            {
                // When unaffordable, the price is dimmed but the button stays, and tapping it
                // opens the shop.
                req_Coin_lbl.alpha = 0.65f;
            }
            else
            {
                req_Coin_lbl.alpha = 1f;
            }

            req_Coin_Btn.SetActive(true);
            req_Coin_lbl.text = "<sprite=0>" + RDGlobal.FormatNumber_Without_Decimal_Zero(ch_Items[currentSelected].REQUIRED_COIN_AMOUNT);
        }
        else if (ch_Items[currentSelected].unlock_Type == Character_Item.UNLOCKTYPE.LEVEL)
        {
            req_Level_Btn.SetActive(true);
            req_Level_lbl.text = "LEVEL " + RDGlobal.FormatNumber_Without_Decimal_Zero(ch_Items[currentSelected].REQUIRED_LEVEL_COUNT);
        }
    }

    public int FindRandomCharacter()
    {

        List<int> locked_Chars = new List<int>();

        for (int i = 0; i < character_Count; i++)
        {
            if ((ScS[i] == 0) && ch_Items[i].unlock_Type != Character_Item.UNLOCKTYPE.FREE)
            {
                locked_Chars.Add(i);
            }
        }

        return 1;
    }

    //< Cloud Logic Methods >
    public void Load_iCloud_Progress()
    {
        for (int i = 0; i < character_Count; i++)
        {
            // Only nonzero cloud values overwrite local ones, so cloud progress can unlock but
            // never relock a character.
            int cloudValue = iCloud_Manager.instance.ReadCharacterKey("ScS" + i.ToString());
            if (cloudValue != 0)
            {
                ScS[i] = cloudValue;
            }
        }
        isCloudWrite = false;
        Write_Achievement_Data();
    }

    //< Save Progress Methods >
    public void Read_Achievement_Data()
    {
        for (int i = 0; i < character_Count; i++)
        {
            // A missing key counts as locked.
            ScS[i] = EncryptedPlayerPrefs.GetInt("ScS" + i.ToString(), 0);
        }

        ScurrentSelected = EncryptedPlayerPrefs.GetInt("ScurrentSelected", DEFAULT_CHAR_INDEX);
    }

    public void Write_Achievement_Data()
    {
        for (int i = 0; i < character_Count; i++)
        {
            EncryptedPlayerPrefs.SetInt("ScS" + i.ToString(), ScS[i]);
        }

        EncryptedPlayerPrefs.SetInt("ScurrentSelected", ScurrentSelected);

        for (int i = 0; i < character_Count; i++)
        {
            // Only nonzero flags are written, matching the load side, which ignores zero.
            if (isCloudWrite && ScS[i] != 0)
            {
                iCloud_Manager.instance.Write_iCloud_Character_Key("ScS" + i.ToString(), ScS[i].ToString());
            }
        }
        isCloudWrite = true;
    }
}
