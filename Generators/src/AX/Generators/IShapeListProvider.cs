namespace AX.Generators
{
	/// <summary>
	/// A node that offers a list of shape entries to the nodes connected to it.
	/// </summary>
	public interface IShapeListProvider
	{
		AXParametricObject getPreferredShapeListOutput();

		AXParameter getListShapeInputParameter(int index, bool ConnectedOnly);
	}
}
