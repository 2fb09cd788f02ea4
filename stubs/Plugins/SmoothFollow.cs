// Stand-in for the camera-follow script: each LateUpdate it moves its object behind the target
// (distance along the target's heading) and above it (height), damped, and looks at the target.
using System;
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public Transform target;
	public float distance = 10f;
	public float height = 5f;
	public float damping = 2f;

	void LateUpdate()
	{
		if (target == null) return;
		float k = Math.Min(1f, damping * Time.deltaTime);
		float yaw = transform.eulerAngles.y;
		float wantedYaw = target.eulerAngles.y;
		float d = (wantedYaw - yaw) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		yaw += d * k;
		float y = transform.position.y;
		y += (target.position.y + height - y) * k;
		Vector3 pos = target.position - Quaternion.Euler(0f, yaw, 0f) * Vector3.forward * distance;
		transform.position = new Vector3(pos.x, y, pos.z);
		transform.LookAt(target);
	}
}
