/*
 * Holds the in-game tilt, move and pause button frames as a scene singleton and forwards
 * visibility, enable and resize calls to all three. The instance property and Exists find the
 * component on first use and run its Awake early so it registers itself. Flags on Awake and Start
 * stop either from running twice. After Start, the six move and tilt buttons stay disabled until
 * ActivateButton is called.
 */
using UnityEngine;

public class GamePlayButtonsController : MonoBehaviour, IToggledGui {
	
	private MoveButtonController buttons;
	private static GamePlayButtonsController s_Instance;
	public TiltButtonController tiltButtonFrame;
	public MoveButtonController moveButtonFrame;
	public PauseButtonController pauseButtonFrame;
	protected bool m_started;
	protected bool m_awake;
	
	
	public static GamePlayButtonsController instance
	{
		get 
		{
			if( s_Instance == null )
			{
				// Calling Awake here registers the found component before Unity's own Awake runs;
				// m_awake then turns Unity's call into a no-op.
				GamePlayButtonsController found = FindObjectOfType( typeof( GamePlayButtonsController ) ) as GamePlayButtonsController;
				if( found != null )
					found.Awake();
				
				s_Instance = found;
				if( s_Instance == null && (Application.isEditor) )
				{
					Debug.LogError( "Could not locate a GamePlayButtonsController object."
					               + "You have to have exactly one GamePlayButtonsController in the scene." );
				}
			}
			
			return s_Instance;
		}
	}
	
	/// <summary>
	/// The same lookup as instance but without the editor error, for callers that only ask whether
	/// one exists.
	/// </summary>
	public static bool Exists()
	{
		if ( s_Instance == null )
		{
			GamePlayButtonsController found = FindObjectOfType(typeof(GamePlayButtonsController)) as GamePlayButtonsController;
			if ( found != null ) 
				found.Awake();
			
			s_Instance = found;
		}
		
		return s_Instance != null;
	}
	
	public void OnDestroy(){
		// Clearing the static reference makes the next access search the scene again.
		s_Instance = null;
	}
	
	void Awake()
	{
		if( m_awake )
			return;
		
		m_awake = true;
		
		// A later component that finds one already registered removes only itself, not its
		// GameObject.
		if( s_Instance != null )
		{
			Debug.LogError( "You can only have one instance of this singleton object in existence." );
			Destroy( this );
		}
		else
		{
			s_Instance = this;
		}
	}
	
	// Use this for initialization
	void Start () {
		
		if( m_started )
			return;
		
		m_started = true;
		
		// ActivateButton and DeactivateButton go through buttons, so they need Start to have run
		// first.
		buttons = moveButtonFrame.GetComponent<MoveButtonController>();
		DeactivateButton();
		
	}
	
	public void DeactivateButton()
	{
		buttons.moveReverseButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		buttons.moveReverseButtonAlt.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		buttons.moveForwardButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		buttons.moveForwardButtonAlt.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		buttons.tiltBackButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		buttons.tiltFrontButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
	}
	
	public void ActivateButton()
	{
		buttons.moveReverseButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		buttons.moveReverseButtonAlt.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		buttons.moveForwardButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		buttons.moveForwardButtonAlt.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		buttons.tiltBackButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		buttons.tiltFrontButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
	}
	
	
	
	// Update is called once per frame
	void Update () {
	}
	
	
	public void SetVisible(bool state) {
		tiltButtonFrame.SetVisible(state);
		moveButtonFrame.SetVisible(state);
		pauseButtonFrame.SetVisible(state);
	}
	
	/// <summary>
	/// Only the tilt frame is checked; SetVisible keeps all three in step.
	/// </summary>
	public bool IsVisible() {
		return tiltButtonFrame.IsVisible();
	}
	
	public void SetEnable(bool state)
	{
		tiltButtonFrame.SetEnable(state);
		moveButtonFrame.SetEnable(state);
		pauseButtonFrame.SetEnable(state);
	}
	
	// param size: value from 0.0 to 1.0
	public void Resize(float size)
	{
		// Maps 0..1 onto 0.5..1: 0 gives 0.5, 0.4 gives 0.7 and 1 gives 1. The clamp caps larger
		// sizes at 1 and turns sizes below -1 into 0.
		float val=size/2+0.5f;
		val=Mathf.Clamp01(val);
		
		tiltButtonFrame.Resize(val);
		moveButtonFrame.Resize(val);
		pauseButtonFrame.Resize(val);
	}
}
