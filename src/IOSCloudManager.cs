/*
 * Lazily created singleton: the first read of instance with none set builds a GameObject named
 * IOSCloudManager and adds this component. Awake and Start are empty.
 */
using UnityEngine;

public class IOSCloudManager : MonoBehaviour {

	

	private static IOSCloudManager _instance;
	
	public static IOSCloudManager instance
	{
		get
		{
			if(_instance == null) { 
				
				GameObject go = new GameObject ("IOSCloudManager");
				_instance = go.AddComponent<IOSCloudManager>();
			}			
			
			return _instance;
		}
	}


	public  bool isLoaded = false;
	int lastData = 0;

	void Awake() {
	
	}


	void Start() {

	}




}
