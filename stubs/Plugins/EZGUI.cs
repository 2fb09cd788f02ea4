// Stand-in for the sprite GUI kit: small components that hold the state the game reads and writes
// (sprite sizes, texts, button states and input delegates, slider/progress values, toggle states,
// the GUI cameras). Nothing is drawn. The host presses a button by calling UIButton.OnInput.
using System;
using UnityEngine;

[Serializable]
public class EZCameraSettings
{
	public Camera camera;
}

public class UIManager : MonoBehaviour
{
	static UIManager s_instance;

	public static UIManager instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = (UIManager)FindObjectOfType(typeof(UIManager));
				if (s_instance == null)
					s_instance = new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_instance;
		}
	}

	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];
	Camera m_rayCamera;

	// The camera GUI rays are cast from: the first UI camera unless one is set.
	public Camera rayCamera
	{
		get
		{
			if (m_rayCamera == null && uiCameras != null && uiCameras.Length > 0 && uiCameras[0] != null)
				return uiCameras[0].camera;
			return m_rayCamera;
		}
		set { m_rayCamera = value; }
	}

	void Awake()
	{
		if (s_instance == null) s_instance = this;
	}
}

public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
}

public class PackedSprite : SpriteRoot
{
}

public class SpriteText : SpriteRoot
{
	public string text = "";

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, RELEASE_OFF }

	public INPUT_EVENT evt;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class UIButton : SpriteRoot
{
	public enum CONTROL_STATE { NORMAL, ACTIVE, DISABLED }

	CONTROL_STATE m_state = CONTROL_STATE.NORMAL;
	EZInputDelegate inputDelegates;

	public CONTROL_STATE controlState { get { return m_state; } }

	public void SetControlState(CONTROL_STATE s)
	{
		m_state = s;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegates += del;
	}

	// The kit's touch dispatch: a press makes the button ACTIVE, a release/tap makes it NORMAL again,
	// then the input delegates get the event. A DISABLED button ignores input.
	public void OnInput(POINTER_INFO.INPUT_EVENT evt)
	{
		if (m_state == CONTROL_STATE.DISABLED) return;
		if (evt == POINTER_INFO.INPUT_EVENT.PRESS)
			m_state = CONTROL_STATE.ACTIVE;
		else if (evt == POINTER_INFO.INPUT_EVENT.RELEASE || evt == POINTER_INFO.INPUT_EVENT.TAP
			|| evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
			m_state = CONTROL_STATE.NORMAL;
		POINTER_INFO ptr = new POINTER_INFO { evt = evt };
		if (inputDelegates != null) inputDelegates(ref ptr);
	}
}

public class UIStateToggleBtn : SpriteRoot
{
}

public class UISlider : SpriteRoot
{
	public float value;

	public float Value
	{
		get { return value; }
		set { this.value = Math.Clamp(value, 0f, 1f); }
	}
}

public class UIProgressBar : SpriteRoot
{
}
