/*
 * On Awake, merges the meshes of enabled child renderers into one mesh per shared material. Each
 * submesh is grouped under its material with a transform into this object's local space, and its
 * source renderer is disabled. If only one material results, the combined mesh goes onto this
 * object's own filter and renderer; otherwise each material gets a new child object holding its
 * combined mesh.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour
{
	public bool generateTriangleStrips = true;

	private void Awake()
	{
		// Unity's GetComponentsInChildren also returns this object's own MeshFilter, if it has
		// one.
		Component[] componentsInChildren = GetComponentsInChildren(typeof(MeshFilter));
		Matrix4x4 worldToLocalMatrix = transform.worldToLocalMatrix;
		Hashtable hashtable = new Hashtable();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			MeshFilter meshFilter = (MeshFilter)componentsInChildren[i];
			Renderer childRenderer = componentsInChildren[i].renderer;
			MeshCombineUtility.MeshInstance instance = default(MeshCombineUtility.MeshInstance);
			instance.mesh = meshFilter.sharedMesh;
			// Filters with no mesh, or with a missing or disabled renderer, are skipped and keep
			// drawing as before.
			if (childRenderer != null && childRenderer.enabled && instance.mesh != null)
			{
				// Child-to-world followed by world-to-this gives the child's pose relative to this
				// object, so combined vertices line up wherever the result is attached.
				instance.transform = worldToLocalMatrix * meshFilter.transform.localToWorldMatrix;
				Material[] sharedMaterials = childRenderer.sharedMaterials;
				for (int j = 0; j < sharedMaterials.Length; j++)
				{
					// Materials beyond the last submesh reuse the last one: with three materials
					// on a two-submesh mesh, the indices are 0, 1, 1.
					instance.subMeshIndex = Math.Min(j, instance.mesh.subMeshCount - 1);
					// Keyed by the material object, so children sharing a material end up in the
					// same list and are merged together.
					ArrayList instances = (ArrayList)hashtable[sharedMaterials[j]];
					if (instances != null)
					{
						instances.Add(instance);
						continue;
					}
					instances = new ArrayList();
					instances.Add(instance);
					hashtable.Add(sharedMaterials[j], instances);
				}
				childRenderer.enabled = false;
			}
		}
		foreach (DictionaryEntry entry in hashtable)
		{
			ArrayList materialInstances = (ArrayList)entry.Value;
			MeshCombineUtility.MeshInstance[] combines = (MeshCombineUtility.MeshInstance[])materialInstances.ToArray(typeof(MeshCombineUtility.MeshInstance));
			// With a single material, the combined mesh replaces this object's own, adding a
			// MeshFilter and MeshRenderer only when they are missing.
			if (hashtable.Count == 1)
			{
				if (GetComponent(typeof(MeshFilter)) == null)
				{
					gameObject.AddComponent(typeof(MeshFilter));
				}
				if (!GetComponent("MeshRenderer"))
				{
					gameObject.AddComponent("MeshRenderer");
				}
				MeshFilter ownFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
				ownFilter.mesh = MeshCombineUtility.Combine(combines, generateTriangleStrips);
				renderer.material = (Material)entry.Key;
				renderer.enabled = true;
				continue;
			}
			// The identity local transform keeps the mesh, already in this object's space, drawn
			// in place.
			GameObject combined = new GameObject("Combined mesh");
			combined.transform.parent = transform;
			combined.transform.localScale = Vector3.one;
			combined.transform.localRotation = Quaternion.identity;
			combined.transform.localPosition = Vector3.zero;
			combined.AddComponent(typeof(MeshFilter));
			combined.AddComponent("MeshRenderer");
			combined.renderer.material = (Material)entry.Key;
			MeshFilter combinedFilter = (MeshFilter)combined.GetComponent(typeof(MeshFilter));
			combinedFilter.mesh = MeshCombineUtility.Combine(combines, generateTriangleStrips);
		}
	}
}
