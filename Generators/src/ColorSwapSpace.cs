/*
 * Holds ten serializable colors for color swapping and lays them out in the inspector with Odin
 * attributes as two rows of five swatches, with no logic of its own.
 */
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// color swappers.
/// </summary>

[System.Serializable]
public class ColorSwapSpace
{
	#region Swap Color Field
	/// <summary>
	/// Color00 through Color04 share the Row0 group, so they draw side by side without labels, with
	/// defaults black, black, blue, white, white.
	/// </summary>
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row0", 0, 0, 0, 0)]
	public Color Color00 = Color.black;
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row0", 0, 0, 0, 0)]
	public Color Color01 = Color.black;
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row0", 0, 0, 0, 0)]
	public Color Color02 = Color.blue;
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row0", 0, 0, 0, 0)]
	public Color Color03 = Color.white;
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row0", 0, 0, 0, 0)]
	public Color Color04 = Color.white;
	/// <summary>
	/// Color05 through Color09 repeat the first row's defaults in the separate Row1 group.
	/// </summary>
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row1", 0, 0, 0, 0)]
	public Color Color05 = Color.black;
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row1", 0, 0, 0, 0)]
	public Color Color06 = Color.black;
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row1", 0, 0, 0, 0)]
	public Color Color07 = Color.blue;
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row1", 0, 0, 0, 0)]
	public Color Color08 = Color.white;
	[HideLabel, LabelWidth(15)]
	[HorizontalGroup("Row1", 0, 0, 0, 0)]
	public Color Color09 = Color.white;
	#endregion 
}
