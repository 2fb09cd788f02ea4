using UnityEngine;

public class RotateForever : MonoBehaviour
{
	// Degrees per second around the y axis.
	public float speed = 90f;

	void Update()
	{
		transform.Rotate(0f, speed * Time.deltaTime, 0f);
	}
}
