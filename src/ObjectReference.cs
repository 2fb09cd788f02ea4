/*
 * Rebuilds a track module's obstacles from prefabs. InitObjects clones a bridge and any bark
 * pieces from Resources, copying each placeholder transform's position, rotation, parent and
 * scale, and hides the listed diamonds. The clones are remembered so that CleanUp can destroy
 * them, which lets a module be set up and cleared again.
 */
using UnityEngine;
using System.Collections.Generic;


public class ObjectReference : MonoBehaviour
{
	public Transform modulEnd;
	public Transform gas;	
	public Transform bridge;
	private GameObject newBridge;
	private bool isRotated = true;
	public List<GameObject> diamonds = new List<GameObject>();
	public List<Transform> barks = new List<Transform>();
	public List<GameObject> coins = new List<GameObject>();
	private List<GameObject> newBarks = new List<GameObject>();
	public List<Collider> waterColliders = new List<Collider>();

	void Start(){
		if(!isRotated){
			foreach(GameObject go in coins){
				go.AddComponent<RotateForever>();
			}
			isRotated = true;
		}
	}
	public void ActivateCoinCollider(){		
		foreach(GameObject coin in coins){
			coin.collider.isTrigger = false;
			// Every coin needs a BoxCollider. The size is fixed rather than scaled, and turning
			// off isTrigger makes coins solid.
			coin.GetComponent<BoxCollider>().size = new Vector3(0.55f, 0.15f, 0.55f);
		}
	}	
	public void InitObjects(){
		if(bridge != null){
			Object resource = Resources.Load("Prefabs/_InGame/_Track/_obstacles/bridge");
			newBridge = (GameObject)Instantiate(resource, bridge.position, bridge.rotation);
			newBridge.transform.parent = bridge.parent;
			newBridge.transform.localScale = bridge.localScale;
			Debug.Log("NEW BRIDGE!");
		}
		if(barks.Count > 0){
			Object barkResource = Resources.Load("Prefabs/_InGame/_Terrains/_World_05/05_bark");
			foreach(Transform bark in barks){				
				GameObject newbark = (GameObject)Instantiate(barkResource, bark.position, bark.rotation);
				newbark.transform.parent = bark.parent;
				newbark.transform.localScale = bark.localScale;
				// Only clones go into newBarks, never the placeholders, so CleanUp leaves the
				// scene's own objects alone.
				newBarks.Add(newbark);
				Debug.Log("NEW BARK!");
			}
		}
		if(diamonds.Count > 0){
			foreach(GameObject go in diamonds){
				go.SetActive(false);
			}
		}
	}
	public void CleanUp(){
		Destroy(newBridge);
		foreach(GameObject go in newBarks){
			Destroy(go);
		}
		newBarks.Clear();		
	}
}
