/*
 * Holds the player's coins and level in static fields, persists them through encrypted prefs and a
 * cloud key store, and drives the coin labels, level labels and level theme. Awake loads and
 * re-saves the values, and Start applies the theme, coin target and labels. Coin changes update
 * and save the stored total at once, while a separate display value is tweened toward it so the
 * labels count up or down. Cloud progress is merged by taking the higher level and coins, then
 * saved locally without being written back to the cloud.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Sirenix.OdinInspector;


public class Inventory_Manager : MonoBehaviour
{
    public static Inventory_Manager instance;

    public Item[] INVENTORY_ITMES;

    public static int currentLevel = 1;

    public static float coinCount;
    /// <summary>
    /// The value currently shown on the coin labels; it lags coinCount while a tween runs and is
    /// set back to coinCount whenever the labels are refreshed.
    /// </summary>
    public static float dispaly_coinCount;

    [ReadOnly]
    public float nextLevelCoinTarget;


    public int TestRequiredLevel = -1;
    public float TestDistance = 50.0f;

    public bool isTestMode;

    private Tween _coinUpdateTween;
    private Tween _coinUpdateTween_shop;
    /// <summary>
    /// The two queues are filled and emptied together, so each queued action is paired with the
    /// amount at the same position.
    /// </summary>
    private Queue<UnityAction<float>> _coinActions = new Queue<UnityAction<float>>();
    private Queue<float> _amountQueue = new Queue<float>();

    bool isCloudWrite = true;

    public void Awake()
    {
        instance = this;

        ReadData();

        // Saving right after reading stores the defaults (30 coins, level 1) on a first launch.
        // isCloudWrite is still true at this point, so the values also go to the cloud store.
        WriteData();
        dispaly_coinCount = coinCount;

        XML_CONSTANTS.on_XML_Loaded += on_XML_Update;
    }

    void OnDestroy()
    {
        XML_CONSTANTS.on_XML_Loaded -= on_XML_Update;
    }


    //On Update Items values and Level Scaling.
    private void on_XML_Update()
    {
        for (int i = 0; i < INVENTORY_ITMES.Length; i++)
        {
            INVENTORY_ITMES[i].on_XML_Update();
        }

    }

    void Firebase_FirstEvent()
    {
        Custom_FireBase.instance.Custom_LogEvent("App_Launch");
    }


    private void Start()
    {
        //set Level Settings Values.
        SetLevelTheme(true);
        CalculateLevelTarget();
        Refresh_GUI();
        Refresh_GUI_Single();
        Set_Coin_Position(true);

        Invoke("Firebase_FirstEvent", 10.0f);
    }

    //Upgrade Level in Progress.
    public void UpgradeLevel()
    {

        currentLevel++;

        Custom_FB.instance.LogLevelComplete(currentLevel.ToString());
        Custom_FireBase.instance.LogLevelComplete("level_achieved", currentLevel);
        Custom_AppFlyer.instance.AF_LevelComplete("af_level_achieved", currentLevel.ToString());

        if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
        {
            Custom_FireBase.instance.LogLevelComplete("level_achieved_solo", currentLevel);
            Custom_AppFlyer.instance.AF_LevelComplete("af_level_achieved_solo", currentLevel.ToString());
        }
        
        if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
        {
            Custom_FireBase.instance.LogLevelComplete("level_achieved_online", currentLevel);
            Custom_AppFlyer.instance.AF_LevelComplete("af_level_achieved_online", currentLevel.ToString());
        }

        SetLevelTheme(false);

    }

    //Level Theme Manager
    public void SetLevelTheme(bool isInitial)
    {
        // Themes cycle with the level: with 3 themes, levels 1, 2 and 3 use indices 0, 1 and 2,
        // and level 4 wraps back to 0.
        ThemeManager.instance.ChangeTheme(isInitial, false, (currentLevel - 1) % ThemeManager.instance.themes.Length);

        CityGenerator.instance.SetFog();

    }

    //Minimus Upradge Item Value for (Items vs Level) Interaction.
    public float Get_Minimum_Upgrade_Price()
    {

        // Because the search starts at 100000, an empty item list, or a list where every item
        // costs more, yields 100000.
        float minValue = 100000.0f;
        for (int i = 0; i < INVENTORY_ITMES.Length; i++)
        {

            if (INVENTORY_ITMES[i].currentCost < minValue)
            {
                minValue = INVENTORY_ITMES[i].currentCost;
            }
        }

        return minValue;
    }



    //Calculate Level Target values.
    public void CalculateLevelTarget()
    {
        // Target = base * (1 + multiplier * (level - 1)) ^ power. For example, with base 100,
        // multiplier 0.5 and power 2 at level 3: 100 * (1 + 1)^2 = 400.
        nextLevelCoinTarget = XML_CONSTANTS.instance.VARIABLE.LEVEL_BASE * Mathf.Pow(1 + XML_CONSTANTS.instance.VARIABLE.LEVEL_MULTIPLIER * (currentLevel - 1), XML_CONSTANTS.instance.VARIABLE.LEVEL_POWER_FACTOR);

        Refresh_GUI_Single();
    }

    //At Leve Upgrade Level Set Values.
    public void Refresh_GUI_Single()
    {
        Doozy_Manager.instance.mainMenu.lbl_currentLevel.text = (currentLevel).ToString();
        Doozy_Manager.instance.mainMenu.lbl_destLevel.text = (currentLevel + 1).ToString();
    }
    //Set Coin position in different screens.
    public void Set_Coin_Position(bool isMainMenu)
    {
        Vector2 pos = Doozy_Manager.instance.mainMenu.lbl_coinCount.rectTransform.anchoredPosition;
        Vector2 delta = Doozy_Manager.instance.mainMenu.lbl_coinCount.rectTransform.sizeDelta;

        if (isMainMenu)
        {
            // These are fixed layout values: only the x position and the width change, and y keeps
            // its current value.
            pos.x = -182.1f;
            delta.x = 167.2f;
        }
        else
        {
            pos.x = -158.8f;
            delta.x = 206.3f;
        }

        Doozy_Manager.instance.mainMenu.lbl_coinCount.rectTransform.sizeDelta = delta;
        Doozy_Manager.instance.mainMenu.lbl_coinCount.rectTransform.anchoredPosition = pos;
    }

    //Refresh Values to all Shop Item Values.
    public void Refresh_GUI()
    {

        dispaly_coinCount = coinCount;
        Doozy_Manager.instance.mainMenu.lbl_coinCount.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
        Doozy_Manager.instance.mainMenu.lbl_coinCount_Ch_Sreen.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
        Doozy_Manager.instance.mainMenu.lbl_coinCount_shop_Sreen.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
    }

    //Coin Count Add Remove at Gameplay.
    private void CoinUpdateAction(float amount)
    {
        // While a tween runs, new amounts wait in the queues; the running tween's OnComplete then
        // starts the next one.
        if (_coinUpdateTween != null && _coinUpdateTween.IsPlaying())
        {
            _coinActions.Enqueue(CoinUpdateAction);

            _amountQueue.Enqueue(amount);
        }
        else
        {
            // The target is clamped at 0 so the display never counts below zero. The duration
            // shrinks as the backlog grows: with two amounts still queued when this tween starts,
            // it lasts 0.5 / 3, about 0.17 s.
            _coinUpdateTween = DOTween.To(x => dispaly_coinCount = x, dispaly_coinCount, Mathf.Max(dispaly_coinCount + amount, 0.0f), 0.5f / (_amountQueue.Count + 1)).
            SetEase(Ease.Linear).
            OnUpdate(() =>
            {
                Doozy_Manager.instance.mainMenu.lbl_coinCount.text = "<sprite=0>" + RDGlobal.FormatNumber(dispaly_coinCount);
            }).
            OnComplete(() =>
            {
                if (_coinActions != null && _coinActions.Count > 0)
                {

                    UnityAction<float> func = _coinActions.Dequeue();

                    func(_amountQueue.Dequeue());
                }
                else
                {
                    // Once the backlog is empty, the labels snap to the true coinCount, which also
                    // resyncs the display value.
                    Refresh_GUI();
                }
            });
        }
    }


    //Coin Update Action on Shop Screen.
    public void CoinUpdate_Shop(float amount, bool isTweenValue)
    {
        // The stored total changes at once; only the labels are animated.
        coinCount += amount;
        if (!isTweenValue)
        {
            Doozy_Manager.instance.mainMenu.lbl_coinCount_shop_Sreen.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
            Doozy_Manager.instance.mainMenu.lbl_coinCount_Ch_Sreen.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
            Doozy_Manager.instance.mainMenu.lbl_coinCount.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
            WriteData();
            dispaly_coinCount = coinCount;
            return;
        }

        // If a shop tween is already running, no new one starts. coinCount has already changed,
        // though, and that tween's OnComplete writes coinCount to the labels, so they still end on
        // the new total.
        if (_coinUpdateTween_shop != null && _coinUpdateTween_shop.IsPlaying())
        {

        }
        else
        {
            _coinUpdateTween_shop = DOTween.To(x => dispaly_coinCount = x, dispaly_coinCount, Mathf.Max(dispaly_coinCount + amount, 0.0f), 0.5f).
            SetEase(Ease.Linear).
            OnUpdate(() =>
            {
                Doozy_Manager.instance.mainMenu.lbl_coinCount_shop_Sreen.text = "<sprite=0>" + RDGlobal.FormatNumber(dispaly_coinCount);
                Doozy_Manager.instance.mainMenu.lbl_coinCount_Ch_Sreen.text = "<sprite=0>" + RDGlobal.FormatNumber(dispaly_coinCount);
                Doozy_Manager.instance.mainMenu.lbl_coinCount.text = "<sprite=0>" + RDGlobal.FormatNumber(dispaly_coinCount);
            }).
            OnComplete(() =>
            {
                Doozy_Manager.instance.mainMenu.lbl_coinCount_shop_Sreen.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
                Doozy_Manager.instance.mainMenu.lbl_coinCount_Ch_Sreen.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
                Doozy_Manager.instance.mainMenu.lbl_coinCount.text = "<sprite=0>" + RDGlobal.FormatNumber(coinCount);
            });
        }
        WriteData();

    }

    //Main UPdate coin Function.
    public void CoinUpdate(float amount)
    {
        coinCount += amount;
        WriteData();


        // coinCount is saved before the animation starts, so only the label lags behind the stored
        // value.
        CoinUpdateAction(amount);
    }

    public void ReadData()
    {
        // On a first launch these default to 30 coins and level 1.
        coinCount = EncryptedPlayerPrefs.GetFloat("coinCount", 30);
        currentLevel = EncryptedPlayerPrefs.GetInt("currentLevel", 1);

        //Set Player Level for Trailer Video.
        if (Test_Manager.instance._BUILD_TYPE == Test_Manager.BUILDTYPE.VIDEO_BUILD)
        {
            // Random.Range with int arguments excludes the upper bound, so the level falls between
            // 5 and 9.
            currentLevel = Random.Range(5, 10);

        }


    }

    public void Load_iCloud_Progress()
    {
        int iclLevelValue = iCloud_Manager.instance.ReadCharacterKey("currentLevel");

        // The cloud value can only raise the level, never lower it.
        if (currentLevel < iclLevelValue)
        {
            currentLevel = iclLevelValue;
        }


        float icCoinValue = iCloud_Manager.instance.ReadKey_Float("coinCount");

        // A cloud coin value of 30 or less becomes 30. Like the level, it is taken only if it is
        // higher than the local coins.
        if (icCoinValue <= 30)
        {
            icCoinValue = 30;
        }


        coinCount = Mathf.Max(coinCount, icCoinValue);

        // Clearing the flag makes the next WriteData save only locally, so the merged values are
        // not pushed straight back to the cloud; WriteData then turns the flag back on.
        isCloudWrite = false;

        WriteData();

        //set Level Settings
        SetLevelTheme(true);
        CalculateLevelTarget();
        Refresh_GUI();
        Refresh_GUI_Single();

        for (int i = 0; i < INVENTORY_ITMES.Length; i++)
        {
            INVENTORY_ITMES[i].Load_iCloud_Progress();
        }
    }

    public void WriteData()
    {
        EncryptedPlayerPrefs.SetFloat("coinCount", coinCount);
        EncryptedPlayerPrefs.SetInt("currentLevel", currentLevel);

        if (isCloudWrite)
        {
            iCloud_Manager.instance.Write_iCloud_Key("currentLevel", currentLevel.ToString());
            iCloud_Manager.instance.Write_iCloud_Key("coinCount", coinCount.ToString());
        }

        // The flag is reset on every call, so a false value skips the cloud write only once.
        isCloudWrite = true;

    }

    public void OnApplicationPause(bool isPause)
    {
        // Saving when the app is paused keeps progress if the app is then closed.
        if (isPause)
        {


            WriteData();
        }
    }



}
