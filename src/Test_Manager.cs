using UnityEngine;

/// <summary>
/// Inspector switches for the trailer build and the unlock-everything test. Both are off in a
/// normal build.
/// </summary>
public class Test_Manager : MonoBehaviour
{
	public static Test_Manager instance;

	public enum BUILDTYPE
	{
		NORMAL,
		VIDEO_BUILD
	}

	public enum TESTMODE
	{
		NONE,
		GLOBAL
	}

	public BUILDTYPE _BUILD_TYPE = BUILDTYPE.NORMAL;
	public TESTMODE _CHARACTER_UNLOCK_TEST = TESTMODE.NONE;

	void Awake()
	{
		instance = this;
	}
}
