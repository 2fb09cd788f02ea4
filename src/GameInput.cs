/*
 * Holds throttle and tilt values from -1 to 1 for the rest of the game. In each Update they are
 * read from the Vertical and Horizontal axes, unless useGUIasInput is set, in which case the Move
 * and Tilt methods set them. A release timer starts at zero on any input and counts up after
 * throttle is released. The static instance finds the component in the scene on first use and runs
 * its Awake early.
 */
using UnityEngine;

public class GameInput : MonoBehaviour 
{
	private float forwardBackward;
	
	private float rightLeft;
		
	/// <summary>
	/// When true, Update does not overwrite the values, so those set by the Move and Tilt methods
	/// persist.
	/// </summary>
	public bool useGUIasInput = false;
	
	float maxReleaseTime = 0.2f;
	
	/// <summary>
	/// -1 means not timing, 0 means input is held, and a positive value is seconds since the
	/// throttle was released.
	/// </summary>
	float releaseMoveInputTime = -1f;
	
	public bool isInputActive = true;
	
    //instance holding this script
    private static GameInput s_Instance = null;

    /// true if Start() has been run
    protected bool m_started = false;

    /// true if Awake() has been run
    protected bool m_awake = false;
	
	public float ForwardBackward{
		get{return forwardBackward;}
		set{forwardBackward = value;}
	}
	
	public float RightLeft{
		get{return rightLeft;}
		set{rightLeft = value;}
	}
	
	public void MoveForward () 
	{
		forwardBackward = 1.0f;
	}
	
	public void MoveBackward () 
	{
		forwardBackward = -1.0f;
	}
	
	public void MoveStop () 
	{
		forwardBackward = 0.0f;
	}
	
	public void TiltRight () 
	{
		rightLeft = 1.0f;
	}
	
	public void TiltLeft () 
	{
		rightLeft = -1.0f;
	}
	
	public void TiltStop() 
	{
		rightLeft = 0.0f;
	}
	
    /// Returns the singleton.
    public static GameInput instance {
        get {
            if (s_Instance == null) {
                // simple way to locate the singleton instance
                GameInput found = FindObjectOfType(typeof(GameInput)) as GameInput;
                // Awake runs here so the instance is registered before Unity calls it, and m_awake
                // makes that later call return at once.
                if (found != null)
                    found.Awake();
                s_Instance = found;
                if (s_Instance == null && Application.isEditor)
                    Debug.LogError("Could not locate a GameInput object. You have to have exactly one GameInput in the scene.");
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Same lookup as the instance property, but it reports absence without logging an error.
    /// </summary>
    public static bool Exists() {
        // simple way to locate the singleton instance
        if (s_Instance == null) {
            GameInput found = FindObjectOfType(typeof(GameInput)) as GameInput;
            if (found != null)
                found.Awake();
            s_Instance = found;
        }
        return (s_Instance != null);
    }

    //delete all references to this singleton
    public void OnDestroy() {
        // Clearing the static reference makes the next access search the scene again.
        s_Instance = null;
    }

    /// Make sure the singleton is set.
    void Awake() {
        if (m_awake)
            return;

        m_awake = true;

        // A second instance logs an error but stays in the scene and does not replace the first.
        if (s_Instance != null)
            Debug.LogError("You can only have one instance of this singleton object in existence.");
        else
            s_Instance = this;
    }

    void Start () {
        if (m_started)
            return;
        m_started = true;
    }

    void Update () {

		// When input is inactive, the last values are kept unchanged.
		if (isInputActive)
        {
			if(!useGUIasInput){
				forwardBackward = Input.GetAxis ("Vertical");
	            rightLeft = Input.GetAxis ("Horizontal");
			}
						
			// SingleMove and ReleaseTime
			// Right
			if (rightLeft > 0.0f)
            {
				releaseMoveInputTime = 0.0f;
			}
			// Left
			else if (rightLeft < 0.0f)
            {
				releaseMoveInputTime = 0.0f;
			}

			// Up
			if (forwardBackward > 0.0f)
            {
				releaseMoveInputTime = 0.0f;
			} 
			// Down
			else if (forwardBackward < 0.0f)
            {
				releaseMoveInputTime = 0.0f;
			}
			// Idle
			else if (releaseMoveInputTime > -1.0f)
            {
				releaseMoveInputTime += Time.deltaTime;

				if (releaseMoveInputTime > maxReleaseTime)
                {
					releaseMoveInputTime = -1.0f;
				}
			}
		}
    }
}
