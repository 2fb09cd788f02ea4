using UnityEngine;
using System.Collections.Generic;

public class GuiHideController : MonoBehaviour 
{
	public enum eHideType {UNKNOWN, INSTANT, EASEINEXPO, EASEOUTEXPO, EASEINOUTEXPO}
	public enum eHideDirection {NONE, CLOSEST_RECTSIDE, CLOSEST_CORNER, LEFT, TOP_LEFT, TOP, TOP_RIGHT, RIGHT, BOTTOM_RIGHT, BOTTOM, BOTTOM_LEFT}

	// Reference to the adjust to screen positioning, mandatory if the hiding positions are
	// relative to the screen (which they usually are)
	private GuiScreenReposition guiReposition;

	private bool isMovingToHide = false;
	private bool isWaitingToInvokeMethod = false;
	private bool isHidden = false;
	private float hidingTime = 0;
	private bool isInitialized = false;

	public bool hideAtStart = false;
	private bool hideAtStartDone = false;

	// The hiding timeout, this is currently hardcoded
	private float hidingTimeout = 1.1f;

	public Vector3 hidePosition;
	public Vector3 showPosition;

	public eHideType hideType = eHideType.UNKNOWN;
	public eHideDirection hideDirection = eHideDirection.NONE;

	// The method to invoke after the hiding transition
	public MonoBehaviour invokeAfterHideScript;
	public MonoBehaviour invokeAfterShowScript;
	public string methodToInvokeAfterHide;
	public string methodToInvokeAfterShow;
	public float delayToInvokeAfterHide;
	public float delayToInvokeAfterShow;

	// Handle to GameObject to HideGUI controller map, so that we are able to
	// hide the GUI elements without having a direct reference to the corresponding script
	private static Dictionary<string, GuiHideController> hideGuiDict = new Dictionary<string, GuiHideController>();
	
	// Property that makes the GUI hide or show. The show and hide positions are automatically
	// calculated from the starting position of the GUI element
	public bool Hide
	{
		get { return isHidden; }
		set 
		{
			if(isInitialized == true)
			{
				// Requests for the state already held, or made while a slide is still timing, are
				// dropped.
				if(isHidden != value && isMovingToHide == false)
				{
					// HideGui must run before isMovingToHide is set, because it only starts a
					// tween while that flag is false.
					HideGui(value);
					isHidden = value;
					
					if(hideType != eHideType.INSTANT)
					{
						isMovingToHide = true;
					}
					
					// We already want to invoke the after method when we are waiting for the hide
					// animation, or directly when we are hiding instantly
					isWaitingToInvokeMethod = true;
					if(hideType == eHideType.INSTANT)
					{
						InvokeAfter();
					}
					
					hidingTime = 0;
				}
			}
			else
			{
				Debug.LogError("The hiding and showing positions are not initialized! Cannot set hide value!");
			}
		}
	}

	public static void HideGui(string gameObjectName, bool state)
	{
		// Throws KeyNotFoundException when no controller is registered under that GameObject name.
		hideGuiDict[gameObjectName].Hide = state;
	}

	public static void HideImmediately(string gameObjectName, bool state)
	{
		hideGuiDict[gameObjectName].HideImmediately(state);
	}
	
	public bool IsMovingToHide
	{
		get { return isMovingToHide; }
	}
	
	void Awake ()
	{
		guiReposition = gameObject.GetComponent<GuiScreenReposition>();
		
		// Keyed by GameObject name. A second controller on an object with the same name makes Add
		// throw ArgumentException.
		hideGuiDict.Add(gameObject.name, this);
	}
	
	// Use this for initialization
	void Start () 
	{
		// Both positions are captured once here, so later moves of the element are not picked up.
		SetShowPosition();
		SetHidePosition();
		
		isInitialized = true;
	}
	
	// Update is called once per frame
	void Update()
	{	
  		if(hideAtStart == true && hideAtStartDone == false)
		{
			// Done in Update because positions are only captured in Start. Calling HideImmediately
			// before that only logs an error.
			HideImmediately(true);
			hideAtStartDone = true;
		}

		if(isMovingToHide == true)
		{
			hidingTime += Time.deltaTime;

			// The after-callbacks fire on this fixed timeout, not on iTween's own completion.
			if(hidingTime > hidingTimeout)
			{
				isMovingToHide = false;

				if(isWaitingToInvokeMethod == true)
				{
					InvokeAfter();
				}
			}
		}
 	}

	void OnDestroy()
	{
		hideGuiDict.Remove(gameObject.name);
	}

	// Set the showing position
	void SetShowPosition()
	{
		// Set this from the starting position
		if(guiReposition == null || guiReposition.isRelativeToScreen == false)
		{
			showPosition = transform.position;
		}
		else
		{
			showPosition = guiReposition.GetPosition();
		}
	}
	
	// Set the hiding position
	void SetHidePosition()
	{
		if(guiReposition == null)
		{
			// Without a GuiScreenReposition, the hide position is the current one shifted by the
			// screen resolution in pixels on both axes.
			hidePosition = new Vector3(transform.position.x + Screen.currentResolution.width, 
				                       transform.position.y + Screen.currentResolution.height,
				                       transform.position.z);
		}
		else
		{			
			hidePosition = guiReposition.GetHidePosition(hideDirection);
		}
	}

	// Hide the GUI elements
	void HideGui(bool hide)
	{
		// Only INSTANT skips the tween. UNKNOWN still tweens, with an empty easing name.
		string easingType = string.Empty;
		
		switch(hideType)
		{
			case eHideType.EASEINEXPO:
				easingType = "easeInExpo";
				break;
				
			case eHideType.EASEOUTEXPO:
				easingType = "easeOutExpo";
				break;
				
			case eHideType.EASEINOUTEXPO:
				easingType = "easeInOutExpo";
				break;
		}
		
		if(isMovingToHide == false)
		{
			if(hideType == eHideType.INSTANT)
			{		
				HideImmediately(hide);
			}
			else if(hide == true)
			{
				iTween.MoveTo(gameObject, iTween.Hash("position", hidePosition, "easeType", easingType, 
				                                      "loopType", "none"));
			}
			else
			{
				iTween.MoveTo(gameObject, iTween.Hash("position", showPosition, "easeType", easingType, 
				                                      "loopType", "none"));
			}
		}
	}
	
	// Hides the GUI elements immediately
	public void HideImmediately(bool state)
	{	
		if(isInitialized == true)
		{
			if(state == true)
			{
				// Snaps directly. isWaitingToInvokeMethod is left as it is, and no callback is
				// invoked from here.
				transform.position = hidePosition;
			}
			else
			{
				transform.position = showPosition;
			}
			
			isHidden = state;
			isMovingToHide = false;
		}
		else
		{
			Debug.LogError("The hiding and showing positions are not initialized! Cannot set hide value!");
		}
	}
	
	void InvokeAfter()
	{
		if(isWaitingToInvokeMethod == true)
		{
			if(isHidden == true)
			{
				if(invokeAfterHideScript != null)
				{
					invokeAfterHideScript.Invoke(methodToInvokeAfterHide, delayToInvokeAfterHide);
				}
			}
			else
			{
				if(invokeAfterShowScript != null)
				{
					invokeAfterShowScript.Invoke(methodToInvokeAfterShow, delayToInvokeAfterShow);
				}
			}
			
			// Clear the flag
			isWaitingToInvokeMethod = false;
		}
	}
}
