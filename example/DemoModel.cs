using System.Collections.Generic;
using UnityEngine;
using AX;

/// <summary>
/// The host's part for the nodes: a model on a GameObject, its nodes created and wired as the AX
/// host does, and MeshRepeaterDemoController beside it.
/// </summary>
public class DemoModel
{
	public AXModel model;
	public MeshRepeaterDemoController controller;
	public AXParametricObject box, noise, list, repeater, selector, switcher, toggler, consumer;

	public DemoModel()
	{
		GameObject go = new GameObject("Demo");
		model = go.AddComponent<AXModel>();

		box = model.createNode("BoxSource", "Box");
		noise = model.createNode("AX_NoiseDeformer", "Noise");
		model.connect(noise.getParameter("Input Mesh"), output(box));

		list = model.createNode("MeshListProvider", "MeshList");
		model.connect(list.getParameter("Add Mesh"), output(box));
		model.connect(list.getParameter("Add Mesh"), output(noise));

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

		controller = go.AddComponent<MeshRepeaterDemoController>();
		model.autobuild();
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
	}
}
