/*
 * Runs one selectable item in a horizontally scrolling row. Each frame it shrinks its zoom
 * transform as that transform moves away from world x zero. When the item reaches the middle, it
 * turns on its preview rotation, plays a swipe sound, stores its Index in
 * Characters_cls.currentSelected and refreshes the shared GUI. GetIndex takes Index from the
 * numeric GameObject name and gives the item's renderers to an attached Character_Item_Locked,
 * which MakeLock and MakeUnlock use to tint it. Video unlock progress is saved per Index.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using DG.Tweening;

public class Character_Item : MonoBehaviour
{


	[ReadOnly]
	public int Index;
	[ReadOnly]
	public int PlacedIndex;
	[ReadOnly]
	public bool Unlock_Status;
	public UNLOCKTYPE unlock_Type;
	public CHARTYPE char_type;
	public Path_Manager.PATHTYPE path_Type;
	public int REQUIRED_LEVEL_COUNT;
	public int REQUIRED_VIDEO_AMOUNT;
	public float REQUIRED_COIN_AMOUNT;
	[ReadOnly]
	public int currentVideoAmount = 1000;
	[ReadOnly]
	public int watchedVideoAmount;

	prviewobjectRotate preRotObj;
	bool isMiddle;

	/// <summary>
	/// Static and shared by every item, so Update_GUI runs only when a different item becomes the
	/// middle one.
	/// </summary>
	public static int lastselectedIndex=-1;
	public enum CHARTYPE
	{
		CAR,HOVER,HOVERCAR,ROLLER,PERSON

	}


	public enum UNLOCKTYPE
	{
		COINS,VIDEOS,FACEBOOK,FREE,RETENTION,LEVEL,DELETED

    }
		

	public Transform zoomTransform;

	float targetScale = 1.0f;


	public void GetIndex()
	{
		// The GameObject name must be an integer; if it is not, TryParse leaves Index at 0 and the
		// error is logged.
		if (!int.TryParse(gameObject.name, out Index))
		{
			Debug.LogError("Error at " + gameObject.name);
		}

		itemLck = GetComponent<Character_Item_Locked>();


		if (itemLck != null)
		{
			itemLck.msh = GetComponentsInChildren<MeshRenderer>();
		}

		if (itemLck != null)
		{
			itemLck.Smsh = GetComponentsInChildren<SkinnedMeshRenderer>(false);
		}

	}

	Character_Item_Locked itemLck;

	public void MakeUnlock()
	{
		if (itemLck != null)
		{
			itemLck.MakeUnLocked();
        }

	}

	public void MakeLock()
	{
		if (itemLck != null)
		{
			itemLck.MakeLocked();
		}

    }

    float LEVEL_LOAD_TIME = 0;

	private void Awake()
	{
		// Used in Update to mute the swipe sound during the first second after load.
		LEVEL_LOAD_TIME = Time.time;
		// Runs in Awake with whatever Index holds at that moment, so its keys match GetIndex only
		// if Index was already set.
		Read_Data();
        this.preRotObj = GetComponentInChildren<prviewobjectRotate>();
		this.preRotObj.enabled = false;
    }

    public void Read_Data()
	{
		currentVideoAmount = EncryptedPlayerPrefs.GetInt("req_v_" + Index.ToString(), REQUIRED_VIDEO_AMOUNT);
		watchedVideoAmount = EncryptedPlayerPrefs.GetInt("watched_v_" + Index.ToString(), watchedVideoAmount);
    }

    public void Write_Data()
	{
		EncryptedPlayerPrefs.SetInt("req_v_" + Index.ToString(), currentVideoAmount);
		EncryptedPlayerPrefs.SetInt("watched_v_" + Index.ToString(), watchedVideoAmount);
	}

    // Update is called once per frame
    void Update()
    {
        
        // Scale falls by 1.5 per unit of distance from x zero: x 0 gives 1.0, x ±0.2 gives 0.7,
        // and x ±0.4 or more is clamped to 0.4.
        targetScale = 1.0f - Mathf.Abs(this.zoomTransform.position.x)*1.5f;

        if (targetScale < 0.4f)
        {
            targetScale = 0.4f;
        }

       

		vec_TargetScale.x = vec_TargetScale.y = vec_TargetScale.z = targetScale;
		zoomTransform.localScale  = vec_TargetScale;


		// Counts as the middle only while |x| is below about 0.133. isMiddle makes the entry steps
		// run once per entry, not once per frame.
		if (targetScale > 0.8f)
		{
			if (!isMiddle)
			{
                if (Time.time - LEVEL_LOAD_TIME > 1)
                {
					AudioManager.instance.PlayOneShot(AudioManager.instance.clip_Shop_Swipe);
                }

				isMiddle = true;
                this.preRotObj.enabled = true;
				Characters_cls.currentSelected = Index;
               

                if (lastselectedIndex != Characters_cls.currentSelected)
                {
                    lastselectedIndex = Characters_cls.currentSelected;
                    Characters_cls.instance.Update_GUI();
                }
            
            }
		}
        else
        {
            this.preRotObj.enabled = false;
			isMiddle = false;
		}

    }

	Vector3 vec_TargetScale;




}
