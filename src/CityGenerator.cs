/*
 * Singleton that picks which city setup is active. It turns that setup's object on, the others
 * off, and applies its fog and camera far clip. Single player always uses setup 0. Other modes
 * pick a setup by level, moving up one step every ten levels. A non-initial change steps through
 * indices 1 and up, skipping 0. ResetAll_City resets every City segment pool.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class CityGenerator : MonoBehaviour
{
    public static CityGenerator instance;

    [System.Serializable]
    public class SETUP
    {
        public GameObject cityObject;
        public float fogStartDistance=25;
        public float fogEndDistance=230;
        public float cameraFarDistance;
        public CITYTYPE cityType;
    }

    public GameObject citySetup;

    public City[] Cities;

    int currentCityIndex = 0;

    public SETUP[] setup;

    public enum CITYTYPE
    {
        BLOCKS,CITY
    }



    void Awake()
    {
        instance = this;
    }

    public void SetFog()
    {
        switch (setup[currentCityIndex].cityType)
        {
            // For BLOCKS only the fog start comes from the setup; the rest of the fog is left to
            // ThemeManager.SetFog.
            case CITYTYPE.BLOCKS:
                RenderSettings.fogStartDistance = setup[currentCityIndex].fogStartDistance;
                ThemeManager.instance.SetFog();


                break;
            default:
                RenderSettings.fogStartDistance = setup[currentCityIndex].fogStartDistance;
                RenderSettings.fogEndDistance = setup[currentCityIndex].fogEndDistance;

                break;
        }


        Doozy_Manager.instance.cameras.mainCam.farClipPlane = setup[currentCityIndex].cameraFarDistance;
    }

    public void ChangeMode()
    {
        int requestedIndex = 0;

        if (Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
        {
            requestedIndex = 0;
        }
        else
        {
            // The division is on integers, so level 25 gives 24 / 10 = 2; with three Cities that
            // is 2 % 3 + 1 = 3. Single player is the only way to reach index 0.
            requestedIndex = Mathf.FloorToInt((Inventory_Manager.currentLevel - 1) / 10) % Cities.Length + 1;
        }

        ChangeCity(true, requestedIndex);

    }


    public void ChangeCity(bool isInitial, int desiredCityIndex)
    {



        // An initial request for the city already shown does nothing. Start passes -1, which never
        // matches, so setup still runs once.
        if (isInitial && desiredCityIndex == currentCityIndex)
        {
            return; // nothing to do here!
        }

        // -1 keeps the current index.
        if (desiredCityIndex != -1)
        {
            currentCityIndex = desiredCityIndex;
        }


        if (!isInitial)
        {
            if (Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
            {
                currentCityIndex = 0;
            }
            else
            {
                if (!isInitial)
                {
                    currentCityIndex += 1;
                    // Wrapping to 1 keeps the cycle off setup 0. With four setups it runs 1, 2, 3,
                    // 1.
                    if (currentCityIndex == setup.Length)
                    {
                        currentCityIndex = 1;
                    }
                }
            }
        }

        for (int i = 0; i < setup.Length; i++)
        {
            setup[i].cityObject.SetActive(false);
        }

        setup[currentCityIndex].cityObject.SetActive(true);


        SetFog();
    }

    void Start()
    {
        ChangeCity(true, -1);
    }



    public void ResetAll_City()
    {

        for (int i = 0; i < Cities.Length; i++)
        {
            Cities[i].ResetCity();
        }
    }

    public void Place_Building()
    {
    }

    /// <summary>
    /// Inspector button that moves on as a non-initial change would.
    /// </summary>
    [Button("Change City", ButtonSizes.Medium)]
    public void ChangeCity_Editor()
    {
        ChangeCity(false, -1);
    }

}
