/*
 * Holds two 2D nodes. ImprovedShape runs the parametric object's code through a turtle and merges
 * the resulting paths with Clipper into a polytree. It then publishes that tree on its output,
 * together with separate lists of outer contours and hole contours. ShapeList gathers spline
 * inputs, renaming its "Add Shape" slot after whatever is linked to it. It forwards the tree and
 * paths of the input that getListShapeInputParameter returns for the Default Shape ID. Both
 * re-create parameters such as "Interior Paths", "Exterior Paths", "Default Shape ID" and "Add
 * Shape" when they are missing, so models saved without them still gain them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AXClipperLib;

namespace AX.Generators
{
	#region GENERATOR_CLASS

	/// <summary>
	/// Turtle-driven shape generator whose geometry comes entirely from the text in
	/// parametricObject.code.
	/// </summary>
	public class ImprovedShape : Generator2D, IShape, ICustomNode, ILogic
	{

		public AXParameter P_ParamCategories;
		public AXParameter P_InteriorPaths;
		public AXParameter P_ExteriorPaths;

		public override string GeneratorHandlerTypeName
		{
			get
			{
				return "ImprovedShapeHandler";
			}
		}

		public override void initGUIColor()
		{
			GUIColor = new Color32(115, 220, 255, 255);
			GUIColorPro = new Color32(115, 220, 255, 255);
			ThumbnailColor = new Color(0.318f, 0.31f, 0.376f);
		}

		public override void init_parametricObject()
		{
			base.init_parametricObject();
			parametricObject.showControls = true;
			parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Output Spline"));
			P_ParamCategories = parametricObject.addParameter(new AXParameter(AXParameter.DataType.String, AXParameter.ParameterType.Hidden, "ParamCategories"));

			P_ExteriorPaths = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Exterior Paths"));
			P_InteriorPaths = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Interior Paths"));

			// Builds a "Parameters" control group parented to, and owned by, this parametric
			// object, starting with an Int child named "Test".
			parametricObject.geometryControls = new AXNode("Parameters");
			parametricObject.geometryControls.ParentNode = parametricObject;
			parametricObject.geometryControls.parametricObject = parametricObject;
			parametricObject.geometryControls.addChild(new AXParameter(AXParameter.DataType.Int, "Test"));
		}

		public override void Init()
		{
			base.Init();
			parametricObject.showControls = true;
			//this probably is unnecessary, but I'm putting it here to make sure they are caught for legacy models.
			if (P_InteriorPaths == null)
			{
				// The stored reference is reused when present, otherwise the parameter is looked
				// up by name, and only as a last resort is a new output added. This keeps a single
				// "Interior Paths" output across repeated Init calls.
				// pollInputParmetersAndSetUpLocalReferences repeats the same checks.
				P_InteriorPaths = parametricObject.getParameter("Interior Paths");
				if (P_InteriorPaths == null)
				{
					P_InteriorPaths = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Interior Paths"));
				}
			}
			if (P_ExteriorPaths == null)
			{
				P_ExteriorPaths = parametricObject.getParameter("Exterior Paths");
				if (P_ExteriorPaths == null)
				{
					P_ExteriorPaths = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Exterior Paths"));
				}
			}
		}

		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();
			if (P_InteriorPaths == null)
			{
				P_InteriorPaths = parametricObject.getParameter("Interior Paths");
				if (P_InteriorPaths == null)
				{
					P_InteriorPaths = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Interior Paths"));
				}
			}
			if (P_ExteriorPaths == null)
			{
				P_ExteriorPaths = parametricObject.getParameter("Exterior Paths");
				if (P_ExteriorPaths == null)
				{
					P_ExteriorPaths = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Exterior Paths"));
				}
			}
		}

		public override GameObject generate(bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
		{
			// An inactive shape clears its output paths and tree so downstream nodes get no
			// geometry.
			if (!parametricObject.isActive)
			{
				P_Output.paths = null;
				P_Output.polyTree = null;
				return null;
			}

			// Empty code returns early and leaves whatever the outputs already held.
			if (string.IsNullOrEmpty(parametricObject.code))
			{
				return null;
			}

			AXGeometryTools.AXTurtle turtle = new AXGeometryTools.AXTurtle();

			if (parametricObject.code != null)
			{
				// '\n'[0] is the newline char, so the code is split into lines. Each line is
				// executed against the turtle, which accumulates the paths that are merged below.
				parametricObject.executeCodeBloc(new List<string>(parametricObject.code.Split("\n"[0])), turtle);
			}

			// The polytree must be built here, before the outputs below read turtle.polytree.
			createBasePolyTreeFromDescription(turtle);

			// Either capitalization of isClosed is accepted. If neither exists, the turtle keeps
			// its own isClosed value.
			AXParameter isClosedParam = parametricObject.getParameter("isClosed");
			if (isClosedParam == null)
			{
				isClosedParam = parametricObject.getParameter("isclosed");
			}

			if (isClosedParam != null)
			{
				turtle.s.isClosed = isClosedParam.boolval;
			}

			turtle.s.breakAngle = parametricObject.floatValue("breakAngle");
			parametricObject.transMatrix = localMatrix;

			if (P_Output != null)
			{
				// The exterior and interior lists come from the same tree, and every node is
				// either a hole or not. So each contour lands in exactly one of the two lists.
				P_Output.polyTree = turtle.polytree;
				P_ExteriorPaths.paths = getPolyTreeExteriorPaths(turtle.polytree);
				P_InteriorPaths.paths = getPolyTreeHolesPaths(turtle.polytree);
			}

			calculateBounds();
			return null;
		}

		/// <summary>
		/// Gathers every hole contour in the tree, depth first, with each contour before those
		/// nested inside it. For an outer square holding a hole that holds an island, this returns
		/// only the hole. Top-level children are read here and deeper levels through
		/// getChildHolePaths.
		/// </summary>
		public List<List<IntPoint>> getPolyTreeHolesPaths(PolyTree tree)
		{
			List<List<IntPoint>> paths = new List<List<IntPoint>>();
			for (int i = 0; i < tree.Childs.Count; i++)
			{
				if (tree.Childs[i].IsHole)
				{
					paths.Add(tree.Childs[i].Contour);
				}
				if (tree.Childs[i].Childs.Count > 0)
				{
					List<List<IntPoint>> childPaths = getChildHolePaths(tree.Childs[i]);
					paths.AddRange(childPaths);
				}
			}
			return paths;
		}

		/// <summary>
		/// Recursive step for hole collection. A node with no children adds nothing beyond its own
		/// contour test.
		/// </summary>
		public List<List<IntPoint>> getChildHolePaths(PolyNode node)
		{
			List<List<IntPoint>> paths = new List<List<IntPoint>>();
			foreach (PolyNode child_node in node.Childs)
			{
				if (child_node.IsHole)
				{
					paths.Add(child_node.Contour);
				}
				if (child_node.Childs.Count > 0)
				{
					List<List<IntPoint>> childPaths = getChildHolePaths(child_node);
					paths.AddRange(childPaths);
				}
			}
			return paths;
		}

		/// <summary>
		/// Mirror of getPolyTreeHolesPaths that keeps the non-hole contours instead. For the
		/// square, hole and island example, it returns the square followed by the island.
		/// </summary>
		public List<List<IntPoint>> getPolyTreeExteriorPaths(PolyTree tree)
		{
			List<List<IntPoint>> paths = new List<List<IntPoint>>();
			for (int i = 0; i < tree.Childs.Count; i++)
			{
				if (!tree.Childs[i].IsHole)
				{
					paths.Add(tree.Childs[i].Contour);
				}
				if (tree.Childs[i].Childs.Count > 0)
				{
					List<List<IntPoint>> childPaths = getChildExteriorPaths(tree.Childs[i]);
					paths.AddRange(childPaths);
				}
			}
			return paths;
		}

		/// <summary>
		/// Recursive step for exterior collection, visiting every descendant once in the same
		/// parent-first order.
		/// </summary>
		public List<List<IntPoint>> getChildExteriorPaths(PolyNode node)
		{
			List<List<IntPoint>> paths = new List<List<IntPoint>>();
			foreach (PolyNode child_node in node.Childs)
			{
				if (!child_node.IsHole)
				{
					paths.Add(child_node.Contour);
				}
				if (child_node.Childs.Count > 0)
				{
					List<List<IntPoint>> childPaths = getChildExteriorPaths(child_node);
					paths.AddRange(childPaths);
				}
			}

			return paths;
		}

		public void createBasePolyTreeFromDescription(AXGeometryTools.AXTurtle turtle)
		{
			turtle.polytree = new PolyTree();
			// ioPreserveCollinear keeps the collinear vertices the turtle produced. All paths go
			// in as closed subjects with no clip paths, so the difference just resolves the
			// subjects under NonZero filling. Overlapping outlines with the same winding merge. A
			// loop wound opposite to its enclosing loop sums to winding 0 inside and becomes a
			// hole.
			Clipper cls = new Clipper(Clipper.ioPreserveCollinear);
			cls.AddPaths(turtle.paths, PolyType.ptSubject, true);
			cls.Execute(ClipType.ctDifference, turtle.polytree, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
		}
	}
	#endregion


	/// <summary>
	/// List node that forwards one of its connected spline inputs unchanged.
	/// </summary>
	public class ShapeList : ShapeListProvider, IShape, IShapeListProvider, ICustomNode
	{
		public AXParameter P_DefaultShape;
		public AXParameter P_IgnoreEmpty;
		public AXParameter P_BaseShape;
		public AXParameter P_AddShape;
		/// <summary>
		/// Index handed to getListShapeInputParameter to choose the forwarded input. It is 0 when
		/// Default Shape ID is missing.
		/// </summary>
		private int defaultShapeID = 0;

		public ShapeList()
		{
		}

		public override string GeneratorHandlerTypeName
		{
			get
			{
				return "ShapeListHandler";
			}
		}

		public override void initGUIColor()
		{
			GUIColor = new Color32(115, 220, 255, 255);
			GUIColorPro = new Color32(115, 220, 255, 255);
			ThumbnailColor = new Color(0.318f, 0.31f, 0.376f);
		}

		/// <summary>
		/// Does not call the base initializer. It adds its own inputs and output, points
		/// P_PreferredShapeList at this object and removes the position controls.
		/// </summary>
		public override void init_parametricObject()
		{
			P_DefaultShape = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Int, AXParameter.ParameterType.Input, "Default Shape ID"));
			parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Input, "Add Shape"));
			parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Output"));
			P_PreferredShapeList = parametricObject;
			P_DefaultShape.intval = 0;

			parametricObject.positionControls = null;
		}

		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Left empty, so edits to this node's parameters trigger no extra handling here.
		/// </summary>
		public override void parameterWasModified(AXParameter p)
		{
		}

		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			// Makes sure an "Enabled" bool exists, so pollControlValuesFromParmeters has a
			// parameter for isActive.
			if (parametricObject.getParameter("Enabled") == null)
			{
				parametricObject.addParameter(AXParameter.DataType.Bool, AXParameter.ParameterType.Base, "Enabled", true);
			}
			P_IsActive = parametricObject.getParameter("Enabled");

			// Both lists are rebuilt from scratch on every poll. They take this node's own
			// parameters, sorted by PType, then the input shape's inputs and its six
			// boolean-result outputs when an input shape exists.
			AllInput_Ps = new List<AXParameter>();
			AllOutput_Ps = new List<AXParameter>();

			for (var i = 0; i < parametricObject.parameters.Count; i++)
			{
				if (parametricObject.parameters[i].PType == AXParameter.ParameterType.Input)
				{
					AllInput_Ps.Add(parametricObject.parameters[i]);
				}
				else if (parametricObject.parameters[i].PType == AXParameter.ParameterType.Output)
				{
					AllOutput_Ps.Add(parametricObject.parameters[i]);
				}
			}

			AXShape shape = getInputShape();
			if (shape != null)
			{
				if (shape.inputs != null && shape.inputs.Count > 0)
				{
					for (int i = 0; i < shape.inputs.Count; i++)
					{
						AllInput_Ps.Add(shape.inputs[i]);
					}
				}
				AllOutput_Ps.Add(shape.difference);
				AllOutput_Ps.Add(shape.differenceRail);
				AllOutput_Ps.Add(shape.intersection);
				AllOutput_Ps.Add(shape.intersectionRail);
				AllOutput_Ps.Add(shape.union);
				AllOutput_Ps.Add(shape.grouped);
			}

			parametricObject.positionControls = null;
			P_PreferredShapeList = parametricObject;
			
			// Provisionally takes connected input 0 as the base. pollControlValuesFromParmeters
			// re-picks it using Default Shape ID.
			P_BaseShape = getListShapeInputParameter(0, true);
			P_DefaultShape = parametricObject.getParameter("Default Shape ID");
			P_Output = parametricObject.getParameter("Output");
			P_AddShape = parametricObject.getParameter("Add Shape");
			P_Input = P_BaseShape;
			parametricObject.handles.Clear();

		}

		public override AXParameter getPreferredOutputParameter()
		{
			return parametricObject.getParameter("Output");
		}

		public override void pollControlValuesFromParmeters()
		{
			parametersHaveBeenPolled = true;
			// Active unless an Enabled parameter exists and is false.
			parametricObject.isActive = (P_IsActive == null || P_IsActive.boolval == true);
			defaultShapeID = (P_DefaultShape == null) ? 0 : P_DefaultShape.intval;

			// P_Input, inputSrc_p and inputSrc_po all follow the chosen input. The last two are
			// null when it is absent or unconnected.
			P_BaseShape = getListShapeInputParameter(defaultShapeID, true);

			P_Input = P_BaseShape;
			inputSrc_p = (P_Input != null && P_Input.DependsOn != null) ? P_Input.DependsOn : null;
			inputSrc_po = (P_Input != null && P_Input.DependsOn != null) ? P_Input.DependsOn.parametricObject : null;

            // Missing slots are added only after the selection above, so a node lacking Default
            // Shape ID uses index 0 on this pass.
            if (P_DefaultShape == null){
                P_DefaultShape = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Int, AXParameter.ParameterType.Input, "Default Shape ID"));
            }
            if (P_AddShape == null){
		    	P_AddShape = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Input, "Add Shape"));
            }
		}

		/// <summary>
		/// Linear search of getAllInputShapes by name. An empty list gives false.
		/// </summary>
		private bool hasInputParameterByName(string name)
		{
			List<AXParameter> axInputs = parametricObject.getAllInputShapes();
			for (int i = 0; i < axInputs.Count; i++)
			{
				if (axInputs[i].Name == name)
				{
					return true;
				}
			}
			return false;
		}

		public override void connectionMadeWith(AXParameter to_p, AXParameter from_p)
		{
			if (to_p == null || from_p == null)
			{
				return;
			}
			// Works whichever end of the link belongs to this node: p is the local parameter and
			// other_p the remote one.
			AXParameter p = (to_p.parametricObject != this.parametricObject) ? from_p : to_p;
			AXParameter other_p = (to_p.parametricObject != this.parametricObject) ? to_p : from_p;

			// The slot is renamed after the source and the reference dropped. If no other
			// parameter is named "Add Shape", the next pollInputParmetersAndSetUpLocalReferences
			// finds none. pollControlValuesFromParmeters then adds a fresh empty slot.
			if (p.Name == "Add Shape")
			{
				p.Name = other_p.parametricObject.Name;
				P_AddShape = null;
			}
		}

		public override void connectionBrokenWith(AXParameter p)
		{
			// Only spline inputs are handled. Losing the current base shape also clears the
			// forwarded tree and paths.
			if(p.PType != AXParameter.ParameterType.Input) {
				return;
			}
			if(p.Type != AXParameter.DataType.Spline) {
				return;
			}
			if(p == P_BaseShape) {
				P_Output.polyTree = null;
				P_Output.paths = null;
			}
	
			// The slot goes back to the "Add Shape" name so it can take a new link.
			p.Name = "Add Shape";
		}
		
		public override GameObject generate(bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
		{
			// The upstream tree and paths are forwarded by reference, so consumers see the same
			// objects as the selected source.
			if (P_BaseShape == null || P_BaseShape.DependsOn == null)
			{
				return null;
			}

			if (P_Output == null){
				return null;
			}

			P_Output.polyTree = P_BaseShape.DependsOn.polyTree;
			P_Output.paths = P_BaseShape.DependsOn.paths;
			return null;
		}

	}
}
