/*
 * Checks by reflection that ColorSwapSpace has exactly ten public fields, Color00 to Color09, with
 * palette defaults, inspector attributes laying them out in two rows, and Serializable on the
 * class.
 */
using System.Linq;
using System.Reflection;
using Sirenix.OdinInspector;
using UnityEngine;
using Xunit;

public class ColorSwapSpaceTests
{
	[Fact]
	public void TenColoursKeepTheirDefaultsAndDrawInTwoRowsOfFive()
	{
		ColorSwapSpace palette = new ColorSwapSpace();
		Color[] defaults = { Color.black, Color.black, Color.blue, Color.white, Color.white };
		FieldInfo[] fields = typeof(ColorSwapSpace).GetFields();
		Assert.Equal(10, fields.Length);
		for (int i = 0; i < 10; i++)
		{
			FieldInfo field = typeof(ColorSwapSpace).GetField("Color0" + i);
			Assert.Equal(defaults[i % 5], (Color)field.GetValue(palette));
			// Integer division puts i = 0 to 4 in Row0 and 5 to 9 in Row1, as i % 5 repeats the
			// five defaults per row.
			Assert.Equal("Row" + i / 5, field.GetCustomAttribute<HorizontalGroupAttribute>().GroupID);
			Assert.NotNull(field.GetCustomAttribute<HideLabelAttribute>());
			Assert.Equal(15, field.GetCustomAttribute<LabelWidthAttribute>().Width);
		}
		Assert.True(System.Attribute.IsDefined(typeof(ColorSwapSpace), typeof(System.SerializableAttribute)));
	}
}
