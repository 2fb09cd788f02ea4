/*
 * Scrolls a tread texture each frame by the reference wheel's spin, setting the accumulated offset
 * on one material of this renderer.
 */
using UnityEngine;

public class TrackScroller : MonoBehaviour
{
	public Rigidbody wheelReference;

	public int materialIndex;

	public Vector2 uvAnimationRate = new Vector2(1f, 0f);

	public string textureName = "_MainTex";

	private Vector2 uvOffset = Vector2.zero;

	private void LateUpdate()
	{
		// The offset grows by x angular velocity times 0.001 each frame: 50 rad/s adds 0.05.
		uvOffset += new Vector2(wheelReference.angularVelocity.x * 0.001f, 0f);
		Debug.Log("WheelVelo : " + wheelReference.angularVelocity);
		if (renderer.enabled)
		{
			renderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
		}
	}
}
