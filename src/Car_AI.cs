/*
 * Drives one AI racer as a Rigidbody2D. FixedUpdate applies drive force, torque and fuel drain
 * from isTouchPressed and isAirTouch, counts flips from the rotation gained in the air, and checks
 * the two ground detector flags after landings; perfect landings refill fuel. Update turns forward
 * travel into a distance and a level percentage against Inventory_Manager's coin target, and
 * starts LevelFinished when the percentage reaches 1. Car_Trigger reports roof contact through
 * isUpSideDown, and a "Base" trigger leads through CheckUpSideDown to AutoRestart_Multiplayer,
 * which tweens the car upright. Set_Lane_Type places the car, StartGame turns physics on with
 * XML_CONSTANTS values, and ResetGame returns it to the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG;
using DG.Tweening;
using Sirenix.OdinInspector;

public class Car_AI : MonoBehaviour
{
    #region Public_Var
    
	
	[Title("Movement Variables", "", TitleAlignments.Centered)]
	public float force_amount = 1;
    [ReadOnly]
    public float final_Speed = 1;
	
	
	[Title("Fuel Variables", "", TitleAlignments.Centered)]
	[ReadOnly]
	public float TotalFuel = 100;
    [ReadOnly]
    public float LowFuel = 15;
    [ReadOnly]
    public float PerfecFlipFuel = 15;
    [ReadOnly]
    public float currentFuel = 100;


    #endregion
    #region Private_Var
    public bool isTest;
    public ParticleSystem boostPadEffect;
    public ParticleSystem smokeParticle;
    public ParticleSystem smokeParticle_Black;
    public Transform carFollower;
    public Transform flipEffectParent;
    public ParticleSystem stuckParticle;
    public GameObject flip_Effect;
    Transform localTransform;
    Rigidbody2D rb;
    [ReadOnly]
    public float currentVelocity;
    [ReadOnly]
    public float local_Rotation;
    [ReadOnly]
    public float local_Normalize_Rotation;
    [ReadOnly]
    public bool isGrounded;
    public bool isStartedGround = true;
    private bool isAutoRestarted = true;
    #endregion

    [Title("Other Variables", "", TitleAlignments.Centered)]
    public bool isStartedAir;
    public bool isStartedAir_FirstTouch;
    public bool isStartedAir_FirstAuto;
    /// <summary>
    /// Time of the latest takeoff, or of the last Update_Variables call; the landing boost and the
    /// air torque delay are both measured from it.
    /// </summary>
    float startAirTime;
    float perfectTime;
    float coinTime;
    /// <summary>
    /// Baseline for flip counting: set 150 degrees behind the takeoff angle and moved forward 360
    /// degrees after each counted flip.
    /// </summary>
    float startAirRotation;
    float currentAirRotation;
    float differenceRotation;
    [HideInInspector] public int flipCount;
    [HideInInspector] public int perfectCount;
    [HideInInspector] public int coinPerfectCount;
    Vector3 initialPos;
    Vector3 initialRot;
    public float StartDistance;
    public float CurrentDistance;
    public float levelDistance;
    public float lastLevelDistance;
    public float lastDisatnce;
    public float levelPercentage;
    int single_LevelFinishedCount;

    bool isLevelFinished;
    Vector3 originalPos;
    /// <summary>
    /// Winds angular velocity down after air input stops; it is killed with completion on landing
    /// or on a new air touch, which leaves angular velocity at 0.
    /// </summary>
    Tween _angularVelocityTween;
    GAMESTATE _gameState = GAMESTATE.MAINMENU;
   
    enum GAMESTATE
    {
        MAINMENU,
        GAMEOVER,
        GAMEPLAY,
        NONE,
    }


    bool lastFramePressed = false;
    
    
    
    private float oldTimeScale = 1f;
    /// <summary>
    /// This is a fixed scale for forces and torque, not the real step time; FixedUpdate sets it to
    /// 0.013 on every step.
    /// </summary>
    private float customDeltaTime = .01f;
    enum GameOverType
    {
        FLIP,
        FUEL,
        FALL,
        LEVEL_FINISH
    }
    GameOverType gameOverType;
    [HideInInspector] public bool gDetector_isFront;
    [HideInInspector] public bool gDetector_isBack;

	public playerInfo infoPlayer;
	public PersonAnim personAnim;
	public AI_Vehicles vehicles;
	/// <summary>
	/// Static, so it is shared by every Car_AI and each dual-lane placement takes the next slot;
	/// this class only ever increments it.
	/// </summary>
	public static int placementCounter;
	public static int placementOffSet = 1;
	public int AI_Index = 1;
	/// <summary>
	/// Drive direction in the car's local frame: forward, with a slight downward component.
	/// </summary>
	[HideInInspector] public Vector2 localForceDirection = new Vector2(1,-0.35f);
	public Car_Trigger current_Car_Trigger;
	public bool isTouchPressed;
	public bool isMultiplayerDown;
	public bool isAirTouch;
	float levelStartTime;
	bool isFlipDisabled;
	public int autoRestartCounter;
	#region Unity_Callbacks
	
	public bool isAI_GameStarted = false;
	
	bool isCoinState;
	float collectCoinCount;
	Sequence seq_PerfectCheck;
	private void Awake()
	{	
		_gameState = GAMESTATE.MAINMENU;
		infoPlayer = GetComponent<playerInfo>();
		infoPlayer.typePlayer = playerInfo.PLAYER_TYPE.AI;		
		localTransform = transform;
        // originalPos keeps the scene placement, so SetRandomPosition always offsets from the same
        // point and repeated resets do not drift.
        originalPos = localTransform.position;
        initialPos = localTransform.position;
        initialRot = localTransform.rotation.eulerAngles;
	}
	
    void Start()
    {
		rb = GetComponent<Rigidbody2D>();

        UpdateGUI();
        smokeParticle.Stop();
        smokeParticle.gameObject.SetActive(false);
    }
	
	
	void SetRandomPosition(){
        if(Path_Manager.instance.laneType == Path_Manager.LANETYPE.SINGLE)
        {
            Vector3 temp_Vec = originalPos;
            
            // Indices at or below AI_Pos_Randomness are moved one extra step back, so offset 0
            // never occurs. With randomness 2, index 1 gives -2, index 2 gives -1 and index 3
            // gives +1 xOffSet.
            if (AI_Index - AI_Manager.instance.AI_Pos_Randomness <= 0 )
            {
                temp_Vec.x = originalPos.x + (AI_Index - AI_Manager.instance.AI_Pos_Randomness - 1) * AI_Manager.instance.xOffSet;
            }
            else
            {
                 temp_Vec.x = originalPos.x + (AI_Index - AI_Manager.instance.AI_Pos_Randomness) * AI_Manager.instance.xOffSet;
            }
           
            temp_Vec.z = 0;

            transform.position = temp_Vec;
            carFollower.position = temp_Vec;
            initialPos = transform.position;
        }
        else if(Path_Manager.instance.laneType == Path_Manager.LANETYPE.MULTI)
        {
            transform.position = originalPos;
            carFollower.position = originalPos;
            initialPos = transform.position;
        }
        else if(Path_Manager.instance.laneType == Path_Manager.LANETYPE.DUAL)
        {
            Vector3 temp_Vec = originalPos;
            // The integer division runs before CeilToInt, so this is plain halving. The odd slot
            // with column 0 is skipped: with placementOffSet 1, counters 0 and 1 give column -1,
            // counter 2 gives column 0, and counter 3 jumps to 4, which gives column +1.
            if (placementCounter % 2 == 1 && Mathf.CeilToInt(placementCounter / 2) - placementOffSet == 0)
            {
                placementCounter++;
            }

            // Even counters take the vehicleOffset lane and odd counters take z = 0.
            if (placementCounter % 2 == 0)
            {
                temp_Vec.z = AI_Manager.instance.vehicleOffset;
            }
            else
            {
                temp_Vec.z = 0;
            }

            temp_Vec.x = originalPos.x + (Mathf.CeilToInt(placementCounter / 2) - placementOffSet) * AI_Manager.instance.xOffSet;
            placementCounter++;

            transform.position = temp_Vec;
            carFollower.position = temp_Vec;
            initialPos = transform.position;
        }
	}
	

    public void Set_Lane_Type()
    {
        if(Path_Manager.instance.laneType == Path_Manager.LANETYPE.SINGLE || Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
        {
            Vector3 temp_Vec;
            temp_Vec = transform.localPosition;
            temp_Vec.z = 0;
            transform.localPosition = temp_Vec;

            temp_Vec = carFollower.localPosition;
            temp_Vec.z = 0;
            carFollower.localPosition = temp_Vec;
        }
        else if (Path_Manager.instance.laneType == Path_Manager.LANETYPE.MULTI)
        {
            Vector3 temp_Vec;
            temp_Vec = transform.localPosition;

            // AI 1 gets -vehicleOffset and AI n gets (n - 1) times vehicleOffset, so AI 3 gets 2
            // offsets.
            if (AI_Index == 1)
            {
                temp_Vec.z = -AI_Manager.instance.vehicleOffset;
            }
            else
            {
                temp_Vec.z = AI_Manager.instance.vehicleOffset * (AI_Index - 1);
            }

            transform.localPosition = temp_Vec;

            temp_Vec = carFollower.localPosition;

             if (AI_Index == 1)
            {
                temp_Vec.z = -AI_Manager.instance.vehicleOffset;
            }
            else
            {
                temp_Vec.z =  AI_Manager.instance.vehicleOffset * (AI_Index - 1);
            }
            
            carFollower.localPosition = temp_Vec;
        }
        else if (Path_Manager.instance.laneType == Path_Manager.LANETYPE.DUAL)
        {
            Vector3 temp_Vec;
            temp_Vec = transform.localPosition;
            temp_Vec.z = AI_Manager.instance.vehicleOffset;
            transform.localPosition = temp_Vec;

            temp_Vec = carFollower.localPosition;
            temp_Vec.z = AI_Manager.instance.vehicleOffset;
            carFollower.localPosition = temp_Vec;
        }

        // SetRandomPosition then sets the world position for the lane type and records it as
        // initialPos for ResetPlayer.
        SetRandomPosition();
    }

	#endregion
	
	#region Game_Callbacks
	
	
	public void StartGame(){
		
		_gameState = GAMESTATE.GAMEPLAY;

        isAI_GameStarted = true;
		// Physics stays off until here. Gravity, linear drag and angular drag come from the XML
		// constants.
		rb.isKinematic = false;
        rb.gravityScale = XML_CONSTANTS.instance.VARIABLE.GRAVITY_SCALE;
        rb.drag = XML_CONSTANTS.instance.VARIABLE.LINEAR_DRAG;
        rb.angularDrag = XML_CONSTANTS.instance.VARIABLE.ANGULAR_DRAG;
        _gameState = GAMESTATE.GAMEPLAY;
		personAnim.onStart();
		infoPlayer.statusGame = playerInfo.GAME_STATUS.LEVEL_RUNNING;
		// LevelFinished reports the finish time relative to this moment.
		levelStartTime = Time.time;
		isLevelFinished = false;
		Update_Variables();
		smokeParticle.gameObject.SetActive(true);

	}
	
	void Update_Variables(){
		// final_Speed = SPEED_BASE * local_speed_factor^SPEED_POWER_FACTOR * force_amount. For
		// example, base 10, factor 2, power 2 and force 1 give 40.
		final_Speed = XML_CONSTANTS.instance.VARIABLE.SPEED_BASE * Mathf.Pow(XML_CONSTANTS.instance.VARIABLE.local_speed_factor, XML_CONSTANTS.instance.VARIABLE.SPEED_POWER_FACTOR) * force_amount;
		TotalFuel = XML_CONSTANTS.instance.VARIABLE.FUEL_BASE * Mathf.Pow(XML_CONSTANTS.instance.VARIABLE.local_fuel_Capacity, XML_CONSTANTS.instance.VARIABLE.FUEL_POWER_FACTOR);
		LowFuel = TotalFuel * 0.15f;
		PerfecFlipFuel = TotalFuel * 0.05f;
		// The tank starts full each time the variables are recomputed.
		currentFuel = TotalFuel;
		
		startAirTime = Time.time;
        CurrentDistance = 0;
        levelDistance = 0;
        lastLevelDistance = 0;
        perfectCount = 0;
        // Distance is measured from the x of Car.instance at this moment, not from this car's own
        // position.
        StartDistance = Car.instance.transform.localPosition.x;
        levelPercentage = levelDistance;
        UpdateGUI();
	}
	
	
	public void ResetPlayer()
    {
        // Restores the pose from SetRandomPosition and the Awake rotation; ResetGame clears the
        // velocity separately.
        localTransform.position = initialPos;
        localTransform.rotation = Quaternion.Euler(initialRot);
        infoPlayer.statusGame = playerInfo.GAME_STATUS.LEVEL_IDEAL;
    }

    public void ResetGame()
    {
        // NONE during the reset keeps FixedUpdate from driving the car while it is moved; MAINMENU
        // is set once everything is restored.
        _gameState = GAMESTATE.NONE;
		SetRandomPosition();
        rb.velocity = Vector2.zero;
		isAI_GameStarted = false;
		personAnim.onReset();
		isFlipDisabled = false;
		isMultiplayerDown = false;
        ResetPlayer();
		Update_Variables();
        smokeParticle.Stop();
		current_Car_Trigger.OnStuck_Reset();
        smokeParticle.gameObject.SetActive(false);
		_gameState = GAMESTATE.MAINMENU;
    }

    IEnumerator GameOver()
    {
		// Continue_Un_Successfull starts this. It marks game over, waits two seconds and then
		// uprights the car through AutoRestart_Multiplayer.
		isAutoRestarted = false;
    	_gameState = GAMESTATE.GAMEOVER;
        yield return new WaitForSeconds(2f);
		AutoRestart_Multiplayer();
        yield return 0;
    }

    public void Continue_Successfull()
    {
        // Adding a full tank and then clamping always leaves currentFuel at exactly TotalFuel.
        currentFuel += TotalFuel * 1f;
        currentFuel = Mathf.Min(currentFuel, TotalFuel);
        AutoRestart();
    }

    public void Continue_Un_Successfull()
    {
        StartCoroutine(GameOver());
    }

    IEnumerator LevelFinished()
    {
		// StartCoroutine runs this body up to its first yield immediately, so the status and
		// lastLevelDistance are set in the same frame that Update detects the finish.
		infoPlayer.statusGame = playerInfo.GAME_STATUS.LEVEL_FINISH;
		infoPlayer.player_Finish_Time = Time.time - levelStartTime;
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
		{
			levelPercentage = 0;
        	// The next level counts from here, so Update's levelDistance drops back to about zero
        	// and the finish does not fire again.
        	lastLevelDistance = CurrentDistance;
        	
			yield return new WaitForEndOfFrame();
			yield return 0;
		}
		else if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
		{
			// In multiplayer the car leaves GAMEPLAY and isAI_GameStarted goes false, so
			// FixedUpdate stops driving it.
			gameOverType = GameOverType.LEVEL_FINISH;
			_gameState = GAMESTATE.GAMEOVER;
			isAI_GameStarted = false;
		}
    }
	
	
	void AutoRestart_Multiplayer(){
		smokeParticle_Black.gameObject.SetActive(false);
        isAutoRestarted = true;
		_gameState = GAMESTATE.GAMEPLAY;

        rb.velocity = Vector2.zero;
		autoRestartCounter++;
		// Person characters have the box collider off while they rise 10 units over
		// autoRestartTime. They rotate upright kinematically during the next autoRestartTime, and
		// everything is re-enabled at 2 * autoRestartTime + 0.4.
		if (vehicles.ai_Char_Type == Character_Item.CHARTYPE.PERSON)
        {
			isFlipDisabled = true;
			current_Car_Trigger.bc.enabled = false;
			localTransform.DORotate(Vector3.zero, Car.autoRestartTime).SetDelay(Car.autoRestartTime).OnStart(()=>{
				rb.isKinematic = true;
			}).OnComplete(()=>{
				rb.velocity = Vector2.zero;
				rb.isKinematic = false;
			});
			// This empty sequence serves only as a timer for its delay.
			DOTween.Sequence().SetDelay(Car.autoRestartTime * 2 + 0.4f).OnComplete(()=>{
				isMultiplayerDown = false;
				isFlipDisabled = false;
				current_Car_Trigger.bc.enabled = true;
			});
			
			localTransform.DOMove(new Vector2(0, 10),Car.autoRestartTime).SetRelative().OnComplete(()=>{
                    rb.velocity = Vector2.zero;
					current_Car_Trigger.OnStuck_Reset();
            	});
        }
		
		else if (local_Rotation > 120 && local_Rotation < 250)
        {
			// Cars resting between 120 and 250 degrees are lifted 5 units and rotated upright
			// after autoRestartTime. At other angles only the box collider is turned back into a
			// trigger.
			localTransform.DORotate(Vector3.zero, Car.autoRestartTime).SetDelay(Car.autoRestartTime).OnStart(()=>{
				rb.isKinematic = true;
			}).OnComplete(()=>{
				rb.isKinematic = false;
				current_Car_Trigger.bc.isTrigger = true;
			});
			localTransform.DOMove(new Vector2(0, 5), Car.autoRestartTime).SetRelative();
        }
		
		else
        {
			current_Car_Trigger.bc.isTrigger = true;
        }
	}
	
	
    void AutoRestart()
    {
        // This is the vehicle branch of AutoRestart_Multiplayer without the person handling or the
        // restart count; Continue_Successfull calls it.
        smokeParticle_Black.gameObject.SetActive(false);
        isAutoRestarted = true;
		_gameState = GAMESTATE.GAMEPLAY;

        rb.velocity = Vector2.zero;
        if (local_Rotation > 120 && local_Rotation < 250)
        {
			localTransform.DORotate(Vector3.zero, Car.autoRestartTime).SetDelay(Car.autoRestartTime).OnStart(()=>{
				rb.isKinematic = true;
			}).OnComplete(()=>{
				rb.isKinematic = false;
				current_Car_Trigger.bc.isTrigger = true;
			});
			localTransform.DOMove(new Vector2(0, 5), Car.autoRestartTime).SetRelative();
        }
        else
        {
			current_Car_Trigger.bc.isTrigger = true;
        }
    }

    void TouchDetectClicked()
    {

    }
    #endregion
    void UpdateGUI()
    {
        
    }

    void CheckUpSideDown(){
        // Acts only if the roof trigger still reports contact. For non-person types that check
        // happens FLIP_WINDOW_TIME after OnTriggerEnter2D.
        if(current_Car_Trigger.isUpSideDown && isAI_GameStarted){
			
			stuckParticle.gameObject.SetActive(true);
            stuckParticle.Play();
            smokeParticle_Black.gameObject.SetActive(true);
            // Person characters are stopped and switched to the stuck collider, and
            // isMultiplayerDown halts driving in FixedUpdate.
            if (vehicles.ai_Char_Type == Character_Item.CHARTYPE.PERSON)
            {
                rb.velocity = Vector2.zero;
                current_Car_Trigger.OnStuck_Start();
                isMultiplayerDown = true;
            }
			// Cancelling first keeps repeated roof contacts from queuing several restarts. Persons
			// wait 1.3 s and other types wait 0.8 s.
			CancelInvoke("AutoRestart_Multiplayer");
			if(vehicles.ai_Char_Type == Character_Item.CHARTYPE.PERSON){
				
				Invoke("AutoRestart_Multiplayer", 1.3f);
			}else{
				Invoke("AutoRestart_Multiplayer", 0.8f);
			}
        }
    }

    public void OnTriggerEnter2D(Collider2D other){

        if(other.gameObject.CompareTag("Base") && isAI_GameStarted)
        {

            // A person is checked at once, but not again while already down. Other types get a
            // grace period, so a roof touch that clears during a flip is ignored.
            if (vehicles.ai_Char_Type == Character_Item.CHARTYPE.PERSON)
            {
                if (!isMultiplayerDown)
                {
                    CheckUpSideDown();
                }

            }
            else
            {
                Invoke("CheckUpSideDown", XML_CONSTANTS.instance.VARIABLE.FLIP_WINDOW_TIME);
            }
        }

        if(other.gameObject.CompareTag("BoostPad") && isAI_GameStarted)
        {
            ApplyBoostPadForce();
        }

    }
	
	void AutoAir_Rotate(){
		// Applies clockwise torque whenever the car is more than 10 degrees from level; angles
		// such as -5 or 8 degrees get none.
		if(Mathf.Abs(local_Normalize_Rotation) > 10){
			rb.AddTorque(-(XML_CONSTANTS.instance.VARIABLE.SPEED_FLIP_SPEED) * customDeltaTime * 7f);
        }
	}
    IEnumerator CheckPefectLanding()
    {
		
		if(!isAI_GameStarted){
			yield break;
		}
        // A perfect landing needs both detectors touching and at least one flip in the jump.
        // Chains reset after 3.5 s: perfects at t = 10 and t = 13 give a count of 2, and a third
        // at t = 17.5 restarts the count at 1.
        if (gDetector_isFront && gDetector_isBack && flipCount > 0)
        {
            if(Time.time - perfectTime > 3.5f)
            {
                perfectCount = 0;
            }

            perfectTime = Time.time;
            perfectCount++;
            currentFuel += PerfecFlipFuel;
            currentFuel = Mathf.Min(currentFuel, TotalFuel);
        }
        else
        {
            perfectCount = 0;
        }
        yield return 0;
    }

    IEnumerator SuccessfullFlip()
    {
		
        // flipCount is reset to 0 at each takeoff, so it counts flips in the current jump only.
        flipCount++;
        GameObject obj = Instantiate(flip_Effect);
        obj.transform.position = transform.position;
        obj.transform.parent = flipEffectParent.transform;
        yield return null;
    }

    void ApplyBoostPadForce()
    {
        boostPadEffect.Play();
        // The factor 0.01 * 200 makes the boost impulse twice final_Speed along
        // localForceDirection.
        rb.AddRelativeForce(localForceDirection * final_Speed * 0.01f * 200, ForceMode2D.Impulse);
    }
	
	public void UpdatePersonAnim(){
		// Binds the animator found by the active Car_Trigger and picks a random outfit when a
		// selector exists; nothing happens without an animator.
		if(current_Car_Trigger.personAnimator != null){
			personAnim.anim = current_Car_Trigger.personAnimator;
			personAnim.onRaceReady();
			if(current_Car_Trigger.cloth != null){
				current_Car_Trigger.cloth.ChangeRandomOutFit();
			}
		}
	}

    private void FixedUpdate()
    {
        customDeltaTime = .013f;
        local_Rotation = localTransform.localRotation.eulerAngles.z;
        // Maps Euler z from 0..360 to -180..180: 270 becomes -90, 90 stays 90 and 180 becomes
        // -180.
        local_Normalize_Rotation = (local_Rotation >= 180 && local_Rotation <= 360) ? (local_Rotation - 360) : local_Rotation;
		// The run speed takes the sign of travel, so moving left faster than 2 units/s plays it
		// negative. It is 0 while the character is down.
		if(rb.velocity.x > -2f)personAnim.SetRunSpeed(!isMultiplayerDown ? rb.velocity.magnitude : 0);
        else personAnim.SetRunSpeed(!isMultiplayerDown ? -rb.velocity.magnitude : 0);
		// The animation updates above run on every step; everything below needs a started game in
		// GAMEPLAY with the character not down.
		if(!isAI_GameStarted || isMultiplayerDown || _gameState != GAMESTATE.GAMEPLAY){
			return;
		}
        currentVelocity = rb.velocity.magnitude;
        if (isGrounded)
        {
            // Runs on the first grounded step after air time: spin stops, the air tween is
            // completed and the landing animation plays.
            if (!isStartedGround)
            {
                rb.angularVelocity = 0;
                isStartedGround = true;
                _angularVelocityTween.Kill(true);
				personAnim.onGroundLand();
                // Only jumps longer than 1 s get the landing impulse, and only when the front
                // detector touches. They also get a perfect check after PERFECT_CHECKTIME, when
                // both detectors must still be touching.
                if (Time.time - startAirTime > 1f)
                {
					//starting air boost to ground
					if (gDetector_isFront){
						rb.AddRelativeForce(localForceDirection * final_Speed * customDeltaTime * 100, ForceMode2D.Impulse);
					}
					DOTween.Sequence().SetDelay(XML_CONSTANTS.instance.VARIABLE.PERFECT_CHECKTIME).Play().SetAutoKill(true)
						.OnComplete(() =>
						{
							if (gDetector_isFront && gDetector_isBack)
							{
								StartCoroutine(CheckPefectLanding());
							}
						});
				}
            }
            isStartedAir = false;
            if (isTouchPressed)
            {
				if(!smokeParticle.isPlaying){
					smokeParticle.Play();
				}
				
                // Drive force is added only below SPEED_LIMIT_VELOCITY, but fuel drains for as
                // long as input is held.
                if (currentVelocity < XML_CONSTANTS.instance.VARIABLE.SPEED_LIMIT_VELOCITY)
                {
                    rb.AddRelativeForce(localForceDirection * final_Speed * customDeltaTime * 300, ForceMode2D.Force);
                }
                // Drain per step scales with fixedDeltaTime / 0.01: at 0.02 with factor 1 that is
                // 0.06 per step, or 3 per second.
                currentFuel -= 0.03f * XML_CONSTANTS.instance.VARIABLE.FUEL_DECREASE_FACTOR * (Time.fixedDeltaTime / 0.01f);
            }
            else
            {
				if(smokeParticle.isPlaying){
					smokeParticle.Stop();
				}
            }
            // A constant clockwise torque is applied on the ground, with or without input.
            rb.AddTorque(-(XML_CONSTANTS.instance.VARIABLE.SPEED_FLIP_SPEED) * customDeltaTime * 50);
        }
        else
        {
			isStartedGround = false;
            // In the air, input comes from isAirTouch unless the car has been airborne over 0.2 s
            // with flipCount below zero.
            isTouchPressed = (Time.time - startAirTime > 0.2f && flipCount < 0) ? true : isAirTouch;
		
            if (!isStartedAir)
            {
                flipCount = 0;
                startAirTime = Time.time;
                // The first flip counts after 210 degrees of counterclockwise rotation (difference
                // 150 + 210 = 360), and each later flip after a further 360.
                startAirRotation = rb.rotation - 150;
				personAnim.SetMidAir();
                isStartedAir = true;
            }
            if (isStartedAir)
            {
                differenceRotation = rb.rotation - startAirRotation;
                if (differenceRotation >= 360)
                {
                    StartCoroutine(SuccessfullFlip());
                    startAirRotation += 360;
                }
            }
            if (isTouchPressed)
            {
                isStartedAir_FirstAuto = false;
                if (!isStartedAir_FirstTouch)
                {
                    // Completing the release tween zeroes angular velocity before touch torque
                    // starts.
                    _angularVelocityTween.Kill(true);
					isStartedAir_FirstTouch = true;
                }
                // Flip torque starts after a random delay of 0.15 to 0.25 s from takeoff, drawn
                // afresh on each step.
                if (Time.time - startAirTime > UnityEngine.Random.Range(0.15f, 0.25f))
                {
                    rb.AddTorque(XML_CONSTANTS.instance.VARIABLE.SPEED_FLIP_SPEED * customDeltaTime * 100);
                }
                currentFuel -= 0.03f * XML_CONSTANTS.instance.VARIABLE.FUEL_DECREASE_FACTOR * (Time.fixedDeltaTime / 0.01f);
            }
            else
            {
                isStartedAir_FirstTouch = false;
                if (!isStartedAir_FirstAuto)
                {
                    isStartedAir_FirstAuto = true;
                    // Runs once per release: angular velocity falls linearly from at most 350 to 0
                    // over ZERO_ANGULAR_TIME.
                    _angularVelocityTween = DOTween.To(
                        x => rb.angularVelocity = x,
                        Mathf.Min(rb.angularVelocity, 350f),
                        0,
                        XML_CONSTANTS.instance.VARIABLE.ZERO_ANGULAR_TIME
                        ).SetEase(Ease.Linear);
                }
				AutoAir_Rotate();
            }

        }

    }
    // Update is called once per frame
    void Update()
    {
        #region Formula
        // Progress never goes backwards: an x of 250 with StartDistance 50 gives 20 units, and
        // rolling back keeps 20.
        CurrentDistance = Mathf.Max((localTransform.localPosition.x - StartDistance)*0.1f, CurrentDistance);
        levelDistance = CurrentDistance - lastLevelDistance;
        // For example, 20 units against a target of 100 gives 0.2; the next line caps the value at
        // 1.
        levelPercentage = levelDistance/Inventory_Manager.instance.nextLevelCoinTarget;
        levelPercentage = Mathf.Min(levelPercentage, 1);
        #endregion
        infoPlayer.player_Distance = levelDistance;
        if (levelPercentage >= 1 && !isLevelFinished)
        {
            levelPercentage = 1;
            StartCoroutine(LevelFinished());
            // Only multiplayer latches isLevelFinished. Single player avoids a repeat because
            // LevelFinished moves lastLevelDistance.
            if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER){
				isLevelFinished = true;
			}
            single_LevelFinishedCount += 1;
        }
        if (currentFuel <= 0)
        {
        }
        UpdateGUI();
    }

    private void LateUpdate()
    {
        // The follower copies the car once per frame, after physics and animation.
        carFollower.position = localTransform.position;
    }
}
