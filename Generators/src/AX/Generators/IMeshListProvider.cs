using System.Collections.Generic;

namespace AX.Generators
{
	/// <summary>
	/// A node that offers a list of mesh entries to the nodes connected to it.
	/// </summary>
	public interface IMeshListProvider
	{
		AXParametricObject getPreferredMeshListOutput();

		List<AXParameter> mlpGetAllMeshInputs();

		AXParameter getListMeshInputParameter(int index, bool ConnectedOnly = false);
	}

	/// <summary>
	/// Marks a node that reads a mesh list.
	/// </summary>
	public interface IMeshListConsumer
	{
	}
}
