using UnityEngine;

/// <summary>
/// A frame of gameplay buttons that can be shown, enabled and scaled as a whole.
/// Base of the tilt, pause and move button frames.
/// </summary>
public abstract class ButtonFrame : MonoBehaviour, IToggledGui
{
	public void SetVisible(bool state)
	{
		gameObject.SetActive(state);
	}

	public bool IsVisible()
	{
		return gameObject.activeSelf;
	}

	public void SetEnable(bool state)
	{
		foreach(UIButton button in GetComponentsInChildren<UIButton>(true))
		{
			button.SetControlState(state ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		}
	}

	public void Resize(float size)
	{
		transform.localScale = Vector3.one * size;
	}
}
