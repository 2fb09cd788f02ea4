/*
 * Binds each move and tilt button to GameInput once, when the frame starts. Forward and reverse
 * each have a second button with the same actions, so either one drives the vehicle. A button that
 * is left unassigned is skipped.
 */
using System;
using UnityEngine;

/// <summary>
/// The move and tilt buttons: pressing one drives GameInput, lifting the finger
/// (the kit reports RELEASE, TAP or RELEASE_OFF) stops that input.
/// </summary>
public class MoveButtonController : ButtonFrame
{
	public UIButton moveReverseButton, moveReverseButtonAlt;
	public UIButton moveForwardButton, moveForwardButtonAlt;
	public UIButton tiltBackButton, tiltFrontButton;

	void Start()
	{
		Bind(moveForwardButton, () => GameInput.instance.MoveForward(), () => GameInput.instance.MoveStop());
		Bind(moveForwardButtonAlt, () => GameInput.instance.MoveForward(), () => GameInput.instance.MoveStop());
		Bind(moveReverseButton, () => GameInput.instance.MoveBackward(), () => GameInput.instance.MoveStop());
		Bind(moveReverseButtonAlt, () => GameInput.instance.MoveBackward(), () => GameInput.instance.MoveStop());
		Bind(tiltBackButton, () => GameInput.instance.TiltLeft(), () => GameInput.instance.TiltStop());
		Bind(tiltFrontButton, () => GameInput.instance.TiltRight(), () => GameInput.instance.TiltStop());
	}

	void Bind(UIButton button, Action press, Action release)
	{
		if(button == null)
			return;
		button.AddInputDelegate(delegate(ref POINTER_INFO ptr)
		{
			// Other events, such as NO_CHANGE, call neither action, so a held button keeps its
			// input running until the finger is lifted.
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
				press();
			else if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP
				|| ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
				release();
		});
	}
}
