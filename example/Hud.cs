// Prints the screen: the labels, bars and panels shown, the shop's items while it is open, the
// native popups, the scheduled notifications and where the cars are.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes a text picture of the current frame to the console. Print walks the objects from
/// Engine.All that Shown accepts and writes one line for each kind of widget an object carries, so
/// a labelled button or a filled image that is also tagged can give several lines. It then adds the
/// preloader, popups and notifications, the player car, the world, each placed track part through
/// Track, the city, race state and each active AI car. Show is separate: it dumps one object tree
/// recursively.
/// </summary>
public static class Hud
{
	static bool Shown(GameObject g)
	{
		// Inactive objects are never printed, whatever their canvases say.
		if (!g.activeInHierarchy) return false;
		// Walks from the object up to the root, so a disabled Canvas anywhere above it hides it,
		// as the separate ChallengeCanvas canvas can.
		for (Transform t = g.transform; t != null; t = t.parent)
			if (t.gameObject.GetComponent<Canvas>() is Canvas c && !c.enabled) return false;
		return true;
	}

	// A placed track part: where it starts, its ring, coins, pads, lanes and look.
	static string Track(Part part)
	{
		// The first active ring is named, or "none" when every ring is hidden.
		string ring = part.fireRings.FirstOrDefault(r => r.gameObject.activeSelf)?.name ?? "none";
		// Pad names are "BoostPad_" plus the lane index, and that prefix is nine characters, so
		// "BoostPad_2" prints as "2"; a hidden pad parent prints "off" instead.
		string pads = part.boostPad_Parent.activeSelf ? string.Join(",", part.boostPads.Where(b => b.gameObject.activeSelf).Select(b => b.name.Substring(9))) : "off";
		// Lanes, roller and rail are all read from the first hover set only; the rail is each
		// lane's second renderer and the look is the first renderer's material.
		HoverMesh[] lanes = part.hoverSet[0].sm_hoverMeshes;
		return "track " + part.name + " x " + part.transform.position.x.ToString("0") + " ring " + ring + " coins " + part.coinObjects.Count(c => c.gameObject.activeSelf)
			+ " pads " + pads + " lanes " + string.Join(",", Enumerable.Range(0, lanes.Length).Where(j => lanes[j].gameObject.activeSelf))
			+ " roller " + (part.rollerMeshObj[0].gameObject.activeSelf ? "on" : "off") + " rail " + (lanes[0].hoverMR[1].gameObject.activeSelf ? "on" : "off") + " " + lanes[0].hoverMR[0].sharedMaterial.name;
	}

	public static void Print()
	{
		// Outside play mode only this message is printed.
		if (!Application.isPlaying) { Console.WriteLine("the scene is not playing"); return; }
		Console.WriteLine("--- screen at " + Time.time.ToString("0.00") + "s");
		foreach (GameObject g in Engine.All.Where(Shown))
		{
			// "Panel" and "Overlay" tags are the ones Scene puts on its panels and on the fade and
			// flash images.
			if (g.CompareTag("Panel")) Console.WriteLine("panel " + g.name);
			if (g.CompareTag("Overlay")) Console.WriteLine("overlay " + g.name + " " + g.GetComponent<Image>().color);
			// Alpha below 0.05 prints " (faded)", below 0.99 prints the value, for example 0.5
			// gives " (alpha 0.50)", and an opaque label prints nothing extra.
			if (g.GetComponent<TMP_Text>() is TMP_Text l) Console.WriteLine("label " + g.name + ": " + l.text + (l.alpha < 0.05f ? " (faded)" : l.alpha < 0.99f ? " (alpha " + l.alpha.ToString("0.00") + ")" : ""));
			if (g.GetComponent<Button>() != null) Console.WriteLine("button " + g.name);
			// Only Filled images count as bars, the type Scene's Bar helper sets.
			if (g.GetComponent<Image>() is Image i && i.type == Image.Type.Filled) Console.WriteLine("bar " + g.name + ": " + i.fillAmount.ToString("0.00"));
			if (g.GetComponent<Character_Item>() is Character_Item item)
			{
				// Reads the first MeshRenderer under the shop item, the preview's body, whose
				// material carries the brightness property.
				Material m = item.GetComponentInChildren<MeshRenderer>().materials[0];
				Console.WriteLine("shop item " + item.Index + " " + item.char_type + " scale " + item.zoomTransform.localScale.x.ToString("0.00") + " brightness " + m.GetFloat("_OverallBrightNess").ToString("0.00"));
			}
		}
		if (MNP.preloaderShown) Console.WriteLine("preloader");
		foreach (MNPopup p in MNPopup.shown) Console.WriteLine("popup \"" + p.title + "\" [" + string.Join(", ", p.actions.Select(a => a.Key)) + "]");
		foreach (LocalNotification.Scheduled n in LocalNotification.scheduled) Console.WriteLine("notification " + n.id + " in " + n.delayMs + "ms: " + n.message);
		Car car = Scene.car;
		// The engine source being active means a vehicle is driven; otherwise the car is reported
		// as on foot.
		Console.WriteLine("car " + Characters_cls.ScurrentSelected + " " + car.current_Car_Trigger.name + (car.carAudioSource.gameObject.activeSelf ? " engine" : " footsteps") + " x " + car.transform.position.x.ToString("0.0") + " y " + car.transform.position.y.ToString("0.0") + " angle " + car.transform.eulerAngles.z.ToString("0") + " speed " + car.GetComponent<Rigidbody2D>().velocity.magnitude.ToString("0.0") + (car.isGrounded ? " grounded" : " in the air") + " fuel " + car.currentFuel.ToString("0.0") + "/" + car.TotalFuel.ToString("0.0") + " power " + car.final_Speed.ToString("0.0") + " flip coins " + car.final_Flip_Coin);
		Transform cam = Doozy_Manager.instance.cameras.mainCam.transform;
		Console.WriteLine("world finish x " + car._levelEndObject.transform.position.x.ToString("0") + " detector x " + car._levelEndDetector.transform.position.x.ToString("0") + " camera " + cam.position + " fog " + RenderSettings.fogColor + " " + RenderSettings.fogStartDistance + "-" + RenderSettings.fogEndDistance + " far " + Doozy_Manager.instance.cameras.mainCam.farClipPlane + " fire rings " + Engine.All.Count(g => g.CompareTag("FireRing") && g.activeInHierarchy) + " path " + Path_Manager.instance.currentPathType);
		// Only parts with an active start trigger are listed, ordered left to right by x.
		foreach (Part part in Path_Manager.instance.parts.Where(p => p.startTrigger.gameObject.activeSelf).OrderBy(p => p.transform.position.x))
			Console.WriteLine(Track(part));
		City city = CityGenerator.instance.Cities.FirstOrDefault(c => c.gameObject.activeInHierarchy);
		// City is null when no city object is active, which leaves the parts out; the setup lookup
		// uses First, so one setup's city object has to be active.
		Console.WriteLine("city " + CityGenerator.instance.setup.First(c => c.cityObject.activeSelf).cityObject.name + (city == null ? "" : " parts at " + string.Join(" ", city.cityPart.Where(c => c.activeSelf).Select(c => c.transform.localPosition.x.ToString("0")))) + " theme " + ThemeManager.instance.themes[ThemeManager.instance.currentTheme].name);
		if (Game_Manager.instance.mode_game == Game_Manager._GAMEMODE.MULTI_PLAYER)
			Console.WriteLine("race player rank " + car.infoPlayer.player_Rank + " " + car.infoPlayer.statusGame + " tries " + AI_Manager.instance.tryCount + " lanes " + Path_Manager.instance.laneType);
		foreach (Car_AI ai in Scene.aiCars.Where(a => a.gameObject.activeInHierarchy))
			Console.WriteLine("ai " + ai.AI_Index + " " + ai.vehicles.ai_Char_Type  + " x " + ai.transform.position.x.ToString("0.0") + " y " + ai.transform.position.y.ToString("0.0") + " angle " + ai.transform.eulerAngles.z.ToString("0")  + " z " + ai.transform.position.z.ToString("0.0") + " flips " + ai.flipEffectParent.childCount + " time " + ai.infoPlayer.player_Finish_Time.ToString("0.00") + " rank " + ai.infoPlayer.player_Rank + " " + ai.infoPlayer.statusGame);
		Console.WriteLine("---");
	}

	// The inspector's view of an object tree: each object with its active state, position and
	// components, behaviours with their enabled state and renderers with their material.
	public static void Show(GameObject g, string indent = "")
	{
		// Transform is left out; a disabled behaviour gets "(off)" and a renderer with a material
		// gets the material name.
		string comps = string.Join(" ", g.GetComponents<Component>().Where(c => !(c is Transform)).Select(c =>
			c.GetType().Name + (c is Behaviour b && !b.enabled ? "(off)" : "") + (c is Renderer r && r.sharedMaterial != null ? "(" + r.sharedMaterial.name + ")" : "")));
		Console.WriteLine(indent + g.name + (g.activeSelf ? "" : " (inactive)") + " at " + g.transform.localPosition + " " + comps);
		// Each level down indents by two more spaces.
		for (int i = 0; i < g.transform.childCount; i++) Show(g.transform.GetChild(i).gameObject, indent + "  ");
	}
}
