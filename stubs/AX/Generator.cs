// Stand-in for the AX host's generator base classes and its jitter tool node: the fields and
// virtual members the nodes use or override, and the base behaviour they build on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AXClipperLib;
using AXGeometryTools;

namespace AX.Generators
{
	public interface ICustomNode
	{
	}

	public interface IShape
	{
	}

	public interface ILogic
	{
	}

	public class Generator
	{
		public AXParametricObject parametricObject;

		public AXParameter P_Output;
		public AXParameter P_Input;
		public AXParameter P_MaterialTool;
		public AXParameter P_IsActive;

		public List<AXParameter> AllInput_Ps;
		public List<AXParameter> AllOutput_Ps;

		public AXParameter inputSrc_p;
		public AXParametricObject inputSrc_po;

		public bool parametersHaveBeenPolled;

		public Color32 GUIColor;
		public Color32 GUIColorPro;
		public Color ThumbnailColor;

		public Matrix4x4 localMatrix { get { return parametricObject.localMatrix; } }

		public virtual string GeneratorHandlerTypeName { get { return null; } }

		public virtual void initGUIColor()
		{
		}

		public virtual void init_parametricObject()
		{
		}

		public virtual void Init()
		{
		}

		public virtual void pollInputParmetersAndSetUpLocalReferences()
		{
		}

		public virtual void pollControlValuesFromParmeters()
		{
			parametersHaveBeenPolled = true;
		}

		public virtual GameObject generate(bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
		{
			return null;
		}

		public virtual void connectionMadeWith(AXParameter to_p, AXParameter from_p)
		{
		}

		public virtual void connectionBrokenWith(AXParameter p)
		{
		}

		public virtual void parameterWasModified(AXParameter p)
		{
		}

		public virtual AXParameter getPreferredOutputParameter()
		{
			return P_Output;
		}

		public void preGenerate()
		{
		}

		/// <summary>
		/// The merged shape of a shape-merging node; none of the nodes here is one.
		/// </summary>
		public AXShape getInputShape()
		{
			return null;
		}
	}

	public class Generator3D : Generator
	{
		public JitterTool jitterTranslationTool;
		public JitterTool jitterRotationTool;
		public JitterTool jitterScaleTool;

		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();
			P_Output = parametricObject.getParameter("Output Mesh");
			jitterTranslationTool = connectedJitterTool("Jitter Translation");
			jitterRotationTool = connectedJitterTool("Jitter Rotation");
			jitterScaleTool = connectedJitterTool("Jitter Scale");
		}

		JitterTool connectedJitterTool(string inputName)
		{
			AXParameter p = parametricObject.getParameter(inputName);
			return (p == null || p.DependsOn == null) ? null : p.DependsOn.parametricObject.generator as JitterTool;
		}

		/// <summary>
		/// The node's bounds: the box around every mesh's vertices, each placed by its transMatrix.
		/// </summary>
		public void setBoundaryFromAXMeshes(List<AXMesh> axMeshes)
		{
			parametricObject.bounds = Bounds.enclosing(axMeshes.SelectMany(m => m.mesh.vertices.Select(v => m.transMatrix.MultiplyPoint(v))));
		}
	}

	/// <summary>
	/// A tool node whose output hands its jitter amounts (x, y, z) and noise scale to a mesh node.
	/// </summary>
	public class JitterTool : Generator
	{
		public float x;
		public float y;
		public float z;
		public float perlinScale;

		public override void init_parametricObject()
		{
			parametricObject.addParameter(new AXParameter(AXParameter.DataType.JitterTool, AXParameter.ParameterType.Output, "Output"));
		}
	}

	public class Deformer : Generator3D
	{
		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();
			P_Input = parametricObject.getParameter("Input Mesh");
		}
	}

	public class Generator2D : Generator
	{
		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();
			P_Output = parametricObject.getParameter("Output Spline");
		}

		/// <summary>
		/// The node's bounds, in world units, from its output's tree or paths.
		/// </summary>
		public void calculateBounds()
		{
			List<List<IntPoint>> paths = (P_Output.polyTree != null) ? Clipper.PolyTreeToPaths(P_Output.polyTree) : P_Output.paths;
			if (paths == null)
				return;
			parametricObject.bounds = Bounds.enclosing(paths.SelectMany(path => path).Select(toVector));
		}

		public static List<List<IntPoint>> transformPaths(List<List<IntPoint>> paths, Matrix4x4 m)
		{
			return paths.ConvertAll(path => path.ConvertAll(pt => transformPoint(pt, m)));
		}

		/// <summary>
		/// Maps every contour of the tree through the matrix, in place.
		/// </summary>
		public static void transformPolyTree(PolyNode node, Matrix4x4 m)
		{
			node.Contour = node.Contour.ConvertAll(pt => transformPoint(pt, m));
			foreach (PolyNode child in node.Childs)
				transformPolyTree(child, m);
		}

		static IntPoint transformPoint(IntPoint pt, Matrix4x4 m)
		{
			Vector3 v = m.MultiplyPoint(toVector(pt));
			return new IntPoint(v.x * Utilities.IntPointPrecision, v.y * Utilities.IntPointPrecision);
		}

		static Vector3 toVector(IntPoint pt)
		{
			return new Vector3(pt.X, pt.Y, 0) / Utilities.IntPointPrecision;
		}
	}
}
