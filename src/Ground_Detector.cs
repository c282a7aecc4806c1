/*
 * Tracks whether a car touches the ground. Each detector sits at the front or back of a car, and
 * while its trigger overlaps a collider tagged "Base" it sets its own side's flag and the car's
 * grounded state. When a player car is assigned, that car is updated; otherwise the AI car is.
 * Grounded is cleared only once both the front and back flags are false, so a car stays grounded
 * while either end still touches.
 */
using UnityEngine;

public class Ground_Detector : MonoBehaviour
{
    /// <summary>
    /// Chooses which flag on the car this detector drives; a car needs one FRONT and one BACK
    /// detector for the both-ends grounded rule to work.
    /// </summary>
    public enum DETECTOR_LOCATION
    {
        FRONT = 0,
        BACK,
    }

    public DETECTOR_LOCATION _detector_Location;

    public Car player_car;
    public Car_AI Ai_car;

    bool isPlayerCar;

    private void Awake()
    {
        if(player_car == null)
        {
            isPlayerCar = false;
        }
    }

    /// <summary>
    /// Runs on every physics step while the overlap lasts, so the side flag and the grounded state
    /// are set again on each step rather than only once on entry.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if(other.gameObject.CompareTag("Base"))
        {
            if(player_car)
            {
                if(_detector_Location == DETECTOR_LOCATION.FRONT)
                {
                    player_car.gDetector_isFront = true;
                }

                if(_detector_Location == DETECTOR_LOCATION.BACK)
                {
                    player_car.gDetector_isBack = true;
                }

                player_car.isGrounded = true;
            }else
            {
                if (_detector_Location == DETECTOR_LOCATION.FRONT)
                {
                    Ai_car.gDetector_isFront = true;
                }

                if (_detector_Location == DETECTOR_LOCATION.BACK)
                {
                    Ai_car.gDetector_isBack = true;
                }

                Ai_car.isGrounded = true;
            }
        }

        
      
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Base"))
        {
            if(player_car)
            {
                if (_detector_Location == DETECTOR_LOCATION.FRONT)
                {
                    player_car.gDetector_isFront = false;
                }

                if (_detector_Location == DETECTOR_LOCATION.BACK)
                {
                    player_car.gDetector_isBack = false;
                }

                // Example: the front leaves the ground while the back still rests on it, so
                // isFront becomes false but isBack stays true and the car remains grounded.
                if (!player_car.gDetector_isFront && !player_car.gDetector_isBack)
                {
                    player_car.isGrounded = false;
                }
            }else
            {
                if (_detector_Location == DETECTOR_LOCATION.FRONT)
                {
                    Ai_car.gDetector_isFront = false;
                }

                if (_detector_Location == DETECTOR_LOCATION.BACK)
                {
                    Ai_car.gDetector_isBack = false;
                }

                if (!Ai_car.gDetector_isFront && !Ai_car.gDetector_isBack)
                {
                    Ai_car.isGrounded = false;
                }
            }
        }


    }
}
