/*
 * Manages gifts that unlock by hours elapsed since install. Awake loads the install time, the last
 * gift time and each gift's taken flag from PlayerPrefs. Start then offers the first untaken gift
 * whose hour threshold has passed. Claiming it fades the screen, marks it taken, unlocks its
 * character and saves. A second after Start, local notifications are rescheduled for every untaken
 * gift that is not yet due.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using TMPro;

public class Gift_Manager : MonoBehaviour
{
		#region Public Variables

		public static Gift_Manager instance;

		[Title("UI Elements", "", TitleAlignments.Centered)]
		public GameObject gift_Button;
		public RD_Events rd_GiftButton;
		public TextMeshProUGUI gift_Number;


		[Title("RETENTION_GIFT", "", TitleAlignments.Centered)]
		public RETENTION_GIFT[] retention_gift;

		/// <summary>
		/// Index of the gift the button will grant. Only CheckForGift sets it, so it stays 0 if no
		/// gift is due.
		/// </summary>
		public static int currentGiftIndex;

		#endregion

		#region Private Variables



		#endregion

		#region Hide Variables

		[System.Serializable]
		public class RETENTION_GIFT
		{
				public Character_Item giftItem;
				public float hours;
				/// <summary>
				/// A value of 1 means claimed; every check compares against 1 only.
				/// </summary>
				public int takenStatus;
				public int availableStatus;
				public string notificatonMessage;
		}

		#endregion

		#region Debug Variables



		#endregion

		#region Reference Variables



		#endregion

		#region Output Variables



		#endregion

		/// <summary>
		/// ReadData overwrites this in Awake. On first launch it falls back to the current time,
		/// and the WriteData call in CheckForGift saves that time as the install time.
		/// </summary>
		public System.DateTime appInstallTime = System.DateTime.Now;

		public System.DateTime lastGiftTime = System.DateTime.Now;

		void Awake ()
		{
				instance = this;
				// This must run before Start's CheckForGift so the thresholds use the stored
				// install time and taken flags.
				ReadData ();
		}

		private void Start ()
		{
				CheckForGift ();
				Invoke ("PrepareNotifcations", 1f);
		}

		public void GiftClick ()
		{
				StartCoroutine (Gift ());
		}

		IEnumerator Gift ()
		{
				float FadeDuration = 0.3f;
				Doozy_Manager.instance.DoFade (RDGlobal.HexToColor ("202020FF"), FadeDuration);
				// The gift is granted only after the fade has finished.
				yield return new WaitForSeconds (FadeDuration);

				lastGiftTime = System.DateTime.Now;
				rd_GiftButton.CustomDisable ();

				retention_gift [currentGiftIndex].takenStatus = 1;
				retention_gift [currentGiftIndex].giftItem.gameObject.SetActive (true);
				Characters_cls.instance.UnlockCharacter (retention_gift [currentGiftIndex].giftItem.Index);

				// Selection is switched to the gift's character while the window opens on it, then
				// the previous selection is restored.
				int prevSelected = Characters_cls.ScurrentSelected;
				Characters_cls.ScurrentSelected = retention_gift [currentGiftIndex].giftItem.Index;
				Characters_cls.instance.UpdatePlacedIndex ();
				WriteData ();

				Characters_cls.instance.Character_Window_Click (true);
				Characters_cls.ScurrentSelected = prevSelected;
        
				yield return 0;
		}


		#region Notification Code

		public void PrepareNotifcations ()
		{
				string car = "🚗";
				string petrol = "💨";
				string gift = "🎁";
				string notificationInsert = string.Empty;

				// Notification ids are gift indexes, so cancelling them first keeps rescheduling
				// from adding duplicates.
				for (int i = 0; i < retention_gift.Length; i++) {
						LocalNotification.CancelNotification (i);
				}
				LocalNotification.ClearNotifications ();
				for (int i = 0; i < retention_gift.Length; i++) {
						if (retention_gift [i].takenStatus == 1) {
								continue;
						} else {
								notificationInsert = retention_gift [i].notificatonMessage + " " + car + petrol + gift;
								double timeSinceInstalled = System.DateTime.Now.Subtract (appInstallTime).TotalSeconds;
								// For example, a 24-hour gift installed 3600 seconds ago gives
								// 86400 - 3600 = 82800 seconds. The send call converts this to
								// milliseconds.
								var secondsToGift = (long)((retention_gift [i].hours * 3600) - timeSinceInstalled);
								// Gifts already due get no notification; CheckForGift offers them
								// instead.
								if (secondsToGift < 0) {
										continue;
								}


								LocalNotification.SendNotification (i, secondsToGift * 1000, "Flip Rush", notificationInsert, new Color32 (87, 227, 255, 255),
										true, true, true, string.Empty, null, "default");
								
						}
				}

		}
		#endregion

		#region Local Notification



		#endregion

		public void CheckForGift ()
		{
				WriteData ();
				// Array order decides which due gift is offered first. If none is due, the button
				// is left unchanged.
				for (int i = 0; i < retention_gift.Length; i++) {
						System.TimeSpan time = System.DateTime.Now.Subtract (appInstallTime.AddHours (retention_gift [i].hours));

						if (time.TotalSeconds >= 0) {
								if (retention_gift [i].takenStatus != 1) {
										retention_gift [i].availableStatus = 1;
										gift_Button.SetActive (true);
										gift_Number.text = (i + 1).ToString ();
										currentGiftIndex = i;
										break;
								}
						}
				}

		}

		public void ReadData ()
		{
				// Each DateTime is stored as its ToBinary value in a string.
				appInstallTime = System.DateTime.FromBinary (System.Convert.ToInt64 (PlayerPrefs.GetString ("appInstallTime", System.DateTime.Now.ToBinary ().ToString ())));
				lastGiftTime = System.DateTime.FromBinary (System.Convert.ToInt64 (PlayerPrefs.GetString ("lastGiftTime", System.DateTime.Now.ToBinary ().ToString ())));

				for (int i = 0; i < retention_gift.Length; i++) {
						// A saved flag overrides the inspector value. Keys follow array position,
						// so reordering the array remaps the saved flags.
						retention_gift [i].takenStatus = PlayerPrefs.GetInt ("takenstatus" + i.ToString (), retention_gift [i].takenStatus);
				}

		}

		public void WriteData ()
		{
				PlayerPrefs.SetString ("appInstallTime", appInstallTime.ToBinary ().ToString ());
				PlayerPrefs.SetString ("lastGiftTime", lastGiftTime.ToBinary ().ToString ());

				for (int i = 0; i < retention_gift.Length; i++) {
						PlayerPrefs.SetInt ("takenstatus" + i.ToString (), retention_gift [i].takenStatus);
				}
		}

		void OnAppEnter ()
		{
				
		}

		void OnApplicationPause (bool status)
		{
				// A false status means the app is resuming.
				if (!status) {
						OnAppEnter ();
				}
		}
}
