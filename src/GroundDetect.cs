/*
 * Sets onGround while this object touches anything tagged Untagged, through trigger or collision
 * callbacks. Trigger contact also runs a stuck timer: groundTime is stamped on trigger enter and
 * exit, and a trigger stay lasting over three seconds starts the game manager's stuck count.
 */
using UnityEngine;

public class GroundDetect : MonoBehaviour
{
	public bool onGround;
	float		groundTime;
	bool		isStuck;

	// Use this for initialization
	void Start () 
	{
		 
	}

	void OnTriggerEnter(Collider collision)
	{
		if (collision.transform.tag == "Untagged") 
		{
			Debug.Log("CountTrigger : " + transform.root);
			Debug.Log("CountTransform : " + transform);
			Debug.Log("CollidesTrigger : " + collision);

			onGround = true;

			groundTime = Time.time;
		}
	}
	
	void OnTriggerStay(Collider collision)
	{
		if (collision.transform.tag == "Untagged") 
		{
			onGround = true;

			if( !isStuck)
			{
				// With entry at 10.0 s, the first stay after 13.0 s starts the count; isStuck then
				// blocks repeats until exit.
				if( Time.time - groundTime > 3)
				{
					isStuck = true;
					Debug.Log("Stay CountTrigger : " + transform.root);
					Debug.Log("Stay CountTransform : " + transform);
					Debug.Log("Stay CollidesTrigger : " + collision);
					GameManager.instance.StartStuckCount();
					Debug.Log ("Start Counting");
				}
			}
		}
	}
	
	void OnTriggerExit(Collider collision)
	{
		if (collision.transform.tag == "Untagged") 
		{
			onGround = false;
			isStuck = false;
			// The count is cancelled only in level index 4 and above.
			if( Application.loadedLevel>=4)
			{
				GameManager.instance.CancelStuckCount();
			}
			groundTime = Time.time;
		}

	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.transform.tag == "Untagged") 
		{
			onGround = true;
		}
	}
	
	void OnCollisionStay(Collision collision)
	{
		if (collision.transform.tag == "Untagged") 
		{
			onGround = true;
		}
	}
	
	void OnCollisionExit(Collision collision)
	{
		if (collision.transform.tag == "Untagged") 
		{
			onGround = false;
		}
		
	}
}
