using System.Collections.Generic;
using UnityEngine;
using AX;
using AX.Generators;

/// <summary>
/// The host's box primitive, a mesh source node: its "Output Mesh" holds one box of the node's
/// "Size", centred on the origin, four corners a face, each with the face's outward normal.
/// </summary>
public class BoxSource : Generator3D
{
	public override void init_parametricObject()
	{
		base.init_parametricObject();
		parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
		parametricObject.addParameter(AXParameter.DataType.Float, "Size", 1.3f);
	}

	public override GameObject generate(bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
	{
		float half = parametricObject.floatValue("Size") / 2;
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		foreach (Vector3 n in new Vector3[] { new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0), Vector3.forward, Vector3.zero - Vector3.forward })
		{
			Vector3 u = new Vector3(n.y, n.z, n.x);
			Vector3 v = new Vector3(n.z, n.x, n.y);
			foreach (Vector3 corner in new Vector3[] { n + u + v, n + u - v, n - u - v, n - u + v })
			{
				vertices.Add(corner * half);
				normals.Add(n);
			}
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();

		List<AXMesh> axMeshes = new List<AXMesh> { new AXMesh(mesh) };
		parametricObject.finishMultiAXMeshAndOutput(axMeshes, isReplica);
		return makeGameObjects ? parametricObject.makeGameObjectsFromAXMeshes(axMeshes) : null;
	}
}
