/*
 * Reports through isUpSideDown whether the car's roof trigger overlaps ground tagged "Base";
 * Car_AI polls that flag in CheckUpSideDown. It also swaps two capsule colliders while a person is
 * stuck. On enable it registers itself with whichever car it references.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class Car_Trigger : MonoBehaviour
{
    public Car player_car;
    public Car_AI ai_car;
    public BoxCollider2D bc;

    [ReadOnly]
    public bool isUpSideDown;
    public Animator personAnimator;
    public scr_Selector cloth;
    public CapsuleCollider2D[] cap_Colliders;

    private void Awake()
    {
        cap_Colliders = GetComponents<CapsuleCollider2D>();
        scr_Selector c = GetComponentInChildren<scr_Selector>();
        if(c!=null){
			cloth  = c;
			personAnimator = c.GetComponent<Animator>();
        }
    }
	
	public void OnStuck_Start(){
        // Checks the globally selected character, not the AI's own, and needs at least two
        // capsules. While stuck, the first capsule is off and the second is on.
        if (Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON && cap_Colliders.Length >= 2)
        {
            cap_Colliders[0].enabled = false;
            cap_Colliders[1].enabled = true;
        }
	}
	
	public void OnStuck_Reset()
    {
		if (Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON && cap_Colliders.Length >= 2)
        {
            cap_Colliders[0].enabled = true;
            cap_Colliders[1].enabled = false;
        }
    }
	
	private void OnEnable()
	{
		if(player_car!=null){
			player_car.current_Car_Trigger = this;
		}else if(ai_car!=null){
			ai_car.current_Car_Trigger = this;
			ai_car.UpdatePersonAnim();
		}

        bc.isTrigger = true;
		isUpSideDown = false;
	}

    void OnTriggerStay2D(Collider2D other)
    {
		// Stay sets the flag again, so contact is reported after an exit from one Base collider
		// while another still overlaps.
		if(other.gameObject.CompareTag("Base")) {isUpSideDown = true;}
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.CompareTag("Base")) {isUpSideDown = true;}
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if(other.gameObject.CompareTag("Base")) {isUpSideDown = false;}
    }
}
