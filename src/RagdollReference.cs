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
		foreach(Rigidbody col in vehicleRigidbodies){						
			col.isKinematic = false;
			col.rigidbody.velocity = Vector3.zero;
			col.AddForce(0,200,0,ForceMode.Impulse);
		}
	}
}
