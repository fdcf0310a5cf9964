using System.Collections.Generic;
using UnityEngine;
using AX;
using AXClipperLib;

/// <summary>
/// The host's part for the nodes: a model on a GameObject, its nodes created and wired as the AX
/// host does, and MeshRepeaterDemoController beside it.
/// </summary>
public class DemoModel
{
	public AXModel model;
	public MeshRepeaterDemoController controller;
	public AXParametricObject box, noise, list, repeater, selector, switcher, toggler, consumer;
	public AXParametricObject square, frame, shapes, row, grid;

	public DemoModel()
	{
		GameObject go = new GameObject("Demo");
		model = go.AddComponent<AXModel>();

		box = model.createNode("BoxSource", "Box");
		noise = model.createNode("AX_NoiseDeformer", "Noise");
		model.connect(noise.getParameter("Input Mesh"), output(box));

		list = meshList(model, box, noise);

		repeater = model.createNode("MeshRepeater", "MeshRepeater_4");
		model.connect(repeater.getParameter("Mesh List"), output(list));
		repeater.getParameter("Repeat").intval = 2;

		selector = model.createNode("MeshSelector", "Selector");
		model.connect(selector.getParameter("Mesh List"), output(list));
		selector.getParameter("SelectedMesh").intval = 1;

		switcher = model.createNode("MeshSwitcher", "Switcher");
		model.connect(switcher.getParameter("Mesh A"), output(repeater));
		model.connect(switcher.getParameter("Mesh B"), output(selector));
		switcher.getParameter("A/B").boolval = true;

		toggler = model.createNode("MeshToggler", "Toggler");
		model.connect(toggler.getParameter("Mesh"), output(switcher));
		toggler.getParameter("On/Off").boolval = true;

		consumer = model.createNode("MeshListConsumer", "Consumer");

		square = shape(model, "Square", 2, "mov 0 0\ndrw size 0\ndrw size size\ndrw 0 size");
		frame = shape(model, "Frame", 2, "mov 0 0\ndrw 3 0\ndrw 3 3\ndrw 0 3\nmov 1 1\ndrw 1 2\ndrw 2 2\ndrw 2 1");
		shapes = shapeList(model, square, frame);

		row = model.createNode("ShapeListRepeater", "Row");
		model.connect(row.getParameter("Shape List"), shapes.getParameter("Output"));
		row.getParameter("Max_Nodes").intval = 2;
		row.getParameter("Step_Y").FloatVal = 4;

		grid = model.createNode("ShapeListGridRepeater", "Grid");
		model.connect(grid.getParameter("Shape List"), shapes.getParameter("Output"));
		grid.getParameter("Step_X").FloatVal = 4;
		grid.getParameter("Step_Y").FloatVal = 4;

		controller = go.AddComponent<MeshRepeaterDemoController>();
		model.autobuild();
	}

	/// <summary>
	/// A MeshListProvider with an entry for each source's mesh output.
	/// </summary>
	public static AXParametricObject meshList(AXModel model, params AXParametricObject[] sources)
	{
		AXParametricObject po = model.createNode("MeshListProvider", "MeshList");
		foreach (AXParametricObject source in sources)
			model.connect(po.getParameter("Add Mesh"), output(source));
		return po;
	}

	/// <summary>
	/// An ImprovedShape drawing the code, with a "size" parameter that the code may use.
	/// </summary>
	public static AXParametricObject shape(AXModel model, string name, float size, string code)
	{
		AXParametricObject po = model.createNode("ImprovedShape", name);
		po.code = code;
		po.addParameter(AXParameter.DataType.Float, "size", size);
		return po;
	}

	/// <summary>
	/// A ShapeList with an entry for each source, rebuilt after each link as the host does, so the
	/// list offers a fresh "Add Shape" slot for the next one.
	/// </summary>
	public static AXParametricObject shapeList(AXModel model, params AXParametricObject[] sources)
	{
		AXParametricObject po = model.createNode("ShapeList", "Shapes");
		model.autobuild();
		foreach (AXParametricObject source in sources)
		{
			model.connect(po.getParameter("Add Shape"), source.getParameter("Output Spline"));
			model.autobuild();
		}
		return po;
	}

	/// <summary>
	/// Wakes the controller, presses "Run Animation" in an OnGUI call and runs frames until the
	/// animation ends or maxFrames have run; returns the frames run.
	/// </summary>
	public int runAnimation(int maxFrames)
	{
		controller.Awake();
		GUILayout.pressed = "Run Animation";
		controller.OnGUI();
		GUILayout.pressed = null;
		int frames = 0;
		for (; frames < maxFrames && controller.coroutineCount > 0; frames++)
			PlayerLoop.RunFrame(1 / 60f, controller);
		return frames;
	}

	public static AXParameter output(AXParametricObject po)
	{
		return po.getParameter("Output Mesh");
	}

	public void print()
	{
		foreach (AXParametricObject po in new AXParametricObject[] { noise, repeater, selector, switcher, toggler })
		{
			List<AXMesh> meshes = output(po).meshes;
			string positions = string.Join(" ", meshes.ConvertAll(m => m.transMatrix.MultiplyPoint(Vector3.zero).ToString()));
			Debug.Log(po.Name + ": " + meshes.Count + " meshes at " + positions);
		}
		Vector3[] before = output(box).meshes[0].mesh.vertices;
		Vector3[] after = output(noise).meshes[0].mesh.vertices;
		float moved = 0;
		for (int i = 0; i < before.Length; i++)
			moved = Mathf.Max(moved, (after[i] - before[i]).magnitude);
		Debug.Log("Noise moved the box's vertices by up to " + moved.ToString("F3"));

		foreach (AXParametricObject po in new AXParametricObject[] { square, frame, shapes, row, grid })
		{
			PolyTree tree = po.generator.P_Output.polyTree;
			int outlines = tree == null ? 0 : Clipper.PolyTreeToPaths(tree).Count;
			Debug.Log(po.Name + ": " + outlines + " outlines, bounds centre " + po.bounds.center + " size " + po.bounds.size);
		}
	}
}
