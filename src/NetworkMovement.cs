/*
 * Photon position sync. The owning side sends position, rotation and a dead flag. A remote copy
 * registers itself with Ghost as the observed transform and applies the received pose with x
 * shifted by -4. When a remote copy reports death while the local player is alive, it kills the
 * ghost and reports the outcome to GameManager by comparing z positions.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class NetworkMovement : Photon.MonoBehaviour {

	private Vector3 correctPlayerPos;
	private Quaternion correctPlayerRot;
	private bool isDead = false;

	void Start() {
		if(!photonView.isMine) {
			Ghost.instance.SetObserver(transform);
			Debug.Log("GHOST SET OBS : ");
		}
		
	}

	public void SetDead() {
		isDead = true;

		Debug.Log("SetDead");
	}

	private Quaternion qtr;
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {


			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext(isDead);

		} else {


			// Reads must follow the write order: position, rotation, then the dead flag.
			correctPlayerPos = (Vector3)stream.ReceiveNext();
			correctPlayerRot = (Quaternion)stream.ReceiveNext();
			correctPlayerPos = new Vector3(correctPlayerPos.x - 4, correctPlayerPos.y, correctPlayerPos.z);

			if((bool)stream.ReceiveNext() && !GameManager.instance.isDead) {
				
				Debug.Log("isDead Stream");
				Ghost.instance.KillGhost();

				// If the local player is behind the remote's z, BeatChallenge gets the remote z;
				// otherwise Beating is called.
				if(GameManager.instance.playerCar.position.z < correctPlayerPos.z) {
					GameManager.instance.BeatChallenge(correctPlayerPos.z);
				} else {
					GameManager.instance.Beating();
				}

				// Removing this component stops further sync callbacks, so the death is handled
				// once.
				Destroy(GetComponent<NetworkMovement>());

				Debug.Log("EnemyDeathPoint : "+correctPlayerPos.z);

			}

		}

	}

	void Update() {
		if (!photonView.isMine) {

			// Lerp with t = 1 returns the target, so the pose snaps to the latest received values.
			// The rotation is skipped when its w is NaN.
			transform.position = Vector3.Lerp(transform.position, correctPlayerPos, 1f);
			qtr = Quaternion.Lerp(transform.rotation, correctPlayerRot, 1f);
			
			if(float.IsNaN(qtr.w)) {
				return;
			} else {
				transform.rotation = qtr;
			}

		}
	}

}
