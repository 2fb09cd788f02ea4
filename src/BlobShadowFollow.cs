using UnityEngine;

/// <summary>
/// Keeps a blob shadow under its target, at the shadow's own height.
/// </summary>
public class BlobShadowFollow : MonoBehaviour
{
	public Transform target;

	void LateUpdate()
	{
		if(target != null)
		{
			transform.position = new Vector3(target.position.x, transform.position.y, target.position.z);
		}
	}
}
