/*
 * Builds small node graphs in an AXModel, runs autobuild and checks what the mesh list, repeater,
 * selector, switcher, toggler, noise deformer and jitter tool put on their outputs. Each test
 * creates BoxSource nodes, wires them into a mesh list through DemoModel, connects consumers by
 * their Mesh List parameter and sets parameters, all before autobuild. Results are read from each
 * output's meshes: the x extent of a mesh's bounds tells the boxes apart, and transMatrix gives
 * position, scale and rotation.
 */
using System.Collections.Generic;
using UnityEngine;
using AX;
using AX.Generators;
using AX.Math;
using Xunit;

public class MeshNodeTests
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test starts from an empty model and takes
	/// parametricObjects[0] and [1] as the first and second nodes it created.
	/// </summary>
	readonly AXModel model = new GameObject("Model").AddComponent<AXModel>();

	/// <summary>
	/// The size helper reads a mesh's x extent, which the tests expect to equal Size, so boxes of
	/// 1, 2 and 3 mark which entry a node placed.
	/// </summary>
	AXParametricObject box(string name, float size = 1.3f)
	{
		AXParametricObject po = model.createNode("BoxSource", name);
		po.getParameter("Size").FloatVal = size;
		return po;
	}

	static AXParameter output(AXParametricObject po)
	{
		return DemoModel.output(po);
	}

	AXParametricObject meshList(params AXParametricObject[] sources)
	{
		return DemoModel.meshList(model, sources);
	}

	[Fact]
	public void MeshListProviderTurnsConnectedMeshesIntoNamedEntriesAndKeepsAFreshSlot()
	{
		AXParametricObject a = box("A"), b = box("B");
		AXParametricObject list = meshList(a, b);
		model.autobuild();

		MeshListProvider provider = (MeshListProvider)list.generator;
		// The list is its own preferred output; inputs are named "> " plus the source's name in
		// wiring order, index 2 past two sources gives null, and an empty "Add Mesh" stays last.
		Assert.Same(list, provider.getPreferredMeshListOutput());
		Assert.Equal("> A", provider.getListMeshInputParameter(0).Name);
		Assert.Same(output(b), provider.getListMeshInputParameter(1).DependsOn);
		Assert.Null(provider.getListMeshInputParameter(2));
		Assert.Equal("Add Mesh", list.parameters[list.parameters.Count - 1].Name);
		Assert.Equal(new[] { "> A", "> B" }, provider.mlpGetAllMeshInputs().ConvertAll(p => p.Name));
	}

	static List<AXMesh> meshes(AXParametricObject po)
	{
		return output(po).meshes;
	}

	static Vector3 position(AXMesh m)
	{
		return AXUtilities.GetPosition(m.transMatrix);
	}

	static float size(AXMesh m)
	{
		return m.mesh.bounds.size.x;
	}

	/// <summary>
	/// Components are compared rounded to three decimal places, so float error from quaternion
	/// arithmetic does not fail the test.
	/// </summary>
	static void assertNear(Vector3 expected, Vector3 actual)
	{
		Assert.Equal(expected.x, actual.x, 3);
		Assert.Equal(expected.y, actual.y, 3);
		Assert.Equal(expected.z, actual.z, 3);
	}

	AXParametricObject node(string type, AXParametricObject list)
	{
		AXParametricObject po = model.createNode(type, type);
		model.connect(po.getParameter("Mesh List"), output(list));
		return po;
	}

	AXParametricObject repeater(AXParametricObject list, float stepX, int repeat, int maxNodes)
	{
		AXParametricObject po = node("MeshRepeater", list);
		po.getParameter("Step X").FloatVal = stepX;
		po.getParameter("Repeat").intval = repeat;
		po.getParameter("Max Nodes").intval = maxNodes;
		return po;
	}

	/// <summary>
	/// Rewired to the first box, a node that is no mesh list, the node no longer builds from the
	/// old list.
	/// </summary>
	void assertBuildsNothingRewiredToABox(AXParametricObject po)
	{
		model.connect(po.getParameter("Mesh List"), output(model.parametricObjects[0]));
		// Emptied first, so whatever remains after autobuild comes only from this build.
		output(po).meshes = new List<AXMesh>();
		model.autobuild();
		Assert.Empty(meshes(po));
	}

	[Fact]
	public void MeshRepeaterStepsEveryEntryThroughTheRepeatsUpToMaxNodes()
	{
		AXParametricObject rep = repeater(meshList(box("A", 1), box("B", 2)), 5, 2, 3);
		rep.getParameter("Step Y").FloatVal = 1;
		rep.getParameter("Step Rot Y").FloatVal = 90;
		rep.getParameter("Step Scale X").FloatVal = 0.5f;
		model.autobuild();

		List<AXMesh> placed = meshes(rep);
		// Two entries times two repeats would be four nodes; Max Nodes 3 stops at three, and sizes
		// 1, 2, 1 show entries taken in turn while k counts every node, so node 2 is A at (10, 2,
		// 0), scale x 2, turned 180°.
		Assert.Equal(new[] { 1f, 2f, 1f }, placed.ConvertAll(size));
		for (int k = 0; k < 3; k++)
		{
			assertNear(new Vector3(5 * k, k, 0), position(placed[k]));
			assertNear(new Vector3(1 + 0.5f * k, 1, 1), AXUtilities.GetScale(placed[k].transMatrix));
			assertNear(Quaternion.Euler(0, 90 * k, 0) * Vector3.forward, AXUtilities.QuaternionFromMatrix(placed[k].transMatrix) * Vector3.forward);
		}
		// The source keeps its own placement.
		assertNear(Vector3.zero, position(meshes(model.parametricObjects[0])[0]));

		assertBuildsNothingRewiredToABox(rep);
	}

	[Fact]
	public void MeshRepeaterLaysOutRadiallyWithGrowingRadiusAndAngle()
	{
		AXParametricObject rep = repeater(meshList(box("A")), 0, 3, 100);
		rep.getParameter("Radius").FloatVal = 2;
		rep.getParameter("Radius Step").FloatVal = 1;
		rep.getParameter("Step Angle").FloatVal = 90;
		model.autobuild();

		// Node 0 at radius 2 and 0° is (2, 0, 0), node 1 at radius 3 and 90° is (0, 0, 3), node 2
		// at radius 4 and 180° is (-4, 0, 0); node 1's yaw is expected as -90°, opposite in sign
		// to its placement angle.
		assertNear(new Vector3(2, 0, 0), position(meshes(rep)[0]));
		assertNear(new Vector3(0, 0, 3), position(meshes(rep)[1]));
		assertNear(new Vector3(-4, 0, 0), position(meshes(rep)[2]));
		assertNear(Quaternion.Euler(0, -90, 0) * Vector3.forward, AXUtilities.QuaternionFromMatrix(meshes(rep)[1].transMatrix) * Vector3.forward);
	}

	[Fact]
	public void MeshRepeaterRandomSelectionCanPickTheFirstEntryAndAOneEntryList()
	{
		AXParametricObject single = repeater(meshList(box("A", 1)), 5, 3, 100);
		single.getParameter("Random Selection").boolval = true;
		AXParametricObject two = repeater(meshList(box("B", 1), box("C", 2)), 5, 10, 100);
		two.getParameter("Random Selection").boolval = true;
		model.autobuild();

		// Random Selection keeps the count: one entry gives all 3 repeats, two entries over 10
		// repeats give 20, and both sizes, the first entry's included, turn up.
		Assert.Equal(3, meshes(single).Count);
		Assert.Equal(20, meshes(two).Count);
		Assert.Contains(1f, meshes(two).ConvertAll(size));
		Assert.Contains(2f, meshes(two).ConvertAll(size));
	}

	[Fact]
	public void MeshRepeaterLeavesAGapForAnEmptyEntryUnlessIgnored()
	{
		AXParametricObject a = box("A"), b = box("B"), c = box("C");
		AXParametricObject list = meshList(a, b, c);
		model.disconnect(list.getParameter("> B"));
		AXParametricObject gaps = repeater(list, 5, 1, 100);
		AXParametricObject packed = repeater(list, 5, 1, 100);
		packed.getParameter("Ignore Empty Entries").boolval = true;
		model.autobuild();

		// With B disconnected, the gapped repeater still spends B's step, so C lands at 2 × 5 =
		// 10; Ignore Empty Entries packs C into x = 5.
		Assert.Equal(new[] { 0f, 10f }, meshes(gaps).ConvertAll(m => position(m).x));
		Assert.Equal(new[] { 0f, 5f }, meshes(packed).ConvertAll(m => position(m).x));
	}

	[Fact]
	public void MeshRepeaterRelativeScalesStartFromTheSourceScale()
	{
		AXParametricObject a = box("A");
		a.localMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(2, 3, 4));
		AXParametricObject rep = repeater(meshList(a), 5, 2, 100);
		rep.getParameter("Relative Scales").boolval = true;
		rep.getParameter("Step Scale Y").FloatVal = 1;
		model.autobuild();

		// Steps add to the source's scale (2, 3, 4): node 1 gets y = 3 + 1 = 4 and keeps x 2 and z
		// 4.
		assertNear(new Vector3(2, 4, 4), AXUtilities.GetScale(meshes(rep)[1].transMatrix));
	}

	[Fact]
	public void MaterialOverrideReachesTheRepeaterNodeAndTheSelectedMeshes()
	{
		// A Generator node given an AXMaterial and a MaterialTool output acts as the material
		// source both override inputs read.
		AXParametricObject tool = model.createNode("Generator", "Material");
		tool.axMat = new AXMaterial { mat = new Material() };
		AXParameter toolOutput = tool.addParameter(new AXParameter(AXParameter.DataType.MaterialTool, AXParameter.ParameterType.Output, "Output"));
		AXParametricObject list = meshList(box("A"));
		AXParametricObject rep = repeater(list, 5, 1, 100);
		AXParametricObject sel = node("MeshSelector", list);
		model.connect(rep.getParameter("Override Material"), toolOutput);
		model.connect(sel.getParameter("Override Material"), toolOutput);
		model.autobuild();

		Assert.Same(tool.axMat, rep.axMat);
		Assert.Same(tool.axMat.mat, meshes(sel)[0].mat);

		model.disconnect(rep.getParameter("Override Material"));
		model.autobuild();
		// Disconnected, the override is cleared on rebuild rather than kept from the earlier
		// build.
		Assert.Null(rep.axMat);
	}

	[Fact]
	public void JitterToolsOffsetEachAxisByTheSameNoiseScaledByTheToolPlusATenth()
	{
		AXParametricObject jitter = model.createNode("JitterTool", "Jitter");
		JitterTool tool = (JitterTool)jitter.generator;
		tool.x = 1;
		tool.perlinScale = 0.37f;
		AXParametricObject rep = repeater(meshList(box("A")), 5, 4, 100);
		model.connect(rep.getParameter("Jitter Translation"), jitter.getParameter("Output"));
		model.autobuild();

		bool moved = false;
		for (int k = 0; k < 4; k++)
		{
			Vector3 offset = position(meshes(rep)[k]) - new Vector3(5 * k, 0, 0);
			Assert.InRange(offset.x, -1.1f, 1.1f);
			// These assertions encode offset = noise n × (tool axis + 0.1): x = 1 moves 1.1 n,
			// within ±1.1 for n in -1 to 1, while y and z, left unset, move 0.1 n, so y = x / 11 =
			// z.
			Assert.Equal(offset.x / 11, offset.y, 4);
			Assert.Equal(offset.y, offset.z, 4);
			// Guards against noise that is zero at every sample, as lattice gradient noise is at
			// whole-number inputs.
			moved |= Mathf.Abs(offset.x) > 0.01f;
		}
		Assert.True(moved);
	}

	[Fact]
	public void MeshRepeaterMakesGameObjectsPerNodeOrCombined()
	{
		AXParametricObject rep = repeater(meshList(box("A")), 5, 3, 100);
		model.autobuild();

		// Per-node generation gives a parent named after the node with one child per placed mesh,
		// named with its consumer address, carrying an AXGameObject holding that address and one
		// child of its own; the third sits at x = 10.
		GameObject perNode = rep.generator.generate(true, rep, false);
		Assert.Equal("MeshRepeater", perNode.name);
		List<Transform> copies = perNode.transform.children;
		Assert.Equal(3, copies.Count);
		Assert.Equal("A(Clone)_node_3_0", copies[2].gameObject.name);
		Assert.Equal("node_3_0", copies[2].GetComponent<AXGameObject>().consumerAddress);
		assertNear(new Vector3(10, 0, 0), copies[2].position);
		Assert.Single(copies[2].children);

		rep.combineMeshes = true;
		GameObject combined = rep.generator.generate(true, rep, false);
		Assert.Equal(3, combined.transform.children.Count);
		assertNear(new Vector3(5, 0, 0), combined.transform.children[1].position);
	}

	[Fact]
	public void MeshSelectorOutputsTheEntryByIndexOrSeedAndNothingPastTheList()
	{
		AXParametricObject list = meshList(box("A", 1), box("B", 2));
		AXParametricObject byIndex = node("MeshSelector", list);
		byIndex.getParameter("SelectedMesh").intval = 1;
		AXParametricObject past = node("MeshSelector", list);
		past.getParameter("SelectedMesh").intval = 5;
		AXParametricObject bySeed = node("MeshSelector", list);
		bySeed.getParameter("Random Selection").boolval = true;
		AXParametricObject single = node("MeshSelector", meshList(box("C", 3)));
		single.getParameter("Random Selection").boolval = true;
		model.autobuild();

		Assert.Equal(new[] { 2f }, meshes(byIndex).ConvertAll(size));
		// parametricObjects[1] is box B; the selector's AXMesh is a different object, so it
		// outputs a copy.
		Assert.NotSame(meshes(model.parametricObjects[1])[0], meshes(byIndex)[0]);
		// Index 5 is past the two-entry list, so the selector outputs nothing rather than
		// wrapping.
		Assert.Empty(meshes(past));

		// The seed picks the same entry every time, different seeds reach both entries, and
		// a one-entry list gives its entry for every seed.
		HashSet<float> picked = new HashSet<float>();
		for (int seed = 0; seed < 10; seed++)
		{
			bySeed.getParameter("SelectedMesh").intval = seed;
			single.getParameter("SelectedMesh").intval = seed;
			output(bySeed).meshes = output(single).meshes = new List<AXMesh>();
			model.autobuild();
			Assert.Equal(new[] { 3f }, meshes(single).ConvertAll(size));
			List<float> first = meshes(bySeed).ConvertAll(size);
			model.autobuild();
			Assert.Equal(first, meshes(bySeed).ConvertAll(size));
			picked.UnionWith(first);
		}
		Assert.Equal(new HashSet<float> { 1, 2 }, picked);

		assertBuildsNothingRewiredToABox(byIndex);
	}

	[Fact]
	public void MeshSwitcherPassesAWhenTrueElseB()
	{
		AXParametricObject switcher = model.createNode("MeshSwitcher", "Switcher");
		model.connect(switcher.getParameter("Mesh A"), output(box("A", 1)));
		model.connect(switcher.getParameter("Mesh B"), output(box("B", 2)));
		switcher.getParameter("A/B").boolval = true;
		model.autobuild();
		Assert.Equal(new[] { 1f }, meshes(switcher).ConvertAll(size));

		switcher.getParameter("A/B").boolval = false;
		model.autobuild();
		Assert.Equal(new[] { 2f }, meshes(switcher).ConvertAll(size));
	}

	[Fact]
	public void MeshTogglerPassesClonesWhenOnAndEmptiesItsOutputWhenOff()
	{
		AXParametricObject a = box("A", 1);
		AXParametricObject toggler = model.createNode("MeshToggler", "Toggler");
		model.connect(toggler.getParameter("Mesh"), output(a));
		toggler.getParameter("On/Off").boolval = true;
		model.autobuild();
		Assert.Equal(new[] { 1f }, meshes(toggler).ConvertAll(size));
		Assert.NotSame(meshes(a)[0].mesh, meshes(toggler)[0].mesh);

		toggler.getParameter("On/Off").boolval = false;
		model.autobuild();
		// Off empties only the toggler's output; the source box still holds its one mesh.
		Assert.Empty(meshes(toggler));
		Assert.Single(meshes(a));
	}

	AXParametricObject noise(AXParametricObject source, int type, float amount)
	{
		AXParametricObject po = model.createNode("AX_NoiseDeformer", "Noise");
		model.connect(po.getParameter("Input Mesh"), output(source));
		po.getParameter("DeformerType").intval = type;
		po.getParameter("Amount").FloatVal = amount;
		return po;
	}

	[Fact]
	public void NoiseDeformerMovesVerticesAlongNormalsOrFromTheCentreBySeededNoise()
	{
		AXParametricObject a = box("A", 1.3f);
		// Five deformers read one box: type 0 along normals, type 1 from the centre, a repeat of
		// the first, Amount 0, and Seed 7.
		AXParametricObject alongNormals = noise(a, 0, 1), fromCentre = noise(a, 1, 1), again = noise(a, 0, 1), none = noise(a, 0, 0);
		AXParametricObject otherSeed = noise(a, 0, 1);
		otherSeed.getParameter("Seed").intval = 7;
		model.autobuild();

		Vector3[] source = meshes(a)[0].mesh.vertices;
		Vector3[] normals = meshes(a)[0].mesh.normals;
		Vector3[] moved = meshes(alongNormals)[0].mesh.vertices;
		Vector3[] outward = meshes(fromCentre)[0].mesh.vertices;
		bool anyMoved = false;
		for (int i = 0; i < source.Length; i++)
		{
			Vector3 step = moved[i] - source[i];
			// Along the normal: nothing moves across it.
			assertNear(normals[i] * (step.x * normals[i].x + step.y * normals[i].y + step.z * normals[i].z), step);
			// From the centre, by the same noise value.
			float value = step.x * normals[i].x + step.y * normals[i].y + step.z * normals[i].z;
			// The from-centre vertex moves along the unit vector from the origin by the same value
			// the along-normal one moved, so both types draw one noise value per vertex.
			assertNear(source[i] + source[i].normalized * value, outward[i]);
			anyMoved |= Mathf.Abs(value) > 0.01f;
		}
		Assert.True(anyMoved);
		Assert.Equal(moved, meshes(again)[0].mesh.vertices);
		Assert.NotEqual(moved, meshes(otherSeed)[0].mesh.vertices);
		// Amount 0 passes the source's own AXMesh through, not a copy.
		Assert.Same(meshes(a)[0], meshes(none)[0]);
		// The source box keeps its corners.
		Assert.All(source, v => Assert.Equal(0.65f, Mathf.Abs(v.x), 4));
	}

	[Fact]
	public void MeshListConsumerGeneratesInAGraphWithEveryNodeType()
	{
		DemoModel demo = new DemoModel();
		demo.model.autobuild();

		Assert.Null(demo.consumer.generator.generate(false, demo.consumer, false));
		Assert.Equal(4, meshes(demo.toggler).Count);
		Assert.Single(meshes(demo.selector));
	}

	[Fact]
	public void DemoControllerAnimatesMeshRepeater4AndRebuildsIt()
	{
		DemoModel demo = new DemoModel();
		// Afterwards the controller must have no coroutine left, Step X 0, Step Angle 10, Step Y
		// about -0.2; the second node sits at (0, Step Y, 0) with yaw -10°, the same sign flip as
		// in the radial test.
		demo.runAnimation(200);

		Assert.Equal(0, demo.controller.coroutineCount);
		Assert.Equal(0, demo.repeater.getParameter("Step X").FloatVal, 4);
		Assert.Equal(10, demo.repeater.getParameter("Step Angle").FloatVal, 4);
		float stepY = demo.repeater.getParameter("Step Y").FloatVal;
		Assert.Equal(-0.2f, stepY, 1);
		AXMesh second = meshes(demo.repeater)[1];
		assertNear(new Vector3(0, stepY, 0), position(second));
		assertNear(Quaternion.Euler(0, -10, 0) * Vector3.forward, AXUtilities.QuaternionFromMatrix(second.transMatrix) * Vector3.forward);
	}
}
