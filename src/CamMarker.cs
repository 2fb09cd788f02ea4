/*
 * Keeps one scene-wide CamMarker reachable through a static instance, finding it in the scene if
 * it is asked for before its own Awake has run. The m_awake and m_started flags let Awake and
 * Start be forced early without running twice. Awake caches the SmoothFollow on this object and
 * the Skybox on the main camera for GetCameraFollow and SetSkybox. UseIntroCamera and
 * UseMainCamera switch the enabled camera and toggle the top and bottom GUI together.
 */
using UnityEngine;

public class CamMarker : MonoBehaviour
{
		public Camera mainCamera;
		public Camera introCamera;
		public Camera vehicleCamera;
		private SmoothFollow smoothFollowComp;
		private Skybox skyboxComp;

		/// <summary>
		/// Singleton functionality
		/// </summary>
		private static CamMarker s_Instance;

		public static CamMarker instance {
				get {
						if (s_Instance == null) {
								CamMarker found = (CamMarker)FindObjectOfType (typeof(CamMarker));
								if (found != null) {
										// Calling Awake here registers s_Instance and caches
										// components ahead of Unity, and the m_awake guard turns
										// Unity's own later Awake into a no-op.
										found.Awake ();
								}
								s_Instance = found;
								if (s_Instance == null && Application.isEditor) {
										Debug.LogError ("Could not locate a CamMarker object. You have to have exactly one CamMarker in the scene.");
								}
						}
						return s_Instance;
				}
		}

		public static bool Exists ()
		{
				if (s_Instance == null) {
						CamMarker found = (CamMarker)FindObjectOfType (typeof(CamMarker));
						if (found != null) {
								found.Awake ();
						}
						s_Instance = found;
				}
				return (s_Instance != null);
		}

		public void OnDestroy ()
		{
				// Clearing the reference makes the next access search the scene again instead of
				// returning a destroyed object.
				s_Instance = null;
		}

		void Awake ()
		{
				if (m_awake) {
						return;
				}
				m_awake = true;
 
				// Only one instance of the singleton can exist
				if (s_Instance != null) {
						// A second instance still caches its own components below, but s_Instance
						// keeps the first one.
						Debug.LogError ("You can only have one instance of this singleton object in existence.");
				} else {
						s_Instance = this;
				}
				
				smoothFollowComp = gameObject.GetComponent<SmoothFollow> ();
				// mainCamera must be assigned before Awake runs, because its Skybox is read here.
				skyboxComp = mainCamera.GetComponent<Skybox> ();
		}

		protected bool m_started = false;
		protected bool m_awake = false;

		void Start ()
		{
				if (m_started) {
						return;
				}
				m_started = true;
				
				// The scene starts on the intro camera with the GUI hidden until UseMainCamera is
				// called.
				UseIntroCamera ();
		}

		public void UseIntroCamera ()
		{
				mainCamera.enabled = false;
				introCamera.enabled = true;
				GameManager.instance.GUIList.topGUI.gameObject.SetActive (false);
				GameManager.instance.GUIList.bottomGUI.gameObject.SetActive (false);
		}

		public void UseMainCamera ()
		{
				introCamera.enabled = false;
				mainCamera.enabled = true;
				GameManager.instance.GUIList.topGUI.gameObject.SetActive (true);
				GameManager.instance.GUIList.bottomGUI.gameObject.SetActive (true);
		}

		public SmoothFollow GetCameraFollow ()
		{
				return smoothFollowComp;
		}

		public void SetSkybox (Material skyMat)
		{
				skyboxComp.material = skyMat;
		}

		void Update ()
		{
		}
}
