/*
 * Offers read and write calls for named progress keys used by the inventory code. As written,
 * every read returns 0, and the write methods and LoadProgress have empty bodies.
 */
using UnityEngine;
using System.Collections;
public class iCloud_Manager : MonoBehaviour
{
    //Saving icloud
    public static iCloud_Manager instance;

    private void Awake()
    {
        instance = this;
    }

   

    public void LoadProgress()
    {
        
    }

    /// <summary>
    /// Loads character progress, then inventory, then mode progress, with an end-of-frame wait
    /// between each step.
    /// </summary>
    IEnumerator LoadProgressRoutine()
    {
        Characters_cls.instance.Load_iCloud_Progress();
        yield return new WaitForEndOfFrame();
        Inventory_Manager.instance.Load_iCloud_Progress();
        yield return new WaitForEndOfFrame();
        ModeSelector.instance.Load_iCloud_Progress();
        yield return new WaitForEndOfFrame();
        yield return 0;
    }

    public void Write_iCloud_Key(string keyname, string value)
    {
        
    }

    public void Write_iCloud_Character_Key(string keyname, string value)
    {
        
    }

    public int ReadCharacterKey(string keyname)
    {
        return 0;
    }

    public float ReadKey_Float(string keyname)
    {
        return 0;
    }

    public int ReadKey_Integer(string keyname)
    {
        return 0;
    }



}
