/*
 * Groups ground probes by the root object they sit under, so callers can ask whether every probe
 * of a root is on terrain. Each probe registers itself in the shared static dictionary on Start.
 * In each FixedUpdate it casts rays and records whether one hit a collider tagged Terrain.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroundDetection:MonoBehaviour
{
	/// <summary>
	/// Keyed by root GameObject; probes under the same root share one list.
	/// </summary>
	public static Dictionary<GameObject, List<GroundDetection>> groundDetectorDictionary =
            new Dictionary<GameObject, List<GroundDetection>>();

    bool isOnTerrain;
	public bool IsOnTerrain
	{
		get{return isOnTerrain;}
	}

	private GameObject parentObj;

	public WheelCollider wheelCollider;

	// Use this for initialization
	void Start () 
	{	
		Create(transform.root.gameObject);
	
	}

	// Update is called once per frame
	void Update () 
	{
	}

	void FixedUpdate()
	{
		DetectTerrain();
	}


	public static bool IsAllWheelOnTerrain(GameObject parentGo)
	{
		List<GroundDetection> detectorList;
		// A root with no list, or an empty one, counts as all on terrain.
		if(groundDetectorDictionary.TryGetValue(parentGo, out detectorList))
		{
			foreach(GroundDetection detector in detectorList)
			{
				if(!detector.isOnTerrain)
					return false;
			}
		}
		return true;
	}

	public void Create(GameObject parentGo)
	{ parentObj = parentGo;
		List<GroundDetection> detectorList = null;
		if(!groundDetectorDictionary.ContainsKey(parentGo))
		{
			detectorList = new List<GroundDetection>();
			groundDetectorDictionary.Add(parentGo,detectorList);
		}
		else
		{
			detectorList = groundDetectorDictionary[parentGo];
		}

		detectorList.Add(this);
	}

	void DetectTerrain()
	{
		RaycastHit hit;

		// Tries down, then left, then right along the root's axes, stopping at the first Terrain
		// hit. Each ray reaches half the collider's height plus 0.2, so a collider 1 unit tall
		// gives 0.7.
		if (Physics.Raycast (transform.position, -parentObj.transform.up, out hit ,GetComponent<Collider>().bounds.extents.y+0.2f)) 
		{
			if( hit.collider.CompareTag("Terrain"))
			{
				isOnTerrain = true;
				return;
			}
			else
			{
				isOnTerrain =false;
			}

		}
		else
		{
			isOnTerrain = false;
		}

		if(Physics.Raycast (transform.position, -parentObj.transform.right, out hit ,GetComponent<Collider>().bounds.extents.y+0.2f))
		{
			if( hit.collider.CompareTag("Terrain"))
			{
				isOnTerrain = true;
				return;
			}
			else
			{
				isOnTerrain =false;
			}
			
		}
		else
		{
			isOnTerrain = false;
		}
		if(Physics.Raycast (transform.position, parentObj.transform.right, out hit ,GetComponent<Collider>().bounds.extents.y+0.2f))
		{
			if( hit.collider.CompareTag("Terrain"))
			{
				isOnTerrain = true;
				return;
			}
			else
			{
				isOnTerrain =false;
			}
			
		}
		else
		{
			isOnTerrain = false;
		}
	}
}
