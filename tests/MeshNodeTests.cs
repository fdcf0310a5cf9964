using System.Collections.Generic;
using UnityEngine;
using AX;
using AX.Generators;
using Xunit;

public class MeshNodeTests
{
	readonly AXModel model = new GameObject("Model").AddComponent<AXModel>();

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
		AXParametricObject list = model.createNode("MeshListProvider", "MeshList");
		foreach (AXParametricObject source in sources)
			model.connect(list.getParameter("Add Mesh"), output(source));
		return list;
	}

	[Fact]
	public void MeshListProviderTurnsConnectedMeshesIntoNamedEntriesAndKeepsAFreshSlot()
	{
		AXParametricObject a = box("A"), b = box("B");
		AXParametricObject list = meshList(a, b);
		model.autobuild();

		MeshListProvider provider = (MeshListProvider)list.generator;
		Assert.Same(list, provider.getPreferredMeshListOutput());
		Assert.Equal("> A", provider.getListMeshInputParameter(0).Name);
		Assert.Same(output(b), provider.getListMeshInputParameter(1).DependsOn);
		Assert.Null(provider.getListMeshInputParameter(2));
		Assert.Equal("Add Mesh", list.parameters[list.parameters.Count - 1].Name);
		Assert.Equal(new[] { "> A", "> B" }, provider.mlpGetAllMeshInputs().ConvertAll(p => p.Name));
	}
}
