using System.Collections.Generic;

namespace AX.Generators
{
	/// <summary>
	/// Base of the nodes that read the entries of a connected shape list.
	/// </summary>
	public class ShapeListConsumer : Generator2D
	{
		public AXParameter P_ShapeList;
		public AXParametricObject ShapeListPO;

		public override void init_parametricObject()
		{
			base.init_parametricObject();
			parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Input, "Shape List"));
		}

		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();

			P_ShapeList = parametricObject.getParameter("Shape List");

			// store shapelistpo if a shape list is connected
			if (P_ShapeList != null && P_ShapeList.DependsOn != null && P_ShapeList.DependsOn.parametricObject.generator is IShapeListProvider slp)
			{
				ShapeListPO = slp.getPreferredShapeListOutput();
			}
			else
			{
				ShapeListPO = null;
			}
		}

		/// <summary>
		/// For each entry of the list, in order, the shape output it is connected to, or null for an
		/// empty entry.
		/// </summary>
		public List<AXParameter> getAllShapeListShapeParameters(bool ConnectedOnly)
		{
			List<AXParameter> shapes = new List<AXParameter>();
			IShapeListProvider slp = ShapeListPO.generator as IShapeListProvider;
			AXParameter entry;
			for (int i = 0; (entry = slp.getListShapeInputParameter(i, ConnectedOnly)) != null; i++)
			{
				shapes.Add(entry.DependsOn);
			}
			return shapes;
		}
	}
}
