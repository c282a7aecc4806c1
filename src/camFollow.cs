using UnityEngine;

public class camFollow : MonoBehaviour
{
	public bool isLocal = false;
	public Transform Player;
	float Zdiff, Ydiff, Xdiff;
	/// <summary>
	/// Shared by every instance, so whichever camFollow runs Awake last sets the rest position used
	/// by all of them.
	/// </summary>
	public static Vector3 initialCamPos;
	Transform localTranform;
	public float posSmoothFactor = 1;
	public float rotSmoothFactor = 1;
	
	public bool XFollow = false, YFollow = false, ZFollow = false;
	[HideInInspector] public float PrevZ, PrevY, PrevX;
	float diff;
	[HideInInspector] public bool isFollowing = true;
	

	Vector3 localRot;
	/// <summary>
	/// Records the starting rotation and position before Calculate_Difference, so ResetCamera can
	/// later return to this rest position; Player must already be assigned here.
	/// </summary>
	void Awake ()
	{
		localTranform = this.transform;
		localRot = localTranform.localRotation.eulerAngles;
		if(!isLocal){
			initialCamPos = localTranform.position;
		}else{
			initialCamPos = localTranform.localPosition;
		}
		
		Calculate_Difference ();
	}

	/// <summary>
	/// Stores the camera-to-player offset only for enabled axes, in world or local space to match
	/// isLocal; LateUpdate adds these offsets back to the player's position.
	/// </summary>
	void Calculate_Difference(){
		if(!isLocal){
			if (XFollow) {
				Xdiff = this.transform.position.x - Player.transform.position.x;
				PrevX = localTranform.position.x;
			}
				
			if (YFollow) {
				Ydiff = this.transform.position.y - Player.transform.position.y;
				PrevY = localTranform.position.y;
			}
				
			if (ZFollow) {
				Zdiff = this.transform.position.z - Player.transform.position.z;
				PrevZ = localTranform.position.z;
			}
		}else{
			if (XFollow) {
				Xdiff = this.transform.localPosition.x - Player.transform.localPosition.x;
				PrevX = localTranform.localPosition.x;
			}
				
			if (YFollow) {
				Ydiff = this.transform.localPosition.y - Player.transform.localPosition.y;
				PrevY = localTranform.localPosition.y;
			}
				
			if (ZFollow) {
				Zdiff = this.transform.localPosition.z - Player.transform.localPosition.z;
				PrevZ = localTranform.localPosition.z;
			}
		}
		
	}

	/// <summary>
	/// Snaps back to the rest position, then re-measures the offsets so following continues from
	/// the starting spacing.
	/// </summary>
	public void ResetCamera () {
		if(!isLocal){
			localTranform.position = initialCamPos;
		}else{
			localTranform.localPosition = initialCamPos;
		}
		
		Calculate_Difference ();
	}
	
	float pos_Final_X, pos_Final_Y, pos_Final_Z;
	private Vector3 finalPos = new Vector3 ();
	void LateUpdate ()
	{
		// When isFollowing is false, both position and rotation are left unchanged.
		if (!isFollowing)
			return;

		if (!isLocal) {
			pos_Final_X = Player.transform.position.x + Xdiff;
			pos_Final_Y = Player.transform.position.y + Ydiff;
			pos_Final_Z = Player.transform.position.z + Zdiff;
		} else {
			pos_Final_X = Player.transform.localPosition.x + Xdiff;
			pos_Final_Y = Player.transform.localPosition.y + Ydiff;
			pos_Final_Z = Player.transform.localPosition.z + Zdiff;
		}
				

		// Axes that are not followed are pinned to the rest position instead of the player offset.
		if (!XFollow) {
			pos_Final_X = initialCamPos.x;
		}
		if (!YFollow) {
			pos_Final_Y = initialCamPos.y;
		}
		if (!ZFollow) {
			pos_Final_Z = initialCamPos.z;
		}

		finalPos.x = pos_Final_X;
		finalPos.y = pos_Final_Y;
		finalPos.z = pos_Final_Z;
		float diff = (localTranform.localPosition.y - finalPos.y);
        
		// Pitch depends on height error. For example, local y 5 and target y 3 give diff 2, so
		// pitch is 2 × 0.88 + 30 = 31.76 degrees.
		localRot.x = diff * 0.88f + 30f;

		if(!isLocal){
			// Lerp clamps t to 0–1. At about 0.016 s per frame with factor 1, t is about 0.056, so
			// each frame covers about 5.6% of the remaining gap.
			localTranform.position = Vector3.Lerp (localTranform.position, finalPos, Time.smoothDeltaTime * 3.5f * posSmoothFactor);
		}else{
			localTranform.localPosition = Vector3.Lerp (localTranform.localPosition, finalPos, Time.smoothDeltaTime * 3.5f * posSmoothFactor);
			// Rotation is eased only in local mode, at a fixed rate.
			localTranform.localRotation = Quaternion.Slerp (localTranform.localRotation, Quaternion.Euler (localRot), Time.smoothDeltaTime * 4.8f);
		}
	}
}
