/*
 * Other scripts reach this component through the static instance set in Awake and pass one of its
 * clips to PlayOneShot; nothing here picks or queues a clip.
 */
using UnityEngine;

/// <summary>
/// The one-shot sounds of the game, played through a single source.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager instance;

	public AudioSource source;

	public AudioClip clip_Boost;
	public AudioClip clip_ChallengeOpenSfx;
	public AudioClip clip_ChallengeCloseSfx;
	public AudioClip clip_ChallengeComplete;
	public AudioClip clip_Error;
	public AudioClip clip_Flipped_Gameover;
	public AudioClip clip_Fuel_Gameover;
	public AudioClip clip_LevelComplete;
	public AudioClip clip_NewHighScore;
	public AudioClip clip_New_Character;
	public AudioClip clip_Shop_Swipe;
	public AudioClip clip_afterContinue;
	public AudioClip clip_afterDoubleCoin;

	void Awake()
	{
		instance = this;
	}

	public void PlayOneShot(AudioClip clip)
	{
		// AudioSource.PlayOneShot layers the clip over any sound already playing instead of
		// replacing it.
		source.PlayOneShot(clip);
	}
}
