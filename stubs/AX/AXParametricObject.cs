// Stand-in for the AX node-graph host's node and its parameters: only the members the nodes and
// the example (in the host's place) call. It stores and hands on data as the host would, with no
// editor UI.
using System;
using System.Collections.Generic;
using UnityEngine;
using AX.Generators;
using AX.Math;
using AXClipperLib;
using AXGeometryTools;

namespace AX
{
	public class AXParametricObject
	{
		public string Name;
		public List<AXParameter> parameters = new List<AXParameter>();
		public Generator generator;
		public AXModel model;
		public bool isActive = true;
		public string code;
		public Matrix4x4 transMatrix = Matrix4x4.identity;
		public Matrix4x4 localMatrix = Matrix4x4.identity;
		public Bounds bounds;
		public Mesh boundsMesh;
		public bool combineMeshes;
		public AXMaterial axMat;
		public AXTexCoords axTex;
		public bool showControls;
		public AXNode geometryControls;
		public AXNode positionControls;
		public List<object> handles = new List<object>();

		public AXParameter addParameter(AXParameter p)
		{
			p.parametricObject = this;
			parameters.Add(p);
			return p;
		}

		public AXParameter addParameter(AXParameter.DataType type, string name, object value = null)
		{
			return addParameter(type, AXParameter.ParameterType.Base, name, value);
		}

		public AXParameter addParameter(AXParameter.DataType type, AXParameter.ParameterType ptype, string name, object value = null)
		{
			AXParameter p = addParameter(new AXParameter(type, ptype, name));
			switch (type)
			{
				case AXParameter.DataType.Int: p.intval = Convert.ToInt32(value); break;
				case AXParameter.DataType.Float: p.FloatVal = Convert.ToSingle(value); break;
				case AXParameter.DataType.Bool: p.boolval = Convert.ToBoolean(value); break;
			}
			return p;
		}

		public AXParameter getParameter(string name)
		{
			return parameters.Find(p => p.Name == name);
		}

		/// <summary>
		/// The first parameter found under any of the names.
		/// </summary>
		public AXParameter getParameter(string[] names)
		{
			foreach (string name in names)
			{
				AXParameter p = getParameter(name);
				if (p != null)
					return p;
			}
			return null;
		}

		public List<AXParameter> getAllInputs()
		{
			return parameters.FindAll(p => p.PType == AXParameter.ParameterType.Input);
		}

		public List<AXParameter> getAllInputMeshParameters()
		{
			return getAllInputs().FindAll(p => p.Type == AXParameter.DataType.Mesh);
		}

		public List<AXParameter> getAllInputShapes()
		{
			return getAllInputs().FindAll(p => p.Type == AXParameter.DataType.Spline);
		}

		/// <summary>
		/// True when the named input is connected to an output holding at least one mesh.
		/// </summary>
		public bool hasInputMeshReady(string name)
		{
			AXParameter p = getParameter(name);
			return p != null && p.DependsOn != null && p.DependsOn.meshes != null && p.DependsOn.meshes.Count > 0;
		}

		public void finishMultiAXMeshAndOutput(List<AXMesh> meshes, bool isReplica)
		{
			generator.P_Output.meshes = meshes;
		}

		/// <summary>
		/// A parent named after the node with a child per mesh, placed by the mesh's transMatrix.
		/// The host's two flags are taken; the stand-in builds the same objects either way.
		/// </summary>
		public GameObject makeGameObjectsFromAXMeshes(List<AXMesh> meshes, bool flag1 = false, bool flag2 = false)
		{
			GameObject parent = ArchimatixUtils.createAXGameObject(Name, this);
			for (int i = 0; i < meshes.Count; i++)
			{
				GameObject child = new GameObject(Name + "_" + i);
				child.transform.position = AXUtilities.GetPosition(meshes[i].transMatrix);
				child.transform.rotation = AXUtilities.QuaternionFromMatrix(meshes[i].transMatrix);
				child.transform.localScale = AXUtilities.GetScale(meshes[i].transMatrix);
				child.transform.parent = parent.transform;
			}
			return parent;
		}

		public float floatValue(string name)
		{
			AXParameter p = getParameter(name);
			return p == null ? 0 : p.FloatVal;
		}

		/// <summary>
		/// Evaluates the expression with this node's parameters as its variables.
		/// </summary>
		public float parseMath(string expression)
		{
			NCalc.Expression e = new NCalc.Expression(expression);
			foreach (AXParameter p in parameters)
				e.Parameters[p.Name] = p.Type == AXParameter.DataType.Int ? p.intval : (p.Type == AXParameter.DataType.Bool ? p.boolval : (object)p.FloatVal);
			return Convert.ToSingle(e.Evaluate());
		}

		/// <summary>
		/// Runs drawing code into the turtle: `mov x y` starts a path at the point and `drw x y`
		/// draws a line to it, each argument through parseMath. Other lines are passed over.
		/// </summary>
		public void executeCodeBloc(List<string> lines, AXTurtle turtle)
		{
			foreach (string line in lines)
			{
				string[] words = line.Split(new char[] { ' ', '\t', ',', '\r' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length < 3)
					continue;
				IntPoint point = new IntPoint(parseMath(words[1]) * Utilities.IntPointPrecision, parseMath(words[2]) * Utilities.IntPointPrecision);
				if (words[0] == "mov")
					turtle.paths.Add(new List<IntPoint> { point });
				else if (words[0] == "drw" && turtle.paths.Count > 0)
					turtle.paths[turtle.paths.Count - 1].Add(point);
			}
		}
	}

	public class AXParameter
	{
		public enum DataType { Int, Float, Bool, String, Mesh, Spline, MaterialTool, JitterTool, CustomOption, AnimationCurve }
		public enum ParameterType { Base, Input, Output, Hidden }

		public string Name;
		public DataType Type;
		public ParameterType PType;
		public AXParameter DependsOn;
		public AXParametricObject parametricObject;

		public int intval;
		public float FloatVal;
		public bool boolval;
		public string StringVal;
		public List<string> optionLabels;
		public AnimationCurve animationCurve;

		public List<AXMesh> meshes = new List<AXMesh>();
		public List<List<IntPoint>> paths;
		public PolyTree polyTree;

		public AXParameter(DataType type, ParameterType ptype, string name)
		{
			Type = type;
			PType = ptype;
			Name = name;
		}

		public AXParameter(DataType type, string name) : this(type, ParameterType.Base, name)
		{
		}

		public AXParametricObject Parent { get { return parametricObject; } }

		public int IntVal { get { return intval; } }

		public List<List<IntPoint>> getClonePaths()
		{
			return paths.ConvertAll(path => new List<IntPoint>(path));
		}

		/// <summary>
		/// Sets the value and hands it on to the parameters in the model that depend on this one.
		/// </summary>
		public void initiateRipple_setFloatValueFromGUIChange(float v)
		{
			FloatVal = v;
			if (parametricObject.model == null)
				return;
			foreach (AXParametricObject po in parametricObject.model.parametricObjects)
				foreach (AXParameter p in po.parameters)
					if (p.DependsOn == this)
						p.initiateRipple_setFloatValueFromGUIChange(v);
		}
	}

	public class AXNode
	{
		public string Name;
		public AXParametricObject ParentNode;
		public AXParametricObject parametricObject;
		public List<AXParameter> children = new List<AXParameter>();

		public AXNode(string name)
		{
			Name = name;
		}

		public void addChild(AXParameter p)
		{
			children.Add(p);
		}
	}

	public class AXMesh
	{
		public Mesh mesh;
		public Matrix4x4 transMatrix = Matrix4x4.identity;
		public Material mat;

		public AXMesh(Mesh mesh)
		{
			this.mesh = mesh;
		}

		/// <summary>
		/// Copies the mesh too, so the clone can change without touching its source.
		/// </summary>
		public AXMesh Clone()
		{
			Mesh copy = new Mesh();
			copy.vertices = mesh.vertices;
			copy.normals = mesh.normals;
			AXMesh clone = new AXMesh(copy);
			clone.transMatrix = transMatrix;
			clone.mat = mat;
			return clone;
		}
	}

	public class AXMaterial
	{
		public Material mat;
	}

	public class AXTexCoords
	{
	}

	public class AXShape
	{
		public List<AXParameter> inputs;
		public AXParameter difference;
		public AXParameter differenceRail;
		public AXParameter intersection;
		public AXParameter intersectionRail;
		public AXParameter union;
		public AXParameter grouped;
	}

	public class AXGameObject : MonoBehaviour
	{
		public string consumerAddress;
	}

	public static class ArchimatixUtils
	{
		/// <summary>
		/// An empty GameObject for a node, marked with an AXGameObject.
		/// </summary>
		public static GameObject createAXGameObject(string name, AXParametricObject po)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<AXGameObject>();
			return go;
		}
	}
}

namespace AX.Math
{
	public static class AXUtilities
	{
		public static Vector3 GetPosition(Matrix4x4 m)
		{
			return m.translation;
		}

		public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
		{
			return Quaternion.fromAxes(m.xAxis.normalized, m.yAxis.normalized, m.zAxis.normalized);
		}

		public static Vector3 GetScale(Matrix4x4 m)
		{
			return new Vector3(m.xAxis.magnitude, m.yAxis.magnitude, m.zAxis.magnitude);
		}
	}
}
