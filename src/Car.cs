/*
 * Runs the player's vehicle or runner in a side-scrolling flip game. Each physics step it applies
 * thrust and torque from touch input, burns fuel, counts mid-air flips and perfect landings for
 * coin and fuel rewards, and tracks distance toward a per-level target. A touch in the main-menu
 * state starts the countdown, StartGame enables physics and resets run values through
 * Update_Variables, and the Update and FixedUpdate loops then run until fuel, an upside-down
 * contact or the level end starts a coroutine. GameOver can stop early to offer a continue or a
 * coin window, and is entered again by Continue_Un_Successfull or Gameover_Coin_Collect. Its final
 * pass runs ResetGame, which rebuilds the world and returns to the menu state. The private state,
 * the shared GameData.isStarted flag and static counters tie these steps to the singleton managers
 * it calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using UnityEngine.Purchasing;

public class Car : MonoBehaviour
{
	/// <summary>
	/// Singleton assigned in Awake. GameOver reads its own rank through it as well.
	/// </summary>
	public static Car instance;
	private Transform localTransform;
	private Rigidbody2D rb;
	public bool isTest;
	public GameObject coinParticle;
	public ParticleSystem boostPadEffect;
	public ParticleSystem smokeParticle;
	public ParticleSystem smokeParticle_Black;
	public AudioSource carAudioSource;
	public AudioSource footStepAudioSource;
	public AudioSource flipAudioSource;
	public AudioSource perfectAudioSource;
	public AudioSource coinAudioSource;
	public AudioSource levelCompleteAudioSoure;
	public DOTweenAnimation camParent_dt;
	public Transform carFollower;
	public SpeedoMeter _speedoMeter;
	public Transform flipEffectParent;
	public ParticleSystem stuckParticle;
	public GameObject flip_Effect;
	public GameObject flip_confetti;
	public ParticleSystem win_Fireworks;
	public GameObject _levelEndDetector;
	public GameObject _levelEndObject;
	public Material _levelEndMaterial;
	public Color _lvlEndDefaultColor;
	/// <summary>
	/// Pitch shared by the engine and footstep sources. Update raises, lowers and clamps it with
	/// per-type limits, and Tutorial_Spin_Test sets it to 0.7.
	/// </summary>
	public static float currentPitch = 0.45f;
	[Title("Movement Variables", "", TitleAlignments.Centered)]
	public float force_amount = 1f;
	[ReadOnly]
	public float final_Speed = 1f;
	/// <summary>
	/// Full tank, recomputed at each run start. The fuel bar fill and the percentage label are
	/// currentFuel divided by this value.
	/// </summary>
	[Title("Fuel Variables", "", TitleAlignments.Centered)]
	[ReadOnly]
	public float TotalFuel = 100f;
	/// <summary>
	/// Set to 15 percent of TotalFuel. Once currentFuel drops below it, Update shows the low-fuel
	/// warning a single time per run.
	/// </summary>
	[ReadOnly]
	public float LowFuel = 15f;
	/// <summary>
	/// Refill for each perfect landing, set to 5 percent of TotalFuel. The refill is capped so
	/// currentFuel stays at or below TotalFuel.
	/// </summary>
	[ReadOnly]
	public float PerfecFlipFuel = 15f;
	/// <summary>
	/// Drained in FixedUpdate while a touch is held. At zero or below, Update switches to the
	/// empty-fuel stage.
	/// </summary>
	[ReadOnly]
	public float currentFuel = 100f;
	/// <summary>
	/// Coins paid per counted flip, rounded in Update_Variables. SuccessfullFlip doubles it while
	/// the first booster is ticking.
	/// </summary>
	[Title("Other Variables", "", TitleAlignments.Centered)]
	[ReadOnly]
	public float final_Flip_Coin = 1f;
	/// <summary>
	/// The auto-restart tweens use this value both as a delay and as a duration. The runner's
	/// collider comes back after twice this plus a margin.
	/// </summary>
	public static float autoRestartTime = 0.25f;
	public float footStepPitchMultiplier = 1f;
	/// <summary>
	/// True while the previous physics step was grounded. Its change from false to true is what
	/// FixedUpdate treats as a landing.
	/// </summary>
	private bool isStartedGround = true;
	private bool isAutoRestarted = true;
	public Vector2 localForceDirection = new Vector2(1f, -0.35f);
	public float pitchIncreaseFactor = 1f;
	public static bool isMixedAI = true;
	/// <summary>
	/// Time scale saved just before Tutorial_Spin_Test freezes time; Tutorial_Finish puts it back.
	/// </summary>
	private float oldTimeScale = 1f;
	public Vector2 centerOffSet = Vector2.zero;
	private Vector3 boostDirection = Vector3.zero;
	/// <summary>
	/// Step factor for forces and torques. FixedUpdate overwrites it with 0.013 on every step, so
	/// force sizes do not follow Time.fixedDeltaTime.
	/// </summary>
	private float customDeltaTime = 0.01f;
	/// <summary>
	/// MAINMENU waits for a touch. GAMEPLAY enables control in FixedUpdate. GAMEOVER lets GameOver
	/// start ResetGame. NONE, set during the reset, blocks both gameplay control and
	/// touch-to-start.
	/// </summary>
	private enum GAMESTATE
	{
		MAINMENU,
		GAMEOVER,
		GAMEPLAY,
		NONE
	}

	/// <summary>
	/// Cause of the run's end. FUEL stops the fuel sound from repeating. After a FALL, GameOver
	/// skips playing the camera tween backwards and ResetGame rewinds it instead.
	/// </summary>
	public enum GameOverType
	{
		FLIP,
		FUEL,
		FALL,
		LEVEL_FINISH
	}

	[ReadOnly]
	public float currentVelocity;
	/// <summary>
	/// Raw z Euler angle, from 0 up to 360. The auto-restart methods treat 120 to 250 as upside
	/// down.
	/// </summary>
	[ReadOnly]
	public float local_Rotation;
	/// <summary>
	/// The same angle mapped by FixedUpdate into the range -180 up to 180, so 350 becomes -10.
	/// AutoAir_Rotate uses its magnitude.
	/// </summary>
	[ReadOnly]
	public float local_Normalize_Rotation;
	/// <summary>
	/// Read by the physics and audio loops; this class never assigns it.
	/// </summary>
	[ReadOnly]
	public bool isGrounded;
	public Coin_Beizer flipBezier;
	/// <summary>
	/// Air-phase flags. isStartedAir is set on the first airborne step. The touch/auto pair makes a
	/// press or a release run its one-time tween change only once per phase.
	/// </summary>
	private bool isStartedAir;
	private bool isStartedAir_FirstTouch;
	private bool isStartedAir_FirstAuto;
	/// <summary>
	/// Take-off time. Torque from a touch only starts 0.2 s after take-off, and only landings after
	/// more than 1 s in the air get the bounce, forward impulse and perfect check.
	/// </summary>
	private float startAirTime;
	/// <summary>
	/// Time of the last perfect landing; a gap of more than 3.5 s restarts the perfect combo.
	/// </summary>
	private float perfectTime;
	/// <summary>
	/// Time of the last coin; a gap of more than 3.5 s restarts the coin pitch combo.
	/// </summary>
	private float coinTime;
	/// <summary>
	/// Rotation baseline for counting flips. It moves forward 360 degrees with each flip that is
	/// counted.
	/// </summary>
	private float startAirRotation;
	private float currentAirRotation;
	private float differenceRotation;
	/// <summary>
	/// Local x at run start. All distances are measured from this point.
	/// </summary>
	private float StartDistance;
	/// <summary>
	/// Best distance of the run, equal to world x offset times 0.1. Because of the Mathf.Max in
	/// Update it never decreases when the player moves backwards.
	/// </summary>
	private float CurrentDistance;
	/// <summary>
	/// Distance covered since the last finished level, compared against nextLevelCoinTarget.
	/// </summary>
	private float levelDistance;
	/// <summary>
	/// CurrentDistance at the moment the last single-player level finished, so each new level is
	/// measured from there.
	/// </summary>
	private float lastLevelDistance;
	private float lastDisatnce;
	/// <summary>
	/// Progress through the current level, clamped to 0..1; it also drives the level progress bar.
	/// </summary>
	private float levelPercentage;
	private float gameStartTime;
	/// <summary>
	/// Levels finished in this run; any value above zero qualifies the player for the continue
	/// offer.
	/// </summary>
	private int single_LevelFinishedCount;
	/// <summary>
	/// Set only in multiplayer, so a single-player run can finish several levels one after another.
	/// </summary>
	private bool isLevelFinished;
    private GAMESTATE _gameState;
	[HideInInspector]
	public GameOverType gameOverType;
	/// <summary>
	/// Ensures the low-fuel warning fires only once until a reset or a continue clears it.
	/// </summary>
	private bool isLowFuelDone;
	private bool isFlipBonusDone;
	/// <summary>
	/// Set when a runner lands upside down. While true, FixedUpdate skips all control and the run
	/// animation speed is held at zero until an auto-restart clears it.
	/// </summary>
	private bool isMultiplayerDown;
	/// <summary>
	/// Set when fuel runs out. FixedUpdate then only decides whether to coast on or end the run.
	/// </summary>
	private bool isEmptyFuelStage;
	/// <summary>
	/// Continues already offered in this run, capped by CONTINUE_FREQUENCY.
	/// </summary>
	private int continueCounter;
	/// <summary>
	/// Zero until the coin window has been shown; after that, the next GameOver call finishes the
	/// run.
	/// </summary>
	private int gameoverCoinCounter;
	/// <summary>
	/// Flips counted in the current jump. Reset at each take-off and at run start, it scales the
	/// flip sound pitch and the bonus label.
	/// </summary>
	public static int flipCount;
	public static int perfectCount;
	public static int coinPerfectCount;
	private Vector3 initialPos;
	private Vector3 initialRot;
	/// <summary>
	/// Tween that eases angular velocity to zero after release in the air. It is killed on landing
	/// or on a new press, and kill(true) completes it first.
	/// </summary>
	private Tween _angularVelocityTween;
	/// <summary>
	/// Touch state from the previous physics step, used to detect the moment a press starts or
	/// ends.
	/// </summary>
	private bool lastFramePressed;
	[HideInInspector]
	public bool gDetector_isFront;
	[HideInInspector]
	public bool gDetector_isBack;
	[HideInInspector]
	public Car_Trigger current_Car_Trigger;
	private float levelStartTime;
	public playerInfo infoPlayer;
	public PersonAnim personAnim;
	/// <summary>
	/// Centre of mass captured in Start. UpdateAudio restores it whenever the character changes.
	/// </summary>
	private Vector2 initialCenterMass;
	/// <summary>
	/// While set, flips and perfect landings are not counted; this covers a runner's auto-restart.
	/// </summary>
	private bool isFlipDisabled;
	private bool is_highScoreEffect_done;
	/// <summary>
	/// True while a coin chain is active. The flip bonus animation restarts only on the first coin
	/// of a chain.
	/// </summary>
	private bool isCoinState;
	/// <summary>
	/// Running label total for the current coin chain. DisableCoinState clears it 0.65 s after the
	/// last coin.
	/// </summary>
	private float collectCoinCount;
	private Sequence seq_PerfectCheck;

	/// <summary>
	/// Awake runs before any Start, so the singleton and player type are ready when other
	/// components start.
	/// </summary>
	private void Awake()
	{
		Car.instance = this;
		this._gameState = GAMESTATE.MAINMENU;
		infoPlayer = GetComponent<playerInfo> ();
		infoPlayer.typePlayer = playerInfo.PLAYER_TYPE.PLAYER;
	}

	/// <summary>
	/// Registers the player with AI_Manager and caches the start pose and centre of mass that
	/// ResetPlayer and UpdateAudio restore later.
	/// </summary>
	private void Start()
	{
		Initial_GUI ();
		AI_Manager.instance.playersInfo.Add(infoPlayer);
		Doozy_Manager.onTouchDetectClicked += TouchDetectClicked;
        this.localTransform = base.transform;
		initialPos = localTransform.position;
		initialRot = localTransform.rotation.eulerAngles;
		rb = this.GetComponent<Rigidbody2D> ();
		initialCenterMass = rb.centerOfMass;
		UpdateGUI();        
        smokeParticle.Stop();
    }

	/// <summary>
	/// Configures audio and fuel mode by character type: a person uses footsteps and the ENERGY
	/// gauge, every other type uses engine sound and FUEL. Both paths restore the original centre
	/// of mass.
	/// </summary>
	public void UpdateAudio()
	{
		if (Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON) {
			footStepAudioSource.volume = 0f;
			carAudioSource.gameObject.SetActive (false);
			footStepAudioSource.gameObject.SetActive (true);
			// The person animator comes from current_Car_Trigger, so that field must be assigned
			// before this runs.
			personAnim.anim = current_Car_Trigger.personAnimator;
			rb.centerOfMass = initialCenterMass;
			FuelToggle.instance._fuelmode = FuelToggle.FUELMODE.ENERGY;
		}
		else 
		{
			carAudioSource.gameObject.SetActive (true);
			footStepAudioSource.gameObject.SetActive (false);
			rb.centerOfMass = initialCenterMass;
			FuelToggle.instance._fuelmode = FuelToggle.FUELMODE.FUEL;
		}
		FuelToggle.instance.Update_GUI ();
		AI_Manager.instance.ResetAI_Vehicles ();
	}

	/// <summary>
	/// In multiplayer the distance label is blanked, because only single player shows it.
	/// </summary>
	public void Initial_GUI()
	{
		if (Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER) {
			Doozy_Manager.instance.mainMenu.lbl_score.text = string.Empty;
		}
	}

	/// <summary>
	/// Swaps the best-score label for the live score and fires the UI trigger that starts the game.
	/// </summary>
	void HideMenu_UI()
	{
		Doozy_Manager.instance.mainMenu.lbl_bestscore.gameObject.SetActive (false);
		Doozy_Manager.instance.mainMenu.lbl_score.gameObject.SetActive (true);
		Doozy_Manager.instance.startGameTrigger.SendButtonClick ();
	}

	/// <summary>
	/// Begins a run: it logs start events, enables physics with configured gravity and drag, marks
	/// the player as running, resets per-run values and places the level end detector.
	/// </summary>
	public void StartGame()
	{
		gameStartTime = Time.time;
		Game_Manager.instance.Reset ();
		Custom_Lion_CrossPromo.instance.HideCrossPromo ();
		Custom_AppFlyer.instance.Log_Event ("af_level_start", null);
		Custom_FireBase.instance.Log_Event ("level_start");
		Custom_FB.instance.Log_Event ("level_start");
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
		{
			AI_Manager.instance.StartGame ();
			Custom_FB.instance.Log_Event ("mode_Online");
			Custom_AppFlyer.instance.Log_Event ("af_level_start_online", null);
			Custom_FireBase.instance.Log_Event ("level_start_online");
		}
		else
		{
			Custom_FB.instance.Log_Event ("mode_Solo");
			Custom_AppFlyer.instance.Log_Event ("af_solo_level_solo", null);
			Custom_FireBase.instance.Log_Event ("af_level_start_solo");
		}
		Custom_Advertisment.instance.isIntersitialAllowed = true;
		// Turning kinematic off lets gravity and forces move the body from this point on.
		rb.isKinematic = false;
		rb.gravityScale = XML_CONSTANTS.instance.VARIABLE.GRAVITY_SCALE;
		rb.drag = XML_CONSTANTS.instance.VARIABLE.LINEAR_DRAG;
		rb.angularDrag = XML_CONSTANTS.instance.VARIABLE.ANGULAR_DRAG;
		this.infoPlayer.statusGame = playerInfo.GAME_STATUS.LEVEL_RUNNING;
		levelStartTime = Time.time;
		isLevelFinished = false;
		is_highScoreEffect_done = false;
        this._gameState = GAMESTATE.GAMEPLAY;
		GameData.isStarted = true;
		this.isLowFuelDone = false;
		Inventory_Manager.instance.CalculateLevelTarget ();
		// The first level gets half the distance target; for example, 200 becomes 100.
		if(Inventory_Manager.currentLevel == 1)
		{
			Inventory_Manager.instance.nextLevelCoinTarget *= 0.5f;
		}
		// Must run after the target is set and before the detector is placed, because it sets
		// StartDistance, which the next line uses.
		this.Update_Variables ();
		Coin_Earn_Manager.wasActive = false;
		Custom_Advertisment.isGamePlaying = true;
		LevelEndTrigger.isPlaced = false;
		// Distance is world x times 0.1, so the detector sits 10 units per metre ahead. With a
		// target of 200 and StartDistance 5 it lands at x 2005, where the distance reaches exactly
		// 200.
		_levelEndDetector.transform.position = new Vector3((Inventory_Manager.instance.nextLevelCoinTarget*10)+StartDistance,0f,0f);
		this.personAnim.onStart ();
		this.camParent_dt.DOPlayForward ();
		current_Car_Trigger.bc.isTrigger = true;
		if (!Tutorial_Manager.instance.isTutorialDone)
		{
			Tutorial_Manager.instance.hide_speedup_text ();
		}
	}

    void Update_Variables()
    {
		XML_CONSTANTS.instance.Update_Local_Variables ();
		// With COIN_BASE 2, factor 1.5 and power 2 this gives 2 × 2.25 = 4.5. Mathf.Round rounds
		// halves to even, so the result is 4.
		final_Flip_Coin = Mathf.Round(XML_CONSTANTS.instance.VARIABLE.COIN_BASE * (Mathf.Pow (XML_CONSTANTS.instance.VARIABLE.local_coin_factor, XML_CONSTANTS.instance.VARIABLE.COIN_POWER_FACTOR)));

        final_Speed = XML_CONSTANTS.instance.VARIABLE.SPEED_BASE*(Mathf.Pow (XML_CONSTANTS.instance.VARIABLE.local_speed_factor, XML_CONSTANTS.instance.VARIABLE.SPEED_POWER_FACTOR))*force_amount;
		TotalFuel = XML_CONSTANTS.instance.VARIABLE.FUEL_BASE*(Mathf.Pow(XML_CONSTANTS.instance.VARIABLE.local_fuel_Capacity,XML_CONSTANTS.instance.VARIABLE.FUEL_POWER_FACTOR));
		// Fuel bonuses stack: a base of 100 on level 2 becomes 120, and a video build doubles that
		// to 240.
		if(Inventory_Manager.currentLevel<=3)
		{
			TotalFuel *= 1.2f;
		}
		if(Test_Manager.instance._BUILD_TYPE == Test_Manager.BUILDTYPE.VIDEO_BUILD)
		{
			TotalFuel *= 2f;
		}
		isEmptyFuelStage = false;
		Coin_Earn_Manager.instance.amount = 0f;
        Continue_Manager.isCancelPressed = false;
        // With TotalFuel 120, the low-fuel warning starts at 18 and each perfect landing refills
        // 6.
        LowFuel = TotalFuel * 0.15f;
		PerfecFlipFuel = TotalFuel * 0.05f;
        currentFuel = TotalFuel;
		startAirTime = Time.time;
		Game_Manager.CurrentScore = 0;
		CurrentDistance = 0f;
		levelDistance = 0f;
		lastLevelDistance = 0f;
		continueCounter = 0;
		gameoverCoinCounter = 0;
		this.single_LevelFinishedCount = 0;
		Car.flipCount = 0;
		Car.perfectCount = 0;
		// Read from the current position, so ResetPlayer must restore the start pose before this
		// runs at reset.
		StartDistance = this.localTransform.localPosition.x;
		levelPercentage = 0f;
        UpdateGUI();
    }

	/// <summary>
	/// Restores the start pose and camera follow; the status goes back to LEVEL_IDEAL.
	/// </summary>
	public void ResetPlayer()
	{
		Doozy_Manager.instance.cameras.mainCam.GetComponent<camFollow> ().isFollowing = true;
		this.localTransform.position = initialPos;
		this.localTransform.rotation = Quaternion.Euler(initialRot);
		this.infoPlayer.statusGame = playerInfo.GAME_STATUS.LEVEL_IDEAL;
	}

    /// <summary>
    /// Ends a run behind a fade. It may show an interstitial, waits out the fade, resets every
    /// world system and the player, waits again, then returns to MAINMENU.
    /// </summary>
    IEnumerator ResetGame()
    {
		float FadeDuration = 0.7f;
		Doozy_Manager.instance.DoFade (RDGlobal.HexToColor("202020FF"), FadeDuration);
		Custom_Advertisment.isGamePlaying = false;
        this._gameState = GAMESTATE.NONE;
        rb.velocity = Vector2.zero;
        Doozy_Manager.instance.DG_Animation.fuel_Alpha.DORewind();
		Game_Manager.global_gameover_Counter++;
		Game_Manager.instance.WriteData ();

        // Interstitials are only considered from level 4 onward.
        bool isLocalAllowed = true;
		if(Inventory_Manager.currentLevel<4)
		{
			isLocalAllowed = false;
		}
		bool isInterShown = false;
		Custom_Advertisment.ad_counter++;
		// Type 0 shows an interstitial once ad_counter reaches FREQUENCY_NUMBER. Every shown ad
		// zeroes both the counter and the timer.
		if(XML_CONSTANTS.instance.VARIABLE.FREQUENCY_TYPE == 0)
		{
			if(!Game_Manager.isRemoveAd && Custom_Advertisment.instance.isIntersitialAllowed && isLocalAllowed == true)
			{
				if(Custom_Advertisment.ad_counter >= XML_CONSTANTS.instance.VARIABLE.FREQUENCY_NUMBER && Custom_Advertisment.instance.isInterstitialAvailable())
				{
					isInterShown = true;
					Custom_Advertisment.ad_counter = 0;
					Custom_Advertisment.ad_timer = 0f;
					Custom_Advertisment.instance.Show_Interstitial();
					Custom_AppFlyer.instance.Log_Event ("VideoIntersitial", null);
					Custom_FB.instance.Log_Event ("VideoIntersitial");
					Custom_FireBase.instance.Log_Event ("VideoIntersitial");
				}
			}
		}
		else if(XML_CONSTANTS.instance.VARIABLE.FREQUENCY_TYPE == 1)
		{
			// Type 1 uses elapsed ad_timer against FREQUENCY_DURATION instead of the game count.
			if(!Game_Manager.isRemoveAd && Custom_Advertisment.instance.isIntersitialAllowed && isLocalAllowed == true)
			{
				if(Custom_Advertisment.ad_timer >= XML_CONSTANTS.instance.VARIABLE.FREQUENCY_DURATION && Custom_Advertisment.instance.isInterstitialAvailable())
				{
					isInterShown = true;
					Custom_Advertisment.ad_counter = 0;
					Custom_Advertisment.ad_timer = 0f;
					Custom_Advertisment.instance.Show_Interstitial();
					Custom_AppFlyer.instance.Log_Event ("VideoIntersitial", null);
					Custom_FB.instance.Log_Event ("VideoIntersitial");
					Custom_FireBase.instance.Log_Event ("VideoIntersitial");
				}
			}
		}
		else if(XML_CONSTANTS.instance.VARIABLE.FREQUENCY_TYPE == 2)
		{
			// Type 2 shows an ad when either the game count or the timer reaches its threshold;
			// the count is checked first.
			if(!Game_Manager.isRemoveAd && Custom_Advertisment.instance.isIntersitialAllowed)
			{
				if(isLocalAllowed)
				{
					if(Custom_Advertisment.ad_counter >= XML_CONSTANTS.instance.VARIABLE.FREQUENCY_NUMBER && Custom_Advertisment.instance.isInterstitialAvailable())
					{
						isInterShown = true;
						Custom_Advertisment.ad_counter = 0;
						Custom_Advertisment.ad_timer = 0f;
						Custom_Advertisment.instance.Show_Interstitial();
						Custom_AppFlyer.instance.Log_Event ("VideoIntersitial", null);
						Custom_FB.instance.Log_Event ("VideoIntersitial");
						Custom_FireBase.instance.Log_Event ("VideoIntersitial");
					}
					else if(Custom_Advertisment.ad_timer >= XML_CONSTANTS.instance.VARIABLE.FREQUENCY_DURATION && Custom_Advertisment.instance.isInterstitialAvailable())
                    {
						if(isLocalAllowed)
						{
							isInterShown = true;
							Custom_Advertisment.ad_counter = 0;
							Custom_Advertisment.ad_timer = 0f;
							Custom_Advertisment.instance.Show_Interstitial();
							Custom_AppFlyer.instance.Log_Event ("VideoIntersitial", null);
							Custom_FB.instance.Log_Event ("VideoIntersitial");
							Custom_FireBase.instance.Log_Event ("VideoIntersitial");
						}
					}
				}
			}
		}
		// The first wait lets the fade cover the screen before the world is rebuilt.
		yield return new WaitForSeconds (FadeDuration);
		if(isInterShown == false)
		{
			Custom_Android_Rating.instace.CheckForRating (false);
		}
		ChallengeManager.instance.Challenge_GameOver ();
		Custom_Lion_Events.instance.UpdateData ();
		footStepAudioSource.volume = 0f;
		personAnim.onReset ();
		current_Car_Trigger.OnStuck_Reset ();
		// The end cause is copied before gameOverType is reset, so the camera rewind check at the
		// end still sees it.
		GameOverType endedType = gameOverType;
		gameOverType = GameOverType.LEVEL_FINISH;
		// The detector and end object are moved far behind the start so they cannot trigger before
		// StartGame places them again.
		_levelEndDetector.transform.position = new Vector3(-5000f,0f,0f);
		_levelEndObject.transform.position = new Vector3(-1000f,0f,0f);
		_levelEndMaterial.color = _lvlEndDefaultColor;
		// The upgrade hint appears only if nothing has been upgraded yet and the cheapest upgrade
		// is affordable.
		if(Item.totalUpgradeCounter == 0 && Inventory_Manager.instance.Get_Minimum_Upgrade_Price() < Inventory_Manager.coinCount)
		{
			Doozy_Manager.instance.mainMenu.rd_UpgradeTutorial.gameObject.SetActive (true);
		}
		if(!Tutorial_Manager.instance.isTutorialDone && Test_Manager.instance._BUILD_TYPE != Test_Manager.BUILDTYPE.VIDEO_BUILD && Inventory_Manager.currentLevel == 1)
		{
			Tutorial_Manager.instance.make_Speed_up_Text ();
		}
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
		{
			Doozy_Manager.instance.mainMenu.lbl_score.text = string.Empty;
		}
		smokeParticle.Stop ();
		smokeParticle_Black.gameObject.SetActive (false);
		Doozy_Manager.instance.mainMenu.rd_Lowfuel.CustomDisable ();
		Inventory_Manager.instance.CalculateLevelTarget ();
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
		{
			Doozy_Manager.instance.mainMenu.lbl_bestscore.gameObject.SetActive (true);
		}
		isMultiplayerDown = false;
		isFlipDisabled = false;
		isEmptyFuelStage = false;
		Doozy_Manager.instance.mainMenu.lbl_score.gameObject.SetActive (false);
		Doozy_Manager.instance.gameOverTrigger.SendButtonClick ();
		Path_Manager.instance.ResetPath ();
		BuildingGenerator.instance.ResetBuilding ();
		CityGenerator.instance.ResetAll_City ();
		CityGenerator.instance.ChangeMode ();
		// Must precede Update_Variables below, which reads the restored position into
		// StartDistance.
		this.ResetPlayer ();
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
		{
			AI_Manager.instance.Reset_AI ();
			AI_Manager.instance.ResetAI_Vehicles ();
			AI_Manager.instance.Reset_Player_Info ();
			AI_Manager.instance.Hide_AI_Vehicles ();
		}
		Name_Manager.instance.ResetGame ();
		Inventory_Manager.instance.CoinUpdate_Shop (0, false);
		Update_Variables ();
		Doozy_Manager.instance.cameras.mainCam.GetComponent<camFollow> ().ResetCamera ();
		// The state stays NONE until here, so a touch during the fade-in cannot start a new run.
		yield return new WaitForSeconds (FadeDuration);
        this._gameState = GAMESTATE.MAINMENU;
		if(endedType == GameOverType.FALL)
		{
			camParent_dt.DORewind ();
		}
		yield return 0;
    }

	/// <summary>
	/// Reports session length since StartGame, labelled by mode and character type; any type not
	/// listed stays "Vehicle".
	/// </summary>
	void PostSessionTime()
	{
		float time = Time.time - gameStartTime;
		string vehicleType = "Vehicle";
		string modeType = "solo";
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
		{
			modeType = "online";
		}
		if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON)
		{
			vehicleType = "Person";
		}
		else if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.ROLLER)
		{
			vehicleType = "RollerCoaster";
		}
		else if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.HOVERCAR)
		{
			vehicleType = "HoverCar";
		}
		else if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.HOVER)
		{
			vehicleType = "HoverBoard";
		}
		Custom_AppFlyer.instance.AF_PlayTime (Characters_cls.currentSelected.ToString (), modeType, vehicleType, time.ToString ());
		Custom_FB.instance.LogPlayTime (Characters_cls.currentSelected.ToString (), modeType, vehicleType, time.ToString ());
		Custom_FireBase.instance.LogPlayTime (Characters_cls.currentSelected, modeType, vehicleType, time);
	}

	/// <summary>
	/// Multi-pass end of run. The first pass may offer a continue and exit. A later first-time pass
	/// shows the coin window and exits. Once gameoverCoinCounter is 1, the pass reports, plays the
	/// camera back and starts ResetGame.
	/// </summary>
	IEnumerator GameOver()
    {
		Custom_LeaderBoard._instance.PostScore (Game_Manager.CurrentScore);
		Game_Manager.instance.WriteData ();
		Inventory_Manager.instance.WriteData ();
		isAutoRestarted = false;
		GameData.isStarted = false;
		
		footStepAudioSource.volume = 0f;
		Continue_Manager.instance.CheckFreeRevive ();
		// A continue needs single player, an available continue, and then enough progress, a
		// finished level or a free revive. For example, with CONTINUE_FREQUENCY 1 only the first
		// death offers it.
		if (Game_Manager.instance.mode_game != Game_Manager._GAMEMODE.MULTI_PLAYER && Continue_Manager.instance.isContinueAvailable (true))
		{
			if(levelPercentage >= XML_CONSTANTS.instance.VARIABLE.CONTINUE_PERCENTAGE  || single_LevelFinishedCount > 0 || Continue_Manager.isFreeRevive)
			{
				if(continueCounter < XML_CONSTANTS.instance.VARIABLE.CONTINUE_FREQUENCY)
				{
					yield return new WaitForSeconds (1f);
					continueCounter++;
					Continue_Manager.instance.ShowContinue ();
					yield break;
				}
			}
        }
		if(gameoverCoinCounter < 1)
		{
			AI_Manager.instance.CalculateRanking ();
			if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
			{
				// Promotion needs a rank at or below MinimumRank and LEVEL_FINISH status.
				// Otherwise the try count rises and a failure is logged.
				if(Car.instance.infoPlayer.player_Rank <= AI_Manager.instance.MinimumRank && this.infoPlayer && this.infoPlayer.statusGame == playerInfo.GAME_STATUS.LEVEL_FINISH )
				{
					AI_Manager.instance.ResetTryCount ();
					Inventory_Manager.instance.UpgradeLevel ();
					Inventory_Manager.instance.CalculateLevelTarget ();
					AudioManager.instance.PlayOneShot (AudioManager.instance.clip_LevelComplete);
				}
				else
				{
					if(gameOverType != GameOverType.FUEL)
					{
						AudioManager.instance.PlayOneShot (AudioManager.instance.clip_Fuel_Gameover);
					}
					AI_Manager.instance.IncreaseTryCount ();
					Custom_FB.instance.LogLevelFailed ("lvlFailed_Online", Inventory_Manager.currentLevel.ToString ());
					Custom_FireBase.instance.LogLevelFailed ("lvlFailed_Online", Inventory_Manager.currentLevel);
				}
				if(infoPlayer.statusGame == playerInfo.GAME_STATUS.LEVEL_FINISH)
				{
					Coin_Earn_Manager.instance.HidePivottWindow ();
					Coin_Earn_Manager.instance.ShowWindow ();
					Coin_Earn_Manager.instance.ShowPlacementWindow ();
					yield return new WaitForSeconds (1.5f);
					Coin_Earn_Manager.instance.HidePlacementWindow ();
					Coin_Earn_Manager.instance.ShowPivottWindow ();
					if(Continue_Manager.isCancelPressed)
					{
						yield return new WaitForSeconds (0.2f);
					}
					else
					{
						yield return new WaitForSeconds (0.2f);
					}
				}
				else
				{
					if(Continue_Manager.isCancelPressed)
					{
						yield return new WaitForSeconds (0.2f);
					}
					else
					{
						yield return new WaitForSeconds (1f);
					}
					Coin_Earn_Manager.instance.ShowWindow ();
					Coin_Earn_Manager.instance.ShowPivottWindow ();
				}
			}
			else
			{
				if(Continue_Manager.isCancelPressed)
				{
					yield return new WaitForSeconds (0.2f);
				}
				else
				{
					yield return new WaitForSeconds (1f);
				}
				Coin_Earn_Manager.instance.ShowWindow ();
				Coin_Earn_Manager.instance.ShowPivottWindow ();
				Custom_FB.instance.LogLevelFailed ("lvlFailed_Solo", Inventory_Manager.currentLevel.ToString ());
				Custom_FireBase.instance.LogLevelFailed ("lvlFailed_Solo", Inventory_Manager.currentLevel);
			}
			gameoverCoinCounter++;
			yield break;
		}
		else
		{
			// Final pass: delays are shortened when the player pressed cancel or the coin window
			// was active.
			PostSessionTime ();
			if(Continue_Manager.isCancelPressed || Coin_Earn_Manager.wasActive)
			{
				yield return new WaitForSeconds (0.2f);
			}
			else
			{
				yield return new WaitForSeconds (1f);
			}
			// GAMEOVER is set here so the later check can tell whether a continue or a reset
			// changed the state during the waits.
			this._gameState = GAMESTATE.GAMEOVER;
			if(this.gameOverType != GameOverType.FALL)
			{
				camParent_dt.DOPlayBackwards ();
			}
			if(Coin_Earn_Manager.wasActive)
			{
				yield return new WaitForSeconds (0.3f);
			}
			else
			{
				if(Continue_Manager.isCancelPressed)
				{
					yield return new WaitForSeconds (0.8f);
				}
				else
				{
					yield return new WaitForSeconds (1f);
				}
			}
			// ResetGame starts only if nothing moved the state away from GAMEOVER during the
			// waits.
			if (this._gameState == GAMESTATE.GAMEOVER) {
				StartCoroutine (this.ResetGame ());
			}
			if(Continue_Manager.isCancelPressed)
			{
				yield return new WaitForSeconds (0.1f);
			}
			else
			{
				yield return new WaitForSeconds (0.5f);
			}
			yield return 0;
		}
    }
    /// <summary>
    /// Resumes after a paid or free continue. FALL makes the next end of run skip playing the
    /// camera backwards.
    /// </summary>
    public void Continue_Successfull()
	{
		AudioManager.instance.PlayOneShot (AudioManager.instance.clip_afterContinue);
		GameData.isStarted = true;
		isLowFuelDone = false;
		this.gameOverType = GameOverType.FALL;
		// Adding a full tank and capping at TotalFuel always refills completely; for example, 3 of
		// 120 becomes 120.
		currentFuel = Mathf.Min(currentFuel+(TotalFuel*1f), TotalFuel);
		Doozy_Manager.instance.mainMenu.lbl_fuelAmount.transform.parent.transform.DOScale (new Vector3 (0.75f, 0.75f, 0.75f), 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.Flash);
		AutoRestart ();
		Doozy_Manager.instance.mainMenu.rd_Lowfuel.CustomDisable ();
	}
	
	public void Continue_Un_Successfull()
	{
		StartCoroutine (this.GameOver ());
	}

	public void Gameover_Coin_Collect()
	{
		StartCoroutine (this.GameOver ());
	}

	/// <summary>
	/// Handles reaching the level target. Single player advances the level and moves the detector
	/// for the next one. Multiplayer plays the win animation and ends the run through GameOver.
	/// </summary>
	private IEnumerator LevelFinished()
    {
        this.infoPlayer.statusGame = playerInfo.GAME_STATUS.LEVEL_FINISH;
		this.infoPlayer.player_Finish_Time = Time.time - levelStartTime;
		CustomHaptic.instance.Trigger_Medium ();
		win_Fireworks.Play ();
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
		{
			Inventory_Manager.instance.UpgradeLevel ();
			Inventory_Manager.instance.CalculateLevelTarget ();
			// These lines run before the coroutine's first yield, so Update's next frame already
			// measures from the new level start.
			lastLevelDistance = CurrentDistance;
			LevelEndTrigger.isPlaced = false;
			// With a new target of 250, lastLevelDistance 100 and StartDistance 5, the detector
			// moves to (350 × 10) + 5 = 3505. At that x the level distance reaches 250.
			_levelEndDetector.transform.position = new Vector3((Inventory_Manager.instance.nextLevelCoinTarget+lastLevelDistance)*10f+StartDistance,0f,0f);
			AudioManager.instance.PlayOneShot (AudioManager.instance.clip_LevelComplete);
		}
		else if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
		{
			personAnim.OnWinning ();
			_levelEndMaterial.DOFade (0.12f, 0.2f);
		}
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		Doozy_Manager.instance.DoFlash (Color.white, 0.45f, 0.9f);
		yield return new WaitForEndOfFrame ();
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
		{
			Doozy_Manager.instance.mainMenu.rd_LevelComplete.gameObject.SetActive (true);
			Doozy_Manager.instance.mainMenu.lbl_levelComplete.text = "Level " + Inventory_Manager.currentLevel.ToString ();
		}
		else if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
		{
			this.gameOverType = GameOverType.LEVEL_FINISH;
			StartCoroutine (GameOver ());
		}
        yield return new WaitForEndOfFrame();
		Custom_LeaderBoard._instance.PostLevel (Inventory_Manager.currentLevel);
        yield return 0;
    }

	/// <summary>
	/// Invoked 0.25 s after take-off on level 1 until the tutorial is done. It freezes time and
	/// blocks touch input for a short moment.
	/// </summary>
	void Tutorial_Spin_Test()
	{
		if(isGrounded)
		{
			return;
		}
		Tutorial_Manager.instance.make_Spin_Text ();
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
		{
			currentPitch = 0.7f;
			Doozy_Manager.isTouchDetectPressed = false;
			Doozy_Manager.instance.touch_Detector.gameObject.SetActive (false);
			Sequence myS = DOTween.Sequence ();
			myS.SetDelay (0.3f);
			myS.Play ();
			myS.OnComplete (() => {
				// SetUpdate(true) runs this delay in unscaled time; with timeScale at 0 a scaled
				// delay would never complete.
				Doozy_Manager.instance.touch_Detector.gameObject.SetActive (true); }).SetUpdate(true);
			Tutorial_Manager.instance.make_Spin_Text();
			oldTimeScale = Time.timeScale;
			Time.timeScale = 0f;
		}
	}

	/// <summary>
	/// Single player restores the saved time scale at once; multiplayer only finishes the tutorial
	/// after 2 s.
	/// </summary>
	void Tutorial_Finish()
	{
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
		{
			Time.timeScale = oldTimeScale;
			Tutorial_Manager.instance.finish_Tutorial();
		}
		else
		{
			Sequence myS = DOTween.Sequence ();
			myS.SetDelay (2f);
			myS.OnComplete (() => {
				Tutorial_Manager.instance.finish_Tutorial (); });
		}
	}

	/// <summary>
	/// Recovers after a continue. A runner is lifted 15 units, set kinematic, turned upright after
	/// a delay, and has its collider back after 2 × 0.25 + 0.2 = 0.7 s at the default time.
	/// </summary>
	void AutoRestart()
	{
		smokeParticle_Black.gameObject.SetActive (false);
		isAutoRestarted = true;
		rb.velocity = Vector2.zero;
		if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON)
		{
			isFlipDisabled = true;
			current_Car_Trigger.bc.enabled = false;
			localTransform.DORotate (Vector3.zero, autoRestartTime, RotateMode.Fast).OnStart(()=>{
				rb.isKinematic = true;}).SetDelay(autoRestartTime).OnComplete (() => {
					rb.velocity = Vector2.zero;
					rb.isKinematic = false;
				});
			Sequence myS = DOTween.Sequence ();
			myS.SetDelay (((autoRestartTime*2)+0.2f));
			myS.OnComplete (() => {
				isMultiplayerDown = false;
				isFlipDisabled = false;
				current_Car_Trigger.bc.enabled = true;
			});
			localTransform.DOMove (new Vector2 (0f, 15f), autoRestartTime).SetRelative ().OnComplete (() => {
				rb.isKinematic = true;
				rb.velocity = Vector2.zero;
				current_Car_Trigger.OnStuck_Reset ();
			});
		} 
		else 
		{
			// A vehicle is turned upright and raised 5 units only when its angle is between 120
			// and 250 degrees. Otherwise only the trigger collider is restored.
			if(local_Rotation>120f&&local_Rotation<250f)
			{
				localTransform.DORotate (Vector3.zero, autoRestartTime, RotateMode.Fast).OnStart(()=>{
					rb.isKinematic = true;
				}).OnComplete (() => {
					rb.isKinematic = false;
					current_Car_Trigger.bc.isTrigger = true;
				}).SetDelay (autoRestartTime);
				localTransform.DOMove (new Vector2 (0f, 5f), autoRestartTime).SetRelative ();
			}
			else
			{
				current_Car_Trigger.bc.isTrigger = true;
			}
		}
	}

	/// <summary>
	/// Same recovery as AutoRestart, used in multiplayer: the runner is lifted 10 units and the
	/// collider comes back after a 0.25 s margin instead of 0.2.
	/// </summary>
	void AutoRestart_Multiplayer()
	{
		smokeParticle_Black.gameObject.SetActive (false);
		isAutoRestarted = true;
		rb.velocity = Vector2.zero;
		if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON)
		{
			isFlipDisabled = true;
			current_Car_Trigger.bc.enabled = false;
			localTransform.DORotate (Vector3.zero, autoRestartTime, RotateMode.Fast).OnStart(()=>{
				rb.isKinematic = true;}).SetDelay(autoRestartTime).OnComplete (() => {
					rb.velocity = Vector2.zero;
					rb.isKinematic = false;
				});
			Sequence myS = DOTween.Sequence ();
			myS.SetDelay (((autoRestartTime*2)+0.25f));
			myS.OnComplete (() => {
				isMultiplayerDown = false;
				isFlipDisabled = false;
				current_Car_Trigger.bc.enabled = true;
			});
			localTransform.DOMove (new Vector2 (0f, 10f), autoRestartTime).SetRelative ().OnComplete (() => {
				rb.isKinematic = true;
				rb.velocity = Vector2.zero;
				current_Car_Trigger.OnStuck_Reset ();
			});
		} 
		else 
		{
			if(local_Rotation>120f&&local_Rotation<250f)
			{
				localTransform.DORotate (Vector3.zero, autoRestartTime, RotateMode.Fast).OnStart(()=>{
					rb.isKinematic = true;
				}).OnComplete (() => {
					rb.isKinematic = false;
					current_Car_Trigger.bc.isTrigger = true;
				}).SetDelay (autoRestartTime);
				localTransform.DOMove (new Vector2 (0f, 5f), autoRestartTime).SetRelative ();
			}
			else
			{
				current_Car_Trigger.bc.isTrigger = true;
			}
		}
	}

	void TouchDetectClicked()
	{
	}

	/// <summary>
	/// Refreshes the labels and bars. The fuel percent is truncated, so 119.9 of 120 shows 99%.
	/// </summary>
	public void UpdateGUI()
	{
		if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
		{
			Doozy_Manager.instance.mainMenu.lbl_score.text = Game_Manager.CurrentScore.ToString () + "m";
			Doozy_Manager.instance.mainMenu.lbl_bestscore.text = "best " + Game_Manager.HighScore.ToString () + "m";
		}
		Doozy_Manager.instance.mainMenu.progress_fuel.fillAmount = currentFuel / TotalFuel;
		Doozy_Manager.instance.mainMenu.progress_energy.fillAmount = currentFuel / TotalFuel;
		int fuelPercent = (int)(currentFuel / TotalFuel * 100f);
		Doozy_Manager.instance.mainMenu.lbl_fuelAmount.text = fuelPercent.ToString () + "%";
		Doozy_Manager.instance.mainMenu.progress_level.fillAmount = levelPercentage;
	}

	void FixedUpdate()
	{
        // Wheel.speed is a shared static, so this car's speed drives every Wheel that reads it.
        Wheel.speed = this.rb.velocity.magnitude;
        customDeltaTime = 0.013f;
		
		local_Rotation = localTransform.localRotation.eulerAngles.z;
		// Unity reports z in 0..360. Angles from 180 upward are shifted by -360 so that tilt
		// around upright stays small.
		if(local_Rotation<=360f && local_Rotation>=180f)
		{
			local_Normalize_Rotation = local_Rotation - 360f;
		}
		else
		{
			local_Normalize_Rotation = local_Rotation;
		}
		
      	// Grounded, the speedometer shows total speed; in the air it shows horizontal speed only.
      	if (this.isGrounded)
     	{
        	_speedoMeter.currentSpeed = rb.velocity.magnitude;
		}
		else
		{
			_speedoMeter.currentSpeed = rb.velocity.x;
		}
		
		// Below -2 horizontal speed the run animation gets a negative speed.
		if (rb.velocity.x > -2f)
        {
        	this.personAnim.SetRunSpeed(!isMultiplayerDown ?  rb.velocity.magnitude : 0f);
        }
        else
        {
        	this.personAnim.SetRunSpeed(!isMultiplayerDown ? -rb.velocity.magnitude : 0f);
        }

        this._speedoMeter.UpdateSpeed();
		
		// Everything below runs only during active play; the speedometer and animation above also
		// update in menus.
		if(!GameData.isStarted)
			return;
		
		if(isMultiplayerDown)
			return;

		if(this._gameState != GAMESTATE.GAMEPLAY)
			return;

		currentVelocity = this.rb.velocity.magnitude;
		
		if(isEmptyFuelStage)
		{
			// Out of fuel, the run ends when more than 40 of the target remains or speed drops
			// under 20. With 30 left and speed 25 the player keeps coasting.
			if(Inventory_Manager.instance.nextLevelCoinTarget-levelDistance > 40f || currentVelocity < 20f)
			{
				isEmptyFuelStage = false;
				StartCoroutine (this.GameOver ());
			}
			return;
		}
		if (this.isGrounded)
		{
			// First grounded step after air: spin is stopped, the combo reset and the air tween
			// completed.
			if(!isStartedGround)
			{
				if(isFlipBonusDone)
				{
					isFlipBonusDone = false;
				}
				rb.angularVelocity = 0f;
				personAnim.onGroundLand ();
				ChallengeManager.instance.Reset_Flip_Combo();
				isStartedGround = true;
				_angularVelocityTween.Kill (true);
				if(Time.time - startAirTime > 1f)
				{
					HoverBoards.instance.MakeBounce();
					if(gDetector_isFront)
					{
						// A forward impulse on landing is applied only if the front detector
						// already touches.
						rb.AddRelativeForce (this.localForceDirection * final_Speed * customDeltaTime *100f, ForceMode2D.Impulse);
					}
					// Both detectors are checked again after PERFECT_CHECKTIME, so a brief
					// one-wheel touch does not count as perfect.
					DOTween.Sequence ().SetDelay (XML_CONSTANTS.instance.VARIABLE.PERFECT_CHECKTIME).SetAutoKill (true).Play ().OnComplete (() => {
						if(this.gDetector_isFront && this.gDetector_isBack)
						{
							StartCoroutine (CheckPefectLanding ());
						}
					});
				}
			}
			isStartedAir = false;
			if(Doozy_Manager.isTouchDetectPressed)
			{
				if(!lastFramePressed)
				{
					HoverBoards.instance.MakeSqueeze_Normal ();
				}
				if(!this.smokeParticle.isPlaying)
				{
					this.smokeParticle.Play();
				}
				// Thrust stops once speed reaches SPEED_LIMIT_VELOCITY, but fuel still drains
				// while the touch is held.
				if(currentVelocity < XML_CONSTANTS.instance.VARIABLE.SPEED_LIMIT_VELOCITY)
				{
					rb.AddRelativeForce (this.localForceDirection * final_Speed * customDeltaTime * 3f*100f, ForceMode2D.Force);
				}
				// fixedDeltaTime/0.01 keeps the drain per second constant: 0.03 per 0.01 s is 3
				// per second times FUEL_DECREASE_FACTOR.
				this.currentFuel -= 0.03f*XML_CONSTANTS.instance.VARIABLE.FUEL_DECREASE_FACTOR*(Time.fixedDeltaTime/0.01f);
			}
			else
			{
				if(lastFramePressed)
				{
					HoverBoards.instance.MakeAntiSqueeze_Normal ();
				}
				if(this.smokeParticle.isPlaying)
				{
					this.smokeParticle.Stop ();
				}
			}
			// A constant negative torque is applied on the ground, whether or not a touch is held.
			this.rb.AddTorque(-XML_CONSTANTS.instance.VARIABLE.SPEED_FLIP_SPEED * customDeltaTime * 50f,ForceMode2D.Force);
		} 
		else 
		{
			isStartedGround = false;
			if(!this.isStartedAir)
			{
				flipCount = 0;
				startAirTime = Time.time;
				// The baseline sits 150 degrees behind take-off, so the first flip counts after
				// 210 degrees of rotation and each later flip after another 360.
				startAirRotation = rb.rotation - 150f;
				if(!Tutorial_Manager.instance.isTutorialDone)
				{
					if(Inventory_Manager.currentLevel!=1)
					{
						Tutorial_Manager.instance.finish_Tutorial ();
					}
					else
					{
						CancelInvoke ("Tutorial_Spin_Test");
						Invoke ("Tutorial_Spin_Test",0.25f);
					}
				}
				this.personAnim.SetMidAir ();
				this.isStartedAir = true;
			}
			if(isStartedAir)
			{
				differenceRotation = rb.rotation - startAirRotation;
				// Only one flip is counted per step; the baseline then moves forward by 360.
				if(differenceRotation >= 360f)
				{
					StartCoroutine (SuccessfullFlip ());
					startAirRotation += 360f;
				}
			}
			if(Doozy_Manager.isTouchDetectPressed)
			{
				if(!lastFramePressed)
				{
					HoverBoards.instance.MakeSqueeze_Normal ();
				}
				isStartedAir_FirstAuto = false;
				if(!this.isStartedAir_FirstTouch)
				{
					_angularVelocityTween.Kill (true);
					isStartedAir_FirstTouch = true;
					HoverBoards.instance.MakeSqueeze ();
				}
				// Torque on touch waits 0.2 s after take-off, and fuel drains from the first
				// airborne step.
				if(Time.time - startAirTime > 0.2f)
				{
					this.rb.AddTorque(XML_CONSTANTS.instance.VARIABLE.SPEED_FLIP_SPEED * customDeltaTime * 100f,ForceMode2D.Force);
				}
				this.currentFuel -= 0.03f*XML_CONSTANTS.instance.VARIABLE.FUEL_DECREASE_FACTOR*(Time.fixedDeltaTime/0.01f);
			}
			else
			{
				if(lastFramePressed)
				{
					HoverBoards.instance.MakeAntiSqueeze_Normal ();
				}
				isStartedAir_FirstTouch = false;
				if(!this.isStartedAir_FirstAuto)
				{
					HoverBoards.instance.MakeAntiSqueeze ();
					isStartedAir_FirstAuto = true;
					// On release, angular velocity, capped at 350, eases linearly to zero over
					// ZERO_ANGULAR_TIME.
					_angularVelocityTween = DOTween.To(x=> rb.angularVelocity = x, Mathf.Min(rb.angularVelocity,350f), 0f, XML_CONSTANTS.instance.VARIABLE.ZERO_ANGULAR_TIME)
						.SetEase(Ease.Linear);
				}
				this.AutoAir_Rotate ();
			}
		}
		// Saved last so the next step can detect the start or end of a press.
		lastFramePressed = Doozy_Manager.isTouchDetectPressed;
	}

	/// <summary>
	/// Per-frame audio pitch, distance and progress tracking, end conditions and menu start.
	/// </summary>
	private void Update()
	{
		if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON)
		{
			if(GameData.isStarted)
			{
				if(isGrounded)
				{
					if (this.currentVelocity < 3f)
					{
						footStepAudioSource.volume = 0f;
					} 
					else 
					{
						footStepAudioSource.volume = 1f;
					}
					// Footstep pitch follows speed: at speed 50 with multiplier 1 it is 1.2, then
					// clamped to 0.2..3.
					Car.currentPitch = rb.velocity.magnitude*0.024f*this.footStepPitchMultiplier;
				} 
				else
				{
					footStepAudioSource.volume = Mathf.Lerp(footStepAudioSource.volume , 0f, Time.deltaTime * 5f);
				}
				currentPitch = Mathf.Clamp (currentPitch, 0.2f, 3f);
				footStepAudioSource.pitch = currentPitch;
			}
		}
		else
		{
			// Engine pitch rises 0.8 per second while thrusting. It falls 1.05 per second in the
			// air and 1.75 otherwise, before the pitchIncreaseFactor, clamped to 0.45..3.5.
			if(GameData.isStarted && Doozy_Manager.isTouchDetectPressed && isGrounded)
			{
				currentPitch += Time.deltaTime*0.8f*pitchIncreaseFactor;
			}
			else if(GameData.isStarted && isStartedAir)
			{
				currentPitch -= Time.deltaTime*0.7f*pitchIncreaseFactor*1.5f;
			}
			else
			{
				currentPitch -= Time.deltaTime*0.7f*pitchIncreaseFactor*2.5f;
			}
			currentPitch = Mathf.Clamp (currentPitch, 0.45f, 3.5f);
			carAudioSource.pitch = currentPitch;
		}
        if (GameData.isStarted)
        {
			CurrentDistance =  Mathf.Max((this.localTransform.localPosition.x - StartDistance)*0.1f, CurrentDistance);
			levelDistance = CurrentDistance - lastLevelDistance;
			Game_Manager.CurrentScore =  (int)CurrentDistance;
			// With a target of 200 and 150 covered this gives 0.75; the value is capped at 1.
			levelPercentage = levelDistance/Inventory_Manager.instance.nextLevelCoinTarget;
			levelPercentage = Mathf.Min(levelPercentage, 1f);
			infoPlayer.player_Distance = levelDistance;
			ChallengeManager.instance.UpdateDistance (CurrentDistance);
			Game_Manager.instance.SaveHighScore ();
			if(!Tutorial_Manager.instance.isTutorialDone)
			{
				if(Doozy_Manager.isTouchDetectPressed)
				{
					if(Tutorial_Manager.instance.isTutorialActive)
					{
						Tutorial_Manager.instance.isTutorialActive = false;
						Tutorial_Finish();
					}
				}
			}
			if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
			{
				if(Game_Manager.isHighScoreReached)
				{
					Make_HighScore_Efects();
				}
			}
			// Single player can re-enter this after each finished level. In multiplayer
			// isLevelFinished blocks repeats.
			if(levelPercentage >= 1f && !isLevelFinished)
			{
				levelPercentage = 1f;
				StartCoroutine (LevelFinished ());
				single_LevelFinishedCount++;
				if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
				{
					isLevelFinished = true;
				}
			}
			if(currentFuel <= 0f)
			{
				// The gameOverType check makes the sound and haptic play only once when fuel runs
				// out.
				if(gameOverType != GameOverType.FUEL)
				{
					gameOverType = GameOverType.FUEL;
					AudioManager.instance.PlayOneShot (AudioManager.instance.clip_Fuel_Gameover);
					CustomHaptic.instance.Trigger_Error ();
					this.isEmptyFuelStage = true;
				}
			}
			if(currentFuel < LowFuel && !isLowFuelDone)
			{
				Doozy_Manager.instance.DG_Animation.fuel_Alpha.DOPlay();
				Doozy_Manager.instance.mainMenu.rd_Lowfuel.gameObject.SetActive (true);
				isLowFuelDone = true;
			}
            UpdateGUI();
        }
		// Touch in the menu moves the state to GAMEPLAY and starts the countdown; FixedUpdate
		// still waits for GameData.isStarted.
		if(this._gameState == GAMESTATE.MAINMENU && Doozy_Manager.isTouchDetectPressed)
        {
			this._gameState = GAMESTATE.GAMEPLAY;
			if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
			{
				HideMenu_UI ();
				ChallengeManager.instance.StartGame ();
				Countdown_Timer.instance.StartInitial_Timer ();
				this.personAnim.onRaceReady ();
				if(!Tutorial_Manager.instance.isTutorialDone)
				{
					Tutorial_Manager.instance.hide_speedup_text ();
				}
			}
			else
			{
				HideMenu_UI ();
				ChallengeManager.instance.StartGame ();
				Countdown_Timer.instance.StartInitial_Timer_SinglePlayer(true);
				this.personAnim.onRaceReady ();
				if(!Tutorial_Manager.instance.isTutorialDone)
				{
					Tutorial_Manager.instance.hide_speedup_text ();
				}
			}
        }
    }

	/// <summary>
	/// Runs after Update so the follower takes the car's final position for the frame.
	/// </summary>
	private void LateUpdate()
    {
        carFollower.position = localTransform.position;
    }

	void AutoAir_Rotate()
	{
		// In the air without touch, torque pulls toward upright only once the tilt exceeds 10
		// degrees.
		if(Mathf.Abs(local_Normalize_Rotation)>10f)
		{
			this.rb.AddTorque(-XML_CONSTANTS.instance.VARIABLE.SPEED_FLIP_SPEED * customDeltaTime * 7f,ForceMode2D.Force);
		}
	}

	void AutoHideFlipBonus()
	{
		Doozy_Manager.instance.DG_Animation.flipBonus_Alpha.DOPlayBackwards();
	}

	void AutoHidePerfectBonus()
	{
		Doozy_Manager.instance.DG_Animation.perfectBonus_Alpha.DOPlayBackwards();
	}

	void DisableCoinState()
	{
		isCoinState = false;
		collectCoinCount = 0f;
	}

	/// <summary>
	/// Runs after a delayed landing check. Fuel, combo and effects are granted only if both
	/// detectors touch and at least one flip was made in that jump; otherwise the combo resets.
	/// </summary>
	IEnumerator CheckPefectLanding()
	{
		if (!GameData.isStarted || this.isFlipDisabled || this.isMultiplayerDown) {
			yield break;
		}
		//Perfect bonus 
		if (this.gDetector_isFront && this.gDetector_isBack && Car.flipCount > 0) {
			if(Time.time - perfectTime > 3.5f)
			{
				Car.perfectCount = 0;
			}
			ChallengeManager.instance.Increase_PerfectLand (1);
			perfectTime = Time.time;
			Car.perfectCount++;
			currentFuel = Mathf.Min(currentFuel+PerfecFlipFuel, TotalFuel);
			Doozy_Manager.instance.mainMenu.lbl_fuelAmount.transform.parent.transform.DOScale (new Vector3 (0.75f, 0.75f, 0.75f), 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.Flash);
			CancelInvoke("AutoHidePerfectBonus");
			Invoke ("AutoHidePerfectBonus", 2f);
			
			// Pitch climbs by 0.2 per combo step: the third perfect in a row plays at 1.4.
			this.perfectAudioSource.pitch = 1f + ((Car.perfectCount - 1) * 0.2f);
			this.perfectAudioSource.Play();
			yield return new WaitForEndOfFrame ();
			Doozy_Manager.instance.DG_Animation.perfectBonus_Alpha.DORestart (false);
			Doozy_Manager.instance.DG_Animation.perfectBonus_Move.DORestart (false);
			CustomHaptic.instance.Trigger_Medium ();
			yield return new WaitForEndOfFrame ();
			Doozy_Manager.instance.DoFlash (Color.white, 0.2f, 0.5f);
		} else {
			Car.perfectCount = 0;
		}
		yield return 0;
	}
    
    /// <summary>
    /// Rewards one counted flip: it raises the counters, plays effects and a pitch-stepped sound,
    /// then adds flipCoins to the wallet and the earned amount.
    /// </summary>
    private IEnumerator SuccessfullFlip()
    {
		if(this.isFlipDisabled)
		{
			yield break;
		}

		float flipCoins = final_Flip_Coin;
		if (Booster_Manager.instance.boosters [0].isTicking) {
			flipCoins = final_Flip_Coin * 2f;
		}

        Car.flipCount++;
		ChallengeManager.instance.Increase_Flip (1);
		ChallengeManager.instance.Increase_Flip_Combo(1);
		Doozy_Manager.instance.DG_Animation.flipBonus_Alpha.DORestart(false);
		Doozy_Manager.instance.DG_Animation.flipBonus_Move.DORestart(false);
		CancelInvoke("AutoHideFlipBonus");
		Invoke ("AutoHideFlipBonus", 1f);
		
		GameObject obj = Instantiate (flip_Effect);
		GameObject obj_Confetti = Instantiate (flip_confetti);
		obj_Confetti.transform.position = transform.position;
		obj.transform.position = transform.position;
		obj.transform.parent = flipEffectParent.transform;
		obj.transform.localPosition = Vector3.zero;
		// flipCount resets at take-off, so the third flip in one jump plays at pitch 1.3.
		this.flipAudioSource.pitch = 1f + ((Car.flipCount - 1) * 0.15f);
		this.flipAudioSource.Play();
		CustomHaptic.instance.Trigger_Light ();
		// The label shows flipCount times flipCoins; with 5 coins per flip, the third flip shows
		// +15.
		Doozy_Manager.instance.HUD_notification.lbl_Coin_amount.text = "+"+RDGlobal.FormatNumber_Without_Decimal_Zero(Car.flipCount*flipCoins)+"<sprite=0>";
		yield return new WaitForEndOfFrame();
		Doozy_Manager.instance.mainMenu.lbl_coinCount.transform.DOScale (new Vector3 (0.85f, 0.85f, 0.85f), 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.Flash);
		yield return new WaitForEndOfFrame();
		if(XML_CONSTANTS.instance.VARIABLE.COIN_BEIZER_ENABLED == true)
		{
            flipBezier.transform.position = transform.position+new Vector3(0f,0f,-4f);
			flipBezier.Spwan_Particles();
		}
		yield return new WaitForEndOfFrame();
		Inventory_Manager.instance.CoinUpdate(flipCoins);
		Coin_Earn_Manager.instance.amount += flipCoins;
		yield return null;
    }

	/// <summary>
	/// The impulse equals boostDirection times final_Speed times 2, along the unit direction
	/// computed on entry.
	/// </summary>
	void ApplyBoostPadForce()
	{
		CustomHaptic.instance.Trigger_Heavy ();
		boostPadEffect.Play ();
		AudioManager.instance.PlayOneShot (AudioManager.instance.clip_Boost);
		rb.AddForce(boostDirection*final_Speed * 0.01f * 200f*1f, ForceMode2D.Impulse);
	}

	/// <summary>
	/// Plays the new-best effect once per run. Twenty yoyo loops of 0.2 s blink the label for 4 s.
	/// </summary>
	void Make_HighScore_Efects()
	{
		if(is_highScoreEffect_done)
		{
			return;
		}
		Doozy_Manager.instance.mainMenu.lbl_bestscore.gameObject.SetActive (true);
		Doozy_Manager.instance.mainMenu.lbl_score.gameObject.SetActive(false);
		AudioManager.instance.PlayOneShot (AudioManager.instance.clip_NewHighScore);
		Doozy_Manager.instance.mainMenu.lbl_bestscore.DOFade (0.1f, 0.2f).SetLoops (20, LoopType.Yoyo);
		is_highScoreEffect_done = true;
	}
	

	/// <summary>
	/// Acts only if the trigger still reports upside down. Single player ends the run; multiplayer
	/// schedules an auto-restart and a runner is held down until then.
	/// </summary>
	void CheckUpSideDown()
	{
		if(current_Car_Trigger.isUpSideDown && GameData.isStarted)
		{
			stuckParticle.gameObject.SetActive (true);
			stuckParticle.Play ();
			smokeParticle_Black.gameObject.SetActive (true);
			AudioManager.instance.PlayOneShot (AudioManager.instance.clip_Flipped_Gameover);
			CustomHaptic.instance.Trigger_Heavy ();
			if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.SINGLE_PLAYER)
			{
				StartCoroutine (GameOver());
				gameOverType = GameOverType.FLIP;
				if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON)
				{
					isMultiplayerDown = true;
					rb.velocity = Vector2.zero;
					current_Car_Trigger.OnStuck_Start ();
				}
			}
			else if(Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
			{
				if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON)
				{
					rb.velocity = Vector2.zero;
					current_Car_Trigger.OnStuck_Start ();
					isMultiplayerDown = true;
				}
				// Cancelling first keeps repeated contacts from stacking several restarts.
				CancelInvoke ("AutoRestart_Multiplayer");
				if(Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON)
				{
					Invoke ("AutoRestart_Multiplayer", 1.3f);
				}
				else
				{
					Invoke ("AutoRestart_Multiplayer", 0.8f);
				}
			}
		}
	}

    public void OnTriggerEnter2D(Collider2D other)
    {
		if (other.gameObject.CompareTag ("Base") && GameData.isStarted) {
			if (Characters_cls.instance.current_Ch_Item.char_type == Character_Item.CHARTYPE.PERSON) {
				if (!isMultiplayerDown) {
					CheckUpSideDown ();
				}
			} else {
				// Vehicles are checked after FLIP_WINDOW_TIME, so the upside-down state is judged
				// at that later moment rather than at contact.
				Invoke ("CheckUpSideDown", XML_CONSTANTS.instance.VARIABLE.FLIP_WINDOW_TIME);
			}
		}
		
		if(other.gameObject.CompareTag("FireRing") && GameData.isStarted)
		{
			other.gameObject.GetComponent<FireRing> ().FadeAway ();
		}

		if (other.gameObject.CompareTag ("Coin") && GameData.isStarted) {
			other.gameObject.SetActive (false);
			Coin_Collect ();
		}

		if(other.gameObject.CompareTag("BoostPad") && GameData.isStarted)
		{
			// The direction comes from the pad's z angle. At 30 degrees, (1.732, 0.577) normalises
			// to about (0.949, 0.316).
			boostDirection = new Vector3 (1f / Mathf.Tan (Mathf.Deg2Rad * (other.gameObject.transform.rotation.eulerAngles.z)), Mathf.Tan (Mathf.Deg2Rad * (other.gameObject.transform.rotation.eulerAngles.z)),0f);
			boostDirection.Normalize ();
			ApplyBoostPadForce ();
		}
    }

	/// <summary>
	/// Adds one coin to the wallet and counters per pickup, with a pitch that climbs through the
	/// chain.
	/// </summary>
	void Coin_Collect()
	{
		if(Time.time - coinTime > 3.5f)
		{
			Car.coinPerfectCount = 0;
		}
		ChallengeManager.instance.UpdateCoins (1);
		GameObject obj = Instantiate (coinParticle);
		CustomHaptic.instance.Trigger_Medium ();
		Inventory_Manager.instance.CoinUpdate (1f);
		Coin_Earn_Manager.instance.amount += 1f;
		obj.transform.position = transform.position;
		coinTime = Time.time;
		Car.coinPerfectCount++;
		// The pitch steps by 0.09 per coin in a chain: the fifth coin plays at 1.26.
		coinAudioSource.pitch = 0.9f + ((Car.coinPerfectCount - 1) * 0.09f);
		coinAudioSource.Play ();
		
		// The label total grows by final_Flip_Coin per coin, while the wallet gains 1.
		collectCoinCount += final_Flip_Coin;
		
		if(!isCoinState)
		{
			Doozy_Manager.instance.DG_Animation.flipBonus_Alpha.DORestart(false);
			Doozy_Manager.instance.DG_Animation.flipBonus_Move.DORestart(false);
			CancelInvoke("AutoHideFlipBonus");
			Invoke("AutoHideFlipBonus", 1f);
		}
		isCoinState = true;
		
		Doozy_Manager.instance.HUD_notification.lbl_Coin_amount.text = "+" + RDGlobal.FormatNumber_Without_Decimal_Zero(1f * collectCoinCount)+"<sprite=0>";
		Doozy_Manager.instance.mainMenu.lbl_coinCount.transform.DOScale (new Vector3 (0.85f, 0.85f, 0.85f), 0.3f).SetLoops (2, LoopType.Yoyo).SetEase (Ease.Flash);	
		// Each new coin pushes the end of the chain another 0.65 s forward.
		CancelInvoke("DisableCoinState");
		Invoke("DisableCoinState", 0.65f);
	}
}
