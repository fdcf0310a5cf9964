using System.Collections.Generic;

namespace AX.Generators
{
	/// <summary>
	/// Base of the shape-list nodes: its entries are the Spline inputs of the preferred list.
	/// </summary>
	public class ShapeListProvider : Generator2D
	{
		// This is the Preferred Shape List output.
		public AXParametricObject P_PreferredShapeList;

		public virtual AXParametricObject getPreferredShapeListOutput()
		{
			return P_PreferredShapeList;
		}

		/// <summary>
		/// The index-th Spline input of the preferred list, counting connected ones only when asked.
		/// A trailing "Add Shape" input is the empty slot for new connections, so it is left out.
		/// </summary>
		public AXParameter getListShapeInputParameter(int index, bool ConnectedOnly = false)
		{
			if (P_PreferredShapeList == null)
			{
				return null;
			}

			List<AXParameter> entries = P_PreferredShapeList.getAllInputShapes();
			if (entries.Count > 0 && entries[entries.Count - 1].Name == "Add Shape")
			{
				entries.RemoveAt(entries.Count - 1);
			}
			if (ConnectedOnly == true)
			{
				entries = entries.FindAll(p => p.DependsOn != null);
			}
			return (index < entries.Count) ? entries[index] : null;
		}
	}
}
