// The game's scene as the .unity file would hold it: every object, component and inspector value
// that the scripts look up, with blank placeholders for the art. Built once, then loaded.
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using Dreamteck.Splines;
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene graph in code and fills in every inspector field by assignment. Build
/// runs in one pass: managers, UI, track parts, the ground, cities, the player car and camera, AI
/// cars, the shop, gifts and challenges. The small helpers each create one named object under a
/// parent and set up one component. Static fields hand the built objects to Ground and Hud. Order
/// inside Build matters: BuildPlayer fills playerModels before the shop reads it, the shop loop
/// fills shopItems before the gifts index it, and Build must run before Ground.Setup reads car,
/// aiCars and baseGround.
/// </summary>
public static class Scene
{
	public static Transform ui;
	public static Car car;
	public static Car_AI[] aiCars;
	public static GameObject baseGround;
	public static readonly List<GameObject> shopItems = new List<GameObject>();
	static readonly List<GameObject> playerModels = new List<GameObject>();

	static GameObject Go(string name, Transform parent = null, bool active = true)
	{
		var g = new GameObject(name);
		// Passing false to SetParent keeps the new object's local transform, so positions set
		// afterwards are relative to the parent; with no parent the object is a scene root.
		if (parent != null) g.transform.SetParent(parent, false);
		if (!active) g.SetActive(false);
		return g;
	}

	/// <summary>
	/// Each call makes a fresh object holding the one component and returns that component, not the
	/// object.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component, new() { return Go(name, parent).AddComponent<T>(); }

	static TextMeshProUGUI Label(string name, Transform parent, string text = "") { var l = Add<TextMeshProUGUI>(name, parent); l.text = text; return l; }

	/// <summary>
	/// Filled is the image type that Hud reports as a bar with its fill amount.
	/// </summary>
	static Image Bar(string name, Transform parent) { var b = Add<Image>(name, parent); b.type = Image.Type.Filled; return b; }

	/// <summary>
	/// The click delegate is bound here, so a lambda must read its target at click time if that
	/// target is created later.
	/// </summary>
	static Button Btn(string name, Transform parent, UnityAction click)
	{
		var b = Add<Button>(name, parent);
		b.onClick.AddListener(click);
		return b;
	}

	/// <summary>
	/// The "Panel" tag is what makes Hud list the object as a panel.
	/// </summary>
	static GameObject Panel(string name, Transform parent, bool active = true)
	{
		GameObject p = Go(name, parent, active);
		p.tag = "Panel";
		return p;
	}

	/// <summary>
	/// Both end values are always set; callers pass zero for the float on moves and Vector3.zero
	/// for the vector on fades.
	/// </summary>
	static DOTweenAnimation Anim(string name, Transform parent, Component target, DOTweenAnimationType type, float endFloat, Vector3 endV3, float duration)
	{
		var a = Add<DOTweenAnimation>(name, parent);
		a.target = target;
		a.animationType = type;
		a.endValueFloat = endFloat;
		a.endValueV3 = endV3;
		a.duration = duration;
		return a;
	}

	/// <summary>
	/// The property names passed here include "_OverallBrightNess", which Hud reads from the shop
	/// previews.
	/// </summary>
	static Material Mat(string name, params string[] props) { return new Material(props) { name = name }; }

	static MeshRenderer Mesh(string name, Transform parent, Material m)
	{
		var r = Add<MeshRenderer>(name, parent);
		r.sharedMaterial = m;
		return r;
	}

	// Vehicle types and path looks of the characters, by index; their unlock rules come from the XML.
	static readonly Character_Item.CHARTYPE[] charTypes =
	{
		Character_Item.CHARTYPE.CAR, Character_Item.CHARTYPE.CAR, Character_Item.CHARTYPE.HOVER, Character_Item.CHARTYPE.HOVERCAR,
		Character_Item.CHARTYPE.PERSON, Character_Item.CHARTYPE.ROLLER, Character_Item.CHARTYPE.PERSON, Character_Item.CHARTYPE.CAR,
		Character_Item.CHARTYPE.CAR, Character_Item.CHARTYPE.HOVER
	};

	/// <summary>
	/// Cars and people use the normal path, hover cars the white one.
	/// </summary>
	static Path_Manager.PATHTYPE PathOf(Character_Item.CHARTYPE t)
	{
		switch (t)
		{
			case Character_Item.CHARTYPE.HOVER: return Path_Manager.PATHTYPE.HOVER;
			case Character_Item.CHARTYPE.HOVERCAR: return Path_Manager.PATHTYPE.WHITE;
			case Character_Item.CHARTYPE.ROLLER: return Path_Manager.PATHTYPE.ROLLER;
			default: return Path_Manager.PATHTYPE.NORMAL;
		}
	}

	/// <summary>
	/// The XML file is read whole from xmlPath; lanes and testMode only go to Path_Manager.
	/// </summary>
	public static void Build(string xmlPath, Path_Manager.LANETYPE lanes, bool testMode)
	{
		// The prefab root is inactive, so its children stay out of Hud's screen even though each
		// is active itself.
		GameObject prefabs = Go("Prefabs", null, false);
		GameObject flipEffect = Go("FlipEffect", prefabs.transform);
		flipEffect.AddComponent<ParticleSystem>();
		GameObject confetti = Go("FlipConfetti", prefabs.transform);
		confetti.AddComponent<ParticleSystem>();
		GameObject coinParticle = Go("CoinParticle", prefabs.transform);
		coinParticle.AddComponent<ParticleSystem>();
		GameObject bezierCoin = Go("BezierCoin", prefabs.transform);

		Add<Test_Manager>("Test_Manager");
		Add<Game_Manager>("Game_Manager");
		Add<iCloud_Manager>("iCloud_Manager");
		var xml = Add<XML_CONSTANTS>("XML_CONSTANTS");
		xml.xmlFile = new TextAsset(File.ReadAllText(xmlPath));
		Add<Custom_Advertisment>("Ads");

		var audio = Add<AudioManager>("AudioManager");
		audio.source = audio.gameObject.AddComponent<AudioSource>();
		// Each public AudioClip field on AudioManager gets a clip named after the field, so adding
		// such a field needs no change here.
		foreach (var f in typeof(AudioManager).GetFields())
			if (f.FieldType == typeof(AudioClip)) f.SetValue(audio, new AudioClip(f.Name));

		// ---------- UI ----------
		ui = Go("UI").transform;
		// This Canvas is the one Hud's Shown checks when it walks up from the UI objects.
		ui.gameObject.AddComponent<Canvas>();
		var doozy = ui.gameObject.AddComponent<Doozy_Manager>();
		doozy.touch_Detector = Add<UIButton>("touch_Detector", ui);
		doozy.startGameTrigger = Add<UIButton>("startGameTrigger", ui);
		doozy.gameOverTrigger = Add<UIButton>("gameOverTrigger", ui);
		var mm = doozy.mainMenu = new Doozy_Manager.MAINMENU();
		Transform top = Go("TopBar", ui).transform;
		mm.lbl_coinCount = Label("lbl_coinCount", top);
		mm.lbl_currentLevel = Label("lbl_currentLevel", top);
		mm.lbl_destLevel = Label("lbl_destLevel", top);
		mm.progress_level = Bar("progress_level", top);
		mm.lbl_score = Label("lbl_score", top);
		// The score label starts hidden; only the best score shows in the top bar.
		mm.lbl_score.gameObject.SetActive(false);
		mm.lbl_bestscore = Label("lbl_bestscore", top);
		Transform fuelGroup = Go("FuelGroup", top).transform;
		mm.lbl_fuelAmount = Label("lbl_fuelAmount", fuelGroup);
		mm.progress_fuel = Bar("progress_fuel", fuelGroup);
		mm.progress_energy = Bar("progress_energy", fuelGroup);
		var fuelToggle = fuelGroup.gameObject.AddComponent<FuelToggle>();
		fuelToggle.fuelBar = mm.progress_fuel.gameObject;
		fuelToggle.energyBar = mm.progress_energy.gameObject;

		GameObject menu = doozy.view_MainMenu = Go("view_MainMenu", ui);
		GameObject hud = doozy.view_GamePlay = Go("view_GamePlay", ui);
		mm.rd_UpgradeTutorial = Add<RD_Events>("rd_UpgradeTutorial", menu.transform);
		Label("lbl_UpgradeHint", mm.rd_UpgradeTutorial.transform, "UPGRADE!");
		// Hidden after its hint label is added, so the label is out of view until the event object
		// is shown.
		mm.rd_UpgradeTutorial.gameObject.SetActive(false);
		mm.rd_Lowfuel = Add<RD_Events>("rd_Lowfuel", hud.transform);
		mm.rd_Lowfuel.gameObject.SetActive(false);
		mm.rd_LevelComplete = Add<RD_Events>("rd_LevelComplete", hud.transform);
		mm.lbl_levelComplete = Label("lbl_levelComplete", mm.rd_LevelComplete.transform);
		mm.rd_LevelComplete.autoHideTime = 2f;
		mm.rd_LevelComplete.gameObject.SetActive(false);
		doozy.cameras = new Doozy_Manager.CAMERAS();
		doozy.HUD_notification = new Doozy_Manager.HUD_NOTIFICATION();
		doozy.HUD_notification.lbl_Coin_amount = Label("lbl_Coin_amount", hud.transform);
		// Zero alpha makes Hud print the label as faded until its tweens run.
		doozy.HUD_notification.lbl_Coin_amount.alpha = 0f;
		TextMeshProUGUI perfect = Label("lbl_Perfect", hud.transform, "PERFECT!");
		perfect.alpha = 0f;
		doozy.DG_Animation = new Doozy_Manager.DG_ANIMATION
		{
			fuel_Alpha = Anim("fuel_Alpha", hud.transform, mm.lbl_fuelAmount, DOTweenAnimationType.Fade, 0.3f, Vector3.zero, 0.3f),
			flipBonus_Alpha = Anim("flipBonus_Alpha", hud.transform, doozy.HUD_notification.lbl_Coin_amount, DOTweenAnimationType.Fade, 1f, Vector3.zero, 0.2f),
			flipBonus_Move = Anim("flipBonus_Move", hud.transform, doozy.HUD_notification.lbl_Coin_amount, DOTweenAnimationType.LocalMove, 0f, new Vector3(0, 60, 0), 0.4f),
			perfectBonus_Alpha = Anim("perfectBonus_Alpha", hud.transform, perfect, DOTweenAnimationType.Fade, 1f, Vector3.zero, 0.2f),
		};
		// Set after the initializer because it takes its target from perfectBonus_Alpha, which
		// only exists once the initializer has run.
		doozy.DG_Animation.perfectBonus_Move = Anim("perfectBonus_Move", hud.transform, doozy.DG_Animation.perfectBonus_Alpha.target, DOTweenAnimationType.LocalMove, 0f, new Vector3(0, 40, 0), 0.4f);
		// Loops of -1 repeat without end, and Yoyo plays each loop back and forth, so the fuel
		// label keeps pulsing.
		doozy.DG_Animation.fuel_Alpha.loops = -1;
		doozy.DG_Animation.fuel_Alpha.loopType = LoopType.Yoyo;
		doozy.effects = new Doozy_Manager.EFFECTS { gift_Par = Add<ParticleSystem>("gift_Par", ui) };
		doozy.fadeImage = Add<Image>("Fade", ui);
		// Both overlays are tagged so Hud prints their colour once they are shown.
		doozy.fadeImage.tag = "Overlay";
		doozy.fadeImage.gameObject.SetActive(false);
		doozy.flashImage = Add<Image>("Flash", ui);
		doozy.flashImage.tag = "Overlay";
		doozy.flashImage.gameObject.SetActive(false);

		var countdown = hud.AddComponent<Countdown_Timer>();
		countdown.lbl_countdown = Label("lbl_countdown", hud.transform);
		var speedo = Add<SpeedoMeter>("SpeedoMeter", hud.transform);
		speedo.needle = Go("needle", speedo.transform).transform;
		speedo.lbl_speed = Label("lbl_speed", speedo.transform);
		// This RD_Events is the one handed to ChallengeManager as speedoMeter further down.
		speedo.gameObject.AddComponent<RD_Events>();

		var tutorial = Add<Tutorial_Manager>("Tutorial_Manager", ui);
		tutorial.speedUp_Text = Label("lbl_Tutorial_SpeedUp", ui, "HOLD TO SPEED UP").gameObject;
		tutorial.spin_Text = Label("lbl_Tutorial_Spin", ui, "HOLD IN THE AIR TO FLIP").gameObject;

		// Game over
		var cont = Add<Continue_Manager>("Continue_Manager", ui);
		// Panels start active, so the continue, coin and placement panels are shown until their
		// managers hide them.
		cont.continuePanel = Panel("continuePanel", ui);
		cont.lbl_timer = Label("lbl_continueTimer", cont.continuePanel.transform);
		cont.freeTag = Label("lbl_FreeRevive", cont.continuePanel.transform, "FREE").gameObject;
		Btn("btn_Continue", cont.continuePanel.transform, cont.Continue_Click);
		Btn("btn_NoThanks", cont.continuePanel.transform, cont.NoThanks_Click);
		var earn = Add<Coin_Earn_Manager>("Coin_Earn_Manager", ui);
		earn.coinWindow = Panel("coinWindow", ui);
		earn.lbl_amount = Label("lbl_earnAmount", earn.coinWindow.transform);
		Btn("btn_Collect", earn.coinWindow.transform, earn.Collect_Click);
		// The pivot window is a plain object, not tagged as a panel, so Hud lists only its labels
		// and button.
		earn.pivottWindow = Go("pivottWindow", earn.coinWindow.transform);
		earn.pivott = Go("pivott", earn.pivottWindow.transform).transform;
		earn.lbl_multiplier = Label("lbl_multiplier", earn.pivottWindow.transform);
		Btn("btn_Multiply", earn.pivottWindow.transform, earn.Multiply_Click);
		earn.placementWindow = Panel("placementWindow", ui);
		earn.lbl_placement = Label("lbl_placement", earn.placementWindow.transform);

		// Mode, upgrades, inventory
		var mode = Add<ModeSelector>("ModeSelector", menu.transform);
		mode.soloSelected = Label("lbl_SoloSelected", menu.transform, "SOLO").gameObject;
		mode.onlineSelected = Label("lbl_OnlineSelected", menu.transform, "ONLINE").gameObject;
		Btn("btn_Solo", menu.transform, mode.Solo_Click);
		Btn("btn_Online", menu.transform, mode.Online_Click);

		var inventory = Add<Inventory_Manager>("Inventory_Manager");
		var items = new List<Item>();
		foreach (Item.ITEMTYPE t in new[] { Item.ITEMTYPE.SPEED, Item.ITEMTYPE.FUEL, Item.ITEMTYPE.COIN })
		{
			// Title-cases the enum name: SPEED gives "S" plus "peed", "Speed", which names
			// Item_Speed, lbl_SpeedLevel, lbl_SpeedCost and btn_UpgradeSpeed.
			string n = t.ToString().Substring(0, 1) + t.ToString().Substring(1).ToLower();
			var item = Add<Item>("Item_" + n, menu.transform);
			item.itemType = t;
			item.lbl_level = Label("lbl_" + n + "Level", item.transform);
			item.lbl_cost = Label("lbl_" + n + "Cost", item.transform);
			Btn("btn_Upgrade" + n, item.transform, item.Upgrade_Click);
			items.Add(item);
		}
		inventory.INVENTORY_ITMES = items.ToArray();

		// Boosters
		var boosters = Add<Booster_Manager>("Booster_Manager", ui);
		GameObject boosterPanel = Panel("boosterPanel", menu.transform);
		Label("lbl_boosterOffer", boosterPanel.transform, "2X FLIP COINS");
		// Both buttons pass booster index 0, the only booster in the array below.
		Btn("btn_TakeBooster", boosterPanel.transform, () => boosters.Take_Click(0));
		Btn("btn_NoThanksBooster", boosterPanel.transform, () => boosters.NoThanks_Click(0));
		// One booster of 60 seconds; its offer panel is its other object and its timer label sits
		// in the top bar.
		boosters.boosters = new[] { new Booster_Manager.BOOSTER { time = 60f, otherObjects = new[] { boosterPanel }, lbl_timer = Label("lbl_boosterTimer", top) } };

		// ---------- world ----------
		var themes = Add<ThemeManager>("ThemeManager");
		// One grey material is shared by every part and every lane mesh.
		Material pathMat = Mat("path_grey");
		themes.themes = new[]
		{
			new ThemeManager.THEME { name = "day", fogColor = RDGlobal.HexToColor("9ED8F0FF"), fogEndDistance = 230f },
			new ThemeManager.THEME { name = "dusk", fogColor = RDGlobal.HexToColor("F0A070FF"), fogEndDistance = 200f },
			new ThemeManager.THEME { name = "night", fogColor = RDGlobal.HexToColor("202040FF"), fogEndDistance = 160f },
		};

		var pathManager = Add<Path_Manager>("Path_Manager");
		pathManager.laneType = lanes;
		pathManager.isTestMode = testMode;
		pathManager.startPoint = Go("PathStart", null).transform;
		// The path starts at x -50.
		pathManager.startPoint.position = new Vector3(-50f, 0f, 0f);
		Material white = Mat("path_white");
		var parts = new List<Part>();
		// Six parts, each built the same way by BuildPart with index 0 to 5.
		for (int p = 0; p < 6; p++) parts.Add(BuildPart(p, pathManager, pathMat, white));
		pathManager.parts = parts.ToArray();

		// The ground's BoxCollider2D is the collider Ground sends with every trigger message.
		baseGround = Go("Ground");
		baseGround.tag = "Base";
		baseGround.AddComponent<BoxCollider2D>();

		var cityGen = Add<CityGenerator>("CityGenerator");
		cityGen.citySetup = cityGen.gameObject;
		var cities = new List<City>();
		var setups = new List<CityGenerator.SETUP>();
		// Three setups are made, but only setups 1 and 2 get a City component, so Cities[0]
		// belongs to setup 1; for example c = 2 gives fog end 310 and far distance 500.
		for (int c = 0; c < 3; c++)
		{
			GameObject cityObject = Go(c == 0 ? "City_Blocks" : "City_" + c, cityGen.transform);
			setups.Add(new CityGenerator.SETUP { cityObject = cityObject, fogStartDistance = 25f, fogEndDistance = 230f + 40f * c, cameraFarDistance = 300f + 100f * c, cityType = c == 0 ? CityGenerator.CITYTYPE.BLOCKS : CityGenerator.CITYTYPE.CITY });
			if (c == 0) continue;
			var city = cityObject.AddComponent<City>();
			city.cityPart = new GameObject[3];
			for (int k = 0; k < 3; k++)
			{
				city.cityPart[k] = Go("CityPart_" + c + "_" + k, cityObject.transform);
				// City parts sit at local x 0, 120 and 240, 60 units deep; these are the positions
				// Hud prints.
				city.cityPart[k].transform.localPosition = new Vector3(k * 120f, 0f, 60f);
			}
			cities.Add(city);
		}
		cityGen.Cities = cities.ToArray();
		cityGen.setup = setups.ToArray();
		Add<BuildingGenerator>("BuildingGenerator");

		// ---------- player car ----------
		GameObject follower = Go("CarFollower");
		// BuildPlayer also fills playerModels, which the shop section reads.
		car = BuildPlayer(follower.transform, flipEffect, confetti, coinParticle, speedo);
		var bezier = Add<Coin_Beizer>("FlipBezier");
		bezier.coinPrefab = bezierCoin;
		bezier.target = mm.lbl_coinCount.transform;
		car.flipBezier = bezier;

		GameObject camParent = Go("CameraParent");
		car.camParent_dt = camParent.AddComponent<DOTweenAnimation>();
		car.camParent_dt.animationType = DOTweenAnimationType.LocalMove;
		// The camera parent moves to local (0, 3, -8) over one second when its tween plays.
		car.camParent_dt.endValueV3 = new Vector3(0f, 3f, -8f);
		car.camParent_dt.duration = 1f;
		GameObject camObj = Go("MainCamera", camParent.transform);
		// The camera sits 6 up and 20 back from its parent.
		camObj.transform.localPosition = new Vector3(0f, 6f, -20f);
		doozy.cameras.mainCam = camObj.AddComponent<Camera>();
		var follow = camObj.AddComponent<camFollow>();
		follow.Player = car.transform;
		follow.isLocal = true;
		follow.XFollow = follow.YFollow = true;

		// ---------- AI racers ----------
		var aiManager = Add<AI_Manager>("AI_Manager");
		var names = Add<Name_Manager>("Name_Manager");
		names.names = new[] { "Ava", "Leo", "Mia", "Noah", "Zoe", "Kai", "Ivy", "Max" };
		aiCars = new Car_AI[3];
		var nameLabels = new TextMeshProUGUI[3];
		// AI indices run from 1 to 3, leaving index 0 for the player.
		for (int a = 0; a < 3; a++) aiCars[a] = BuildAI(a + 1, flipEffect, out nameLabels[a]);
		aiManager.ai_Cars = aiCars;
		names.lbl_names = nameLabels;

		// ---------- shop ----------
		var hover = Add<HoverBoards>("HoverBoards");
		var vehicleManager = Add<Vehicle_Manager>("Vehicle_Manager");
		// playerModels holds one model per charTypes entry, so a character index also picks its
		// model.
		vehicleManager.vehicles = playerModels.ToArray();
		// Entries 2 and 9 are the two HOVER characters.
		hover.objects = new[] { playerModels[2].transform, playerModels[9].transform };

		GameObject shop = Panel("character_RD", ui);
		var chars = Add<Characters_cls>("Characters_cls", ui);
		chars.DEFAULT_CHAR_INDEX = 0;
		chars.character_RD = shop.AddComponent<RD_Events>();
		chars.character_RD.startHidden = true;
		mm.lbl_coinCount_Ch_Sreen = Label("lbl_coinCount_Ch_Sreen", shop.transform);
		GameObject scroll = Go("ShopScrollView", shop.transform);
		chars.shop_scrollView = scroll.AddComponent<UIScrollView>();
		scroll.AddComponent<UIPanel>();
		// A 100 cell width matches the 100-unit spacing each item gets below.
		scroll.AddComponent<UIGrid>().cellWidth = 100f;
		// The locked and skin materials carry both properties; the body material only brightness.
		Material lockedMat = Mat("locked", "_OverallBrightNess", "_LockAlpha");
		Material bodyMat = Mat("vehicle_body", "_OverallBrightNess");
		Material skinMat = Mat("person_skin", "_OverallBrightNess", "_LockAlpha");
		for (int i = 0; i < charTypes.Length; i++)
		{
			// Items are named by their index, and that index is also their Index value.
			GameObject itemObj = Go(i.ToString(), scroll.transform);
			itemObj.transform.localPosition = new Vector3(i * 100f, 0f, 0f);
			var item = itemObj.AddComponent<Character_Item>();
			item.Index = i;
			item.char_type = charTypes[i];
			item.path_Type = PathOf(charTypes[i]);
			item.zoomTransform = Go("zoom", itemObj.transform).transform;
			Transform preview = Go("preview", item.zoomTransform).transform;
			preview.gameObject.AddComponent<prviewobjectRotate>();
			Mesh("body", preview, bodyMat);
			// Only people get a skinned mesh, which uses the skin material.
			if (charTypes[i] == Character_Item.CHARTYPE.PERSON) Add<SkinnedMeshRenderer>("skin", preview).sharedMaterial = skinMat;
			var locked = itemObj.AddComponent<Character_Item_Locked>();
			locked.lockedMat = lockedMat;
			locked.normalMat = bodyMat;
			shopItems.Add(itemObj);
		}
		chars.req_Video_Btn = Btn("btn_Video", shop.transform, chars.VideoEarn_Click).gameObject;
		chars.req_Video_lbl = Label("lbl_Video", chars.req_Video_Btn.transform);
		chars.req_Coin_Btn = Btn("btn_Coin", shop.transform, chars.Coin_Click).gameObject;
		chars.req_Coin_lbl = Label("lbl_Coin", chars.req_Coin_Btn.transform);
		chars.req_Level_Btn = Btn("btn_Level", shop.transform, chars.LevelClick).gameObject;
		chars.req_Level_lbl = Label("lbl_Level", chars.req_Level_Btn.transform);
		chars.select_Btn = Btn("btn_Select", shop.transform, chars.Select_Click).gameObject;
		Btn("btn_CloseShop", shop.transform, chars.Close_Click);
		// Declared null so the lambda below can capture it; the lambda reads the variable when
		// clicked, which is after the assignment further down.
		Popup_Inapp_Manager inapp = null;
		chars.shopRediectBtn = Btn("btn_ShopRedirect", shop.transform, () => inapp.Open_Click());
		Btn("btn_Vehicles", menu.transform, () => chars.Character_Window_Click(false));

		// Coin shop (billing is not part of the game: its packs are shown, nothing is bought)
		inapp = Add<Popup_Inapp_Manager>("Popup_Inapp_Manager", ui);
		// The coin shop panel starts active like the other panels.
		inapp.screens_parent = Panel("coinShop", ui);
		Label("lbl_coinShopTitle", inapp.screens_parent.transform, "GET MORE COINS");
		Btn("btn_CloseCoinShop", inapp.screens_parent.transform, inapp.Close_Click);
		mm.lbl_coinCount_shop_Sreen = Label("lbl_coinCount_shop_Sreen", inapp.screens_parent.transform);

		// ---------- retention gifts ----------
		var gifts = Add<Gift_Manager>("Gift_Manager", menu.transform);
		gifts.gift_Button = Btn("btn_Gift", menu.transform, gifts.GiftClick).gameObject;
		gifts.rd_GiftButton = gifts.gift_Button.AddComponent<RD_Events>();
		gifts.gift_Number = Label("lbl_giftNumber", gifts.gift_Button.transform);
		// The gift button starts hidden.
		gifts.gift_Button.SetActive(false);
		// Items 5 and 9 are the roller and a hover board, after 24 and 72 hours.
		gifts.retention_gift = new[]
		{
			new Gift_Manager.RETENTION_GIFT { giftItem = shopItems[5].GetComponent<Character_Item>(), hours = 24f, notificatonMessage = "Your free roller coaster is waiting!" },
			new Gift_Manager.RETENTION_GIFT { giftItem = shopItems[9].GetComponent<Character_Item>(), hours = 72f, notificatonMessage = "A hover board gift is ready for you!" },
		};

		// ---------- challenges ----------
		Add<Challenge_Editor>("Challenge_Editor");
		GameObject chCanvas = Go("ChallengeCanvas", ui);
		var challenges = chCanvas.AddComponent<ChallengeManager>();
		// The challenge UI has its own Canvas, so disabling it hides only the challenge objects.
		challenges.parentCanvas = chCanvas.AddComponent<Canvas>();
		challenges.speedoMeter = speedo.GetComponent<RD_Events>();
		challenges.challengeHome = Add<RD_Events>("challengeHome", chCanvas.transform);
		challenges.challengeInGame = Add<RD_Events>("challengeInGame", chCanvas.transform);
		Transform home = challenges.challengeHome.transform, inGame = challenges.challengeInGame.transform;
		challenges.challengeHeaders = new[] { Label("lbl_challengeHeader", home), Label("lbl_challengeHeaderInGame", inGame) };
		challenges.challengeDescription = Label("lbl_challengeDescription", home);
		challenges.challengeComplete_txt = Label("lbl_challengeComplete", home, "CHALLENGE COMPLETE!");
		challenges.progressImages = new[] { Bar("progress_challenge", home), Bar("progress_challengeInGame", inGame) };
		challenges.skipBtn = Btn("btn_SkipChallenge", home, challenges.SkipChallenge_Click).gameObject;
		challenges.giftBtn = Btn("btn_ChallengeGift", home, challenges.GiftClick).gameObject;
		Btn("btn_ShowChallenge", inGame, challenges.ShowChallengeHome_Click);
		Btn("btn_HideChallenge", home, challenges.HideChallengeHome_Click);
		// Created with no target because its label must live under it; the target is set once the
		// label exists, then the object is hidden.
		challenges.challengBonus_alpha = Anim("challengBonus_alpha", chCanvas.transform, null, DOTweenAnimationType.Fade, 0f, Vector3.zero, 1.5f);
		challenges.challengeAmount_txt = Label("lbl_challengeAmount", challenges.challengBonus_alpha.transform);
		challenges.challengBonus_alpha.target = challenges.challengeAmount_txt;
		challenges.challengBonus_alpha.gameObject.SetActive(false);
		var chBezier = Add<Coin_Beizer>("ChallengeBezier", chCanvas.transform);
		chBezier.coinPrefab = bezierCoin;
		chBezier.target = mm.lbl_coinCount.transform;
		challenges.challenge_CoinBezier = chBezier;
		challenges.ingameGlow = Add<glowTween>("ingameGlow", inGame);
		challenges.ingameGlow.glow = challenges.ingameGlow.gameObject.AddComponent<Image>();
		challenges.mainMenuGlow = Add<glowTween>("mainMenuGlow", home);
		challenges.mainMenuGlow.glow = challenges.mainMenuGlow.gameObject.AddComponent<Image>();
		// The flash starts inactive.
		challenges.mainmenuFlash = Go("mainmenuFlash", home, false);
	}

	static Part BuildPart(int index, Path_Manager pm, Material grey, Material white)
	{
		GameObject partObj = Go("Part_" + index);
		var part = partObj.AddComponent<Part>();
		part.pm = pm;
		part.grey_path_Mat = grey;
		part.white_path_Mat = white;
		part.lastNode = Go("lastNode", partObj.transform).transform;
		// Every part runs 200 units from its origin along local x; Ground treats that span as
		// solid track.
		part.lastNode.localPosition = new Vector3(200f, 0f, 0f);
		part.startTrigger = Go("startTrigger", partObj.transform).transform;
		part.mainSetup = Go("mainSetup", partObj.transform).transform;
		Transform setup = part.mainSetup;
		setup.gameObject.AddComponent<SplineComputer>();
		setup.gameObject.AddComponent<SplineMesh>();
		setup.gameObject.AddComponent<WaveformGenerator>();
		setup.gameObject.AddComponent<EdgeColliderGenerator>();
		setup.gameObject.AddComponent<Node>();
		var set = Add<Hover_Set>("Hover_Set", setup);
		// One lane per NUMBER_OF_LANES, each with the path renderer first and the rail second, the
		// order Hud reads them in.
		var lanes = new HoverMesh[Path_Manager.NUMBER_OF_LANES];
		for (int j = 0; j < lanes.Length; j++)
		{
			lanes[j] = Add<HoverMesh>("Lane_" + j, set.transform);
			lanes[j].hoverMR = new[] { Mesh("path", lanes[j].transform, grey), Mesh("rail", lanes[j].transform, grey) };
		}
		set.sm_hoverMeshes = lanes;
		part.hoverSet = new[] { set };
		// The roller mesh starts hidden.
		Add<RollerMesh>("RollerMesh", setup).gameObject.SetActive(false);
		part.loop_Parent = Go("loop_Parent", setup).transform;
		part.stick_Parent = Go("stick_Parent", setup);
		part.boostPad_Parent = Go("BoostPad_Parent", setup);
		part.boostPads = new BoostPad[Path_Manager.NUMBER_OF_LANES];
		for (int j = 0; j < part.boostPads.Length; j++)
		{
			// One pad per lane, 100 units in, each lane one AI_PATH_OFFSET further in z, tilted 20
			// degrees, as a trigger tagged "BoostPad".
			part.boostPads[j] = Add<BoostPad>("BoostPad_" + j, part.boostPad_Parent.transform);
			part.boostPads[j].tag = "BoostPad";
			part.boostPads[j].gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
			part.boostPads[j].transform.localPosition = new Vector3(100f, 0f, j * Path_Manager.AI_PATH_OFFSET);
			part.boostPads[j].transform.localRotation = Quaternion.Euler(0f, 0f, 20f);
		}
		part.fireRing_Parent = Go("fireRing_Parent", setup);
		part.fireRings = new FireRing[3];
		for (int j = 0; j < 3; j++)
		{
			var ring = part.fireRings[j] = Add<FireRing>("FireRing_" + j, part.fireRing_Parent.transform);
			ring.tag = "FireRing";
			// Rings sit 6 up at local x 130, 150 and 170.
			ring.transform.localPosition = new Vector3(130f + 20f * j, 6f, 0f);
			Mesh("ring", ring.transform, Mat("fire"));
			ring.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
			// Called after the tag, mesh and collider are in place.
			ring.AssignInsepctor();
		}
		part.coinObjects = new pathCoinObj[5];
		for (int j = 0; j < 5; j++)
		{
			part.coinObjects[j] = Add<pathCoinObj>("Coin_" + j, setup);
			part.coinObjects[j].tag = "Coin";
			// Five coins, 1 up, at local x 30, 40, 50, 60 and 70.
			part.coinObjects[j].transform.localPosition = new Vector3(30f + 10f * j, 1f, 0f);
			part.coinObjects[j].gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
		}
		return part;
	}

	// A car's boost, smoke, black smoke and stuck particles; the last two start hidden.
	static ParticleSystem[] Particles(Transform car)
	{
		// The order is fixed: callers map 0 to boost, 1 to smoke, 2 to black smoke and 3 to stuck
		// particles.
		var p = new[] { Add<ParticleSystem>("boostPadEffect", car), Add<ParticleSystem>("smokeParticle", car), Add<ParticleSystem>("smokeParticle_Black", car), Add<ParticleSystem>("stuckParticle", car) };
		p[2].gameObject.SetActive(false);
		p[3].gameObject.SetActive(false);
		return p;
	}

	/// <summary>
	/// Adds a front and a back trigger detector; each links to the player car or to the AI car, the
	/// other being null.
	/// </summary>
	static void Detectors(Transform parent, Car player, Car_AI ai)
	{
		foreach (Ground_Detector.DETECTOR_LOCATION loc in new[] { Ground_Detector.DETECTOR_LOCATION.FRONT, Ground_Detector.DETECTOR_LOCATION.BACK })
		{
			var d = Add<Ground_Detector>("GroundDetector_" + loc, parent);
			d._detector_Location = loc;
			d.player_car = player;
			d.Ai_car = ai;
			d.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
		}
	}

	// A vehicle model: its trigger box (the roof sensor) and, for a person, the animated figure
	// with outfits and the two body capsules.
	static GameObject Model(string name, Transform parent, Character_Item.CHARTYPE type, Car player, Car_AI ai)
	{
		// The model starts inactive and only its mesh child comes with it by default.
		GameObject model = Go(name, parent, false);
		Go("mesh", model.transform).AddComponent<MeshRenderer>();
		if (type == Character_Item.CHARTYPE.PERSON)
		{
			// People get two capsules, the second disabled.
			model.AddComponent<CapsuleCollider2D>();
			model.AddComponent<CapsuleCollider2D>().enabled = false;
			GameObject figure = Go("figure", model.transform);
			figure.AddComponent<Animator>();
			var outfits = figure.AddComponent<scr_Selector>();
			outfits.outfits = new[] { Go("outfit_0", figure.transform), Go("outfit_1", figure.transform), Go("outfit_2", figure.transform) };
		}
		// Only cars and rollers get the two wheels, one unit either side of centre.
		if (type == Character_Item.CHARTYPE.CAR || type == Character_Item.CHARTYPE.ROLLER)
		{
			Add<Wheel>("wheel_front", model.transform).transform.localPosition = new Vector3(1f, -0.5f, 0f);
			Add<Wheel>("wheel_back", model.transform).transform.localPosition = new Vector3(-1f, -0.5f, 0f);
		}
		var trigger = model.AddComponent<Car_Trigger>();
		trigger.player_car = player;
		trigger.ai_car = ai;
		// The BoxCollider2D is stored on the trigger as its collider.
		trigger.bc = model.AddComponent<BoxCollider2D>();
		return model;
	}

	static Car BuildPlayer(Transform follower, GameObject flipEffect, GameObject confetti, GameObject coinParticle, SpeedoMeter speedo)
	{
		GameObject obj = Go("Car");
		obj.AddComponent<playerInfo>();
		var rb = obj.AddComponent<Rigidbody2D>();
		// Kinematic, so gravity does not act on the body; Ground places it with MovePosition and
		// velocity.
		rb.isKinematic = true;
		obj.AddComponent<CapsuleCollider2D>();
		var c = obj.AddComponent<Car>();
		c.personAnim = obj.AddComponent<PersonAnim>();
		c.carFollower = follower;
		c._speedoMeter = speedo;
		c.coinParticle = coinParticle;
		c.flip_Effect = flipEffect;
		c.flip_confetti = confetti;
		ParticleSystem[] p = Particles(obj.transform);
		c.boostPadEffect = p[0];
		c.smokeParticle = p[1];
		c.smokeParticle_Black = p[2];
		c.stuckParticle = p[3];
		c.win_Fireworks = Add<ParticleSystem>("win_Fireworks", obj.transform);
		c.flipEffectParent = Go("flipEffectParent", obj.transform).transform;
		c.carAudioSource = Add<AudioSource>("carAudioSource", obj.transform);
		c.carAudioSource.clip = new AudioClip("engine");
		c.footStepAudioSource = Add<AudioSource>("footStepAudioSource", obj.transform);
		c.footStepAudioSource.clip = new AudioClip("footsteps");
		c.flipAudioSource = Add<AudioSource>("flipAudioSource", obj.transform);
		c.flipAudioSource.clip = new AudioClip("flip");
		c.perfectAudioSource = Add<AudioSource>("perfectAudioSource", obj.transform);
		c.perfectAudioSource.clip = new AudioClip("perfect");
		c.coinAudioSource = Add<AudioSource>("coinAudioSource", obj.transform);
		c.coinAudioSource.clip = new AudioClip("coin");
		c.levelCompleteAudioSoure = Add<AudioSource>("levelCompleteAudioSoure", obj.transform);
		c._levelEndDetector = Go("LevelEndDetector");
		c._levelEndDetector.AddComponent<LevelEndTrigger>();
		// The level end detector starts at x -5000 and the finish line at -1000, both behind the
		// path start at -50.
		c._levelEndDetector.transform.position = new Vector3(-5000f, 0f, 0f);
		c._levelEndObject = Go("LevelEnd");
		c._levelEndObject.transform.position = new Vector3(-1000f, 0f, 0f);
		c._levelEndMaterial = Mat("level_end");
		c._lvlEndDefaultColor = Color.white;
		Mesh("finishLine", c._levelEndObject.transform, c._levelEndMaterial);
		Detectors(obj.transform, c, null);
		Transform vehicles = Go("Vehicles", obj.transform).transform;
		// One model per charTypes entry, in the same order, each linked to this car.
		for (int i = 0; i < charTypes.Length; i++) playerModels.Add(Model("Vehicle_" + i, vehicles, charTypes[i], c, null));
		return c;
	}

	static Car_AI BuildAI(int index, GameObject flipEffect, out TextMeshProUGUI nameLabel)
	{
		GameObject obj = Go("AI_Car_" + index);
		// AI 1 sits at z minus one offset, AI 2 at plus one and AI 3 at plus two, so each runs in
		// its own lane.
		obj.transform.position = new Vector3(0f, 0f, index == 1 ? -Path_Manager.AI_PATH_OFFSET : Path_Manager.AI_PATH_OFFSET * (index - 1));
		obj.AddComponent<playerInfo>();
		var rb = obj.AddComponent<Rigidbody2D>();
		rb.isKinematic = true;
		var ai = obj.AddComponent<Car_AI>();
		ai.AI_Index = index;
		ai.personAnim = obj.AddComponent<PersonAnim>();
		ai.carFollower = Go("AI_Follower_" + index).transform;
		ai.flip_Effect = flipEffect;
		ai.flipEffectParent = Go("flipEffectParent", obj.transform).transform;
		ParticleSystem[] p = Particles(obj.transform);
		ai.boostPadEffect = p[0];
		ai.smokeParticle = p[1];
		ai.smokeParticle_Black = p[2];
		ai.stuckParticle = p[3];
		Detectors(obj.transform, null, ai);
		ai.vehicles = obj.AddComponent<AI_Vehicles>();
		// AI cars only use a car, a hover car and a person; their models follow this order.
		var types = new[] { Character_Item.CHARTYPE.CAR, Character_Item.CHARTYPE.HOVERCAR, Character_Item.CHARTYPE.PERSON };
		ai.vehicles.vehicleTypes = types;
		ai.vehicles.vehicles = new GameObject[types.Length];
		for (int i = 0; i < types.Length; i++) ai.vehicles.vehicles[i] = Model("AI_Vehicle_" + i, obj.transform, types[i], null, ai);
		// The name label is a child of the AI car and is handed back through the out parameter for
		// Name_Manager.
		nameLabel = Label("lbl_AI_Name_" + index, obj.transform);
		return ai;
	}
}
