using UnityEngine;

public class GuiCameraRescale : MonoBehaviour
{
    private bool isRescaled = false; //We only must do this once!

    //Global access point
	private static GuiCameraRescale s_Instance;
	
    //Normal self set aspect ratio
    private float normalAspectRatio = 1.5f;

    //Normal self set orthograhicSize
    public float normalWidth = 1152.0f;

    //All references to GUICameraRescale point to this instance
    public static GuiCameraRescale Instance
    {
		get
		{
			if (s_Instance == null)
			{
				s_Instance = (GuiCameraRescale) FindObjectOfType(typeof (GuiCameraRescale));
				if (s_Instance != null)
				{
					// Calling Awake here rescales even if Unity's own Awake on this object hasn't
					// run yet. isRescaled turns the later call into a no-op.
					s_Instance.Awake();
				}
	   
				if (s_Instance == null && Application.isEditor)
				{
					Debug.LogError("Could not locate a GUICameraRescale object. You have to have exactly one GUICameraRescale in the scene.");  
				}
			}
			return s_Instance;
		}
    }

    void OnEnable ()
    {

    }

    // Use this for initialization
    void Awake()
    {
        if (!isRescaled)
        {
            Rescale();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
	
    }

    //Do it
    public void Rescale()
    {
        if (!isRescaled)
        {
			EZCameraSettings[] cameraArray = UIManager.instance.uiCameras;
			
			foreach ( EZCameraSettings cameraSettings in cameraArray) 
			{
				Camera camera = cameraSettings.camera;
				if (camera.aspect < normalAspectRatio && camera.isOrthoGraphic)
				{
					// orthographicSize is half the visible height, so the visible width is 2 *
					// size * aspect and this keeps it at normalWidth. Example: aspect 1.333 gives
					// 1152 / 2.667 = 432. Cameras with aspect 1.5 or wider keep their size.
					camera.orthographicSize = normalWidth / (camera.aspect * 2);
				}
			}
        }
        isRescaled = true;
    }
}
