/*
 * In test builds only, shows timeOut after 600 real-time seconds. Other builds deactivate the
 * root.
 */
using UnityEngine;

public class TimeOut : MonoBehaviour
{		
	public GameObject timeOut;
	void Start(){
		DontDestroyOnLoad(transform.parent.gameObject);
		timeOut.SetActive(false);
		if(!Database.isTestBuild){
			transform.root.gameObject.SetActive(false);
		}
	}
	void Update(){
		if(Time.realtimeSinceStartup > 600.0f){
			timeOut.SetActive(true);
		}
	}
}
