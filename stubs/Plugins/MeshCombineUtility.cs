// Replacement for the mesh-combining helper: merges mesh instances (each transformed by its
// matrix) into one new mesh. Vertices, normals and uv (each only when every instance has them) and
// the triangles of each instance's sub-mesh are appended; strips are not generated, the result is
// always a plain triangle list.
using System.Collections.Generic;
using UnityEngine;

public static class MeshCombineUtility
{
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		bool withNormals = true, withUv = true;
		foreach (MeshInstance c in combines)
		{
			if (c.mesh == null) continue;
			int n = c.mesh.vertexCount;
			withNormals &= c.mesh.normals != null && c.mesh.normals.Length == n;
			withUv &= c.mesh.uv != null && c.mesh.uv.Length == n;
		}
		foreach (MeshInstance c in combines)
		{
			if (c.mesh == null) continue;
			int offset = vertices.Count;
			foreach (Vector3 v in c.mesh.vertices) vertices.Add(c.transform.MultiplyPoint(v));
			if (withNormals)
				foreach (Vector3 v in c.mesh.normals) normals.Add(c.transform.MultiplyVector(v).normalized);
			if (withUv) uv.AddRange(c.mesh.uv);
			foreach (int i in c.mesh.GetTriangles(c.subMeshIndex)) triangles.Add(i + offset);
		}
		Mesh mesh = new Mesh();
		mesh.name = "Combined Mesh";
		mesh.vertices = vertices.ToArray();
		if (withNormals && vertices.Count > 0) mesh.normals = normals.ToArray();
		if (withUv && vertices.Count > 0) mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}
}
