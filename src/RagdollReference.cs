/*
 * Switches a character and its vehicle from animated to physics-driven motion. Colliders turn
 * solid, their rigidbodies stop being kinematic, and the vehicle bodies are launched upward.
 */
using UnityEngine;

public class RagdollReference : MonoBehaviour
{
	public Collider[] colliders;
	public Rigidbody[] vehicleRigidbodies;
	void Start(){
	}
	public void ActivateRagdoll(){
		foreach(Collider col in colliders){						
			col.enabled = true;
			col.isTrigger = false;
		}
	}
	public void ActivateRigidbody(){
		foreach(Collider col in colliders){						
			col.rigidbody.isKinematic = false;
		}
	}
	public void ActivateVehicleRigidbody(){
		foreach(Rigidbody vehicleRigidbody in vehicleRigidbodies){						
			vehicleRigidbody.isKinematic = false;
			// Zeroing the velocity first makes the 200-unit upward impulse give the same launch
			// whatever the earlier motion.
			vehicleRigidbody.velocity = Vector3.zero;
			vehicleRigidbody.AddForce(0,200,0,ForceMode.Impulse);
		}
	}
}
