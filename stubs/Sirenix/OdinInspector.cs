// Stand-in for the Odin inspector's layout attributes: they keep their arguments, which the editor
// would read to draw the fields.
using System;

namespace Sirenix.OdinInspector
{
	[AttributeUsage(AttributeTargets.All)]
	public class HideLabelAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public class LabelWidthAttribute : Attribute
	{
		public float Width;

		public LabelWidthAttribute(float width)
		{
			Width = width;
		}
	}

	/// <summary>
	/// Fields with the same GroupID draw on one line.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class HorizontalGroupAttribute : Attribute
	{
		public string GroupID;
		public float Width;
		public int MarginLeft;
		public int MarginRight;
		public float Order;

		public HorizontalGroupAttribute(string group, float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0)
		{
			GroupID = group;
			Width = width;
			MarginLeft = marginLeft;
			MarginRight = marginRight;
			Order = order;
		}
	}
}
