/*
 * Runs a two-shot intro camera sweep. StrafeUp frames the player's vehicle and tweens up and tilts
 * for one second. iTween then calls ChangeTarget, which repeats the move shifted left and sizes it
 * by the ghost's vehicle type. Its completion calls Done, which starts the game, sets the time
 * scale to 1 and deactivates this camera.
 */
using UnityEngine;

public class CinematicCam : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	public  void StrafeUp(){
		
		GameManager.instance.PlayFX("countdown");
		
		VehicleType type = (VehicleType)GameManager.instance.GetMotorcyleController().carIdx;
		// The listed vehicle types pull the camera back to 5 units. Every other type keeps 3.
		float cameraDistance = 3f;
		
		switch (type){
			
			case VehicleType.Worminator:
			case VehicleType.TowTruck:
			case VehicleType.SwampBuggy:
				cameraDistance = 5f;
				break;
			default:
				break;
			
		}
		
		this.transform.localPosition = new Vector3(0,0.5f,cameraDistance);
		this.transform.localEulerAngles = new Vector3(0,180,0);
		// Unscaled time lets the sweep progress whatever Time.timeScale is, and Done later resets
		// it to 1. The completion method is named by string, so renaming ChangeTarget breaks the
		// chain.
		iTween.MoveTo(gameObject, iTween.Hash("y", 2.5f,
											"time", 1f,
											"easetype", "easeOutQuad",
											"oncomplete", "ChangeTarget",
											"oncompletetarget", gameObject,
											"islocal", true,
											"ignoretimescale", true));
		iTween.RotateTo(gameObject, iTween.Hash("x", 20f,
											"time", 1f,
											"easetype", "easeOutQuad",
											"islocal", true,
											"ignoretimescale", true));
	}
	
	private void ChangeTarget(){
		GameManager.instance.PlayFX("countdown");
		
		VehicleType type = (VehicleType)Ghost.instance.GetGhostType();
		float cameraDistance = 3f;
		
		switch (type){
			
			case VehicleType.Worminator:
			case VehicleType.TowTruck:
			case VehicleType.SwampBuggy:
				cameraDistance = 5f;
				break;
			default:
				break;
			
		}
		
		// An x of -4 moves the second shot sideways. The height and tilt tweens are the same as in
		// the first shot.
		this.transform.localPosition = new Vector3(-4,0.5f,cameraDistance);
		
		iTween.MoveTo(gameObject, iTween.Hash("y", 2.5f,
									"time", 1f,
									"easetype", "easeOutQuad",
									"oncomplete", "Done",
									"oncompletetarget", gameObject,
									"islocal", true,
									"ignoretimescale", true));
		this.transform.localEulerAngles = new Vector3(0,180,0);
		iTween.RotateTo(gameObject, iTween.Hash("x", 20f,
											"time", 1f,
											"easetype", "easeOutQuad",
											"islocal", true,
											"ignoretimescale", true));
		
		Debug.Log("Change");
	}
	
	private void Done(){
		// StartGame runs before the time scale is restored and before the object is deactivated.
		GameManager.instance.StartGame();
		Time.timeScale = 1f;
		gameObject.SetActive (false);
	}
}
