/*
 * Tests the shape nodes of an AX model: a shape drawn from a small drawing code, a shape list that
 * passes one of its sources, and the row and grid repeaters that copy list entries. Each test
 * wires nodes through the model with createNode and connect, sets parameters, calls
 * model.autobuild, and then reads the generated Clipper paths and the node bounds. Clipper
 * coordinates are integers at 10000 per model unit, so a 1-unit square spans 0 to 10000.
 */
using System.Collections.Generic;
using UnityEngine;
using AX;
using AXClipperLib;
using Xunit;

public class ShapeNodeTests
{
	/// <summary>
	/// A new GameObject and model for each test instance, so nodes from one test never reach
	/// another.
	/// </summary>
	readonly AXModel model = new GameObject("Model").AddComponent<AXModel>();

	/// <summary>
	/// Draws a square with corners at (0,0), (size,0), (size,size) and (0,size).
	/// </summary>
	const string squareCode = "mov 0 0\ndrw size 0\ndrw size size\ndrw 0 size";

	AXParametricObject shape(string name, float size, string code = squareCode)
	{
		return DemoModel.shape(model, name, size, code);
	}

	AXParametricObject shapeList(params AXParametricObject[] sources)
	{
		return DemoModel.shapeList(model, sources);
	}

	/// <summary>
	/// Feeds the list's Output into a new node of the given type; Step_Y 0 keeps copies stepping
	/// only along x unless a test changes it.
	/// </summary>
	AXParametricObject repeater(string type, AXParametricObject list, float stepX)
	{
		AXParametricObject po = model.createNode(type, type);
		model.connect(po.getParameter("Shape List"), list.getParameter("Output"));
		po.getParameter("Step_X").FloatVal = stepX;
		po.getParameter("Step_Y").FloatVal = 0;
		return po;
	}

	/// <summary>
	/// Flattens the output polytree into plain paths, outer and hole alike.
	/// </summary>
	static List<List<IntPoint>> outlines(AXParametricObject po)
	{
		return Clipper.PolyTreeToPaths(po.generator.P_Output.polyTree);
	}

	/// <summary>
	/// Checks bounds by centre and size, which together pin down all four edges.
	/// </summary>
	static void assertBounds(AXParametricObject po, float left, float bottom, float right, float top)
	{
		Assert.Equal((left + right) / 2, po.bounds.center.x, 3);
		Assert.Equal((bottom + top) / 2, po.bounds.center.y, 3);
		Assert.Equal(right - left, po.bounds.size.x, 3);
		Assert.Equal(top - bottom, po.bounds.size.y, 3);
	}

	static void assertRect(List<IntPoint> path, long left, long bottom, long right, long top)
	{
		IntRect r = Clipper.GetBounds(new List<List<IntPoint>> { path });
		// IntRect's top holds the smaller y here, so the expected left, bottom, right, top is
		// matched against left, top, right, bottom.
		Assert.Equal(new[] { left, bottom, right, top }, new[] { r.left, r.top, r.right, r.bottom });
	}

	[Fact]
	public void ImprovedShapeDrawsItsCodeIntoExteriorAndHolePaths()
	{
		// For size 2 the outer loop runs 0..6 one way and the inner loop 2..4 the opposite way,
		// becoming a hole.
		AXParametricObject frame = shape("Frame", 2, "mov 0 0\ndrw size*3 0\ndrw size*3 size*3\ndrw 0 size*3\nmov size size\ndrw size size*2\ndrw size*2 size*2\ndrw size*2 size");
		model.autobuild();

		AXParameter exterior = frame.getParameter("Exterior Paths"), interior = frame.getParameter("Interior Paths");
		Assert.Single(exterior.paths);
		assertRect(exterior.paths[0], 0, 0, 60000, 60000);
		Assert.Single(interior.paths);
		assertRect(interior.paths[0], 20000, 20000, 40000, 40000);
		assertBounds(frame, 0, 0, 6, 6);

		// An inactive shape leaves no polytree after the next build.
		frame.isActive = false;
		model.autobuild();
		Assert.Null(frame.getParameter("Output Spline").polyTree);
	}

	[Fact]
	public void ShapeListNamesEntriesAfterTheirSourcesAndPassesTheChosenOne()
	{
		AXParametricObject small = shape("Small", 1), big = shape("Big", 2);
		AXParametricObject list = shapeList(small, big);

		List<AXParameter> inputs = list.getAllInputShapes();
		// Each entry is named after its source, followed by a trailing empty Add Shape slot.
		Assert.Equal(new[] { "Small", "Big", "Add Shape" }, inputs.ConvertAll(p => p.Name));
		// Default Shape ID 0 passes the first source's polytree through as the same object, not a
		// copy.
		Assert.Same(small.getParameter("Output Spline").polyTree, list.getParameter("Output").polyTree);

		list.getParameter("Default Shape ID").intval = 1;
		model.autobuild();
		Assert.Same(big.getParameter("Output Spline").polyTree, list.getParameter("Output").polyTree);

		// Disconnecting the chosen entry renames it Add Shape and leaves the list with no output.
		model.disconnect(inputs[1]);
		Assert.Equal("Add Shape", inputs[1].Name);
		Assert.Null(list.getParameter("Output").polyTree);
		Assert.Null(list.getParameter("Output").paths);
	}

	[Fact]
	public void ShapeListRepeaterUnitesARowOfCopiesFromItsSteps()
	{
		AXParametricObject list = shapeList(shape("A", 1));
		AXParametricObject row = repeater("ShapeListRepeater", list, 1);
		// With Step_X 1 and Step_Scale_Y 1 the unit squares sit at x 0, 1, 2 with heights 1, 2 and
		// 3, so the union spans 0..3 both ways.
		row.getParameter("Max_Nodes").intval = 3;
		row.getParameter("Repeat").boolval = true;
		row.getParameter("Step_Scale_Y").FloatVal = 1;
		model.autobuild();

		// Three touching squares, each a step taller, make one outline.
		Assert.Single(outlines(row));
		assertBounds(row, 0, 0, 3, 3);

		// Without Repeat each entry is placed once, whatever Max_Nodes allows.
		row.getParameter("Repeat").boolval = false;
		model.autobuild();
		assertBounds(row, 0, 0, 1, 1);

		// Rewired to a shape that is no list, the repeater no longer places the old list.
		model.connect(row.getParameter("Shape List"), shape("B", 1).getParameter("Output Spline"));
		// Cleared by hand first, so the null check shows this build wrote nothing.
		row.generator.P_Output.polyTree = null;
		model.autobuild();
		Assert.Null(row.generator.P_Output.polyTree);
	}

	[Fact]
	public void ShapeListRepeaterPicksEntriesBySeed()
	{
		AXParametricObject row = repeater("ShapeListRepeater", shapeList(shape("A", 1), shape("B", 2)), 3);
		row.getParameter("Max_Nodes").intval = 4;
		// Four copies 3 units apart, none touching, each picked from the 1- and 2-unit squares by
		// Random_Seed.
		row.getParameter("Randomize_Selection").boolval = true;

		HashSet<long> sizes = new HashSet<long>();
		for (int seed = 0; seed < 10; seed++)
		{
			row.getParameter("Random_Seed").intval = seed;
			model.autobuild();
			// Building twice with one seed must give identical paths, so the choice follows only
			// the seed.
			List<List<IntPoint>> first = outlines(row);
			model.autobuild();
			Assert.Equal(first, outlines(row));
			Assert.Equal(4, first.Count);
			foreach (List<IntPoint> path in first)
			{
				IntRect r = Clipper.GetBounds(new List<List<IntPoint>> { path });
				sizes.Add(r.right - r.left);
			}
		}
		// Across seeds 0 to 9 both widths, 10000 and 20000, must appear.
		Assert.Equal(new HashSet<long> { 10000, 20000 }, sizes);
	}

	[Fact]
	public void ShapeListRepeaterCentresShapesAndAppliesStepExpressions()
	{
		AXParametricObject row = repeater("ShapeListRepeater", shapeList(shape("A", 1)), 0);
		row.getParameter("Max_Nodes").intval = 3;
		row.getParameter("Repeat").boolval = true;
		row.getParameter("Center Shapes").boolval = true;
		// CurrentRepeatStep of 0, 1 and 2 gives 0, 2 and 8, and the unit squares then reach from
		// -0.5 to 8.5.
		row.getParameter("Step_X Expression").StringVal = "CurrentRepeatStep * CurrentRepeatStep * 2";
		model.autobuild();

		// Copies centred on x = 0, 2 and 8.
		Assert.Equal(3, outlines(row).Count);
		assertBounds(row, -0.5f, -0.5f, 8.5f, 0.5f);
	}

	[Fact]
	public void ShapeListGridRepeaterPlacesRowsByColumns()
	{
		// Three columns 2 apart and two rows 3 apart of a unit square span x 0..5 and y 0..4.
		AXParametricObject grid = repeater("ShapeListGridRepeater", shapeList(shape("A", 1)), 2);
		grid.getParameter("Step_Y").FloatVal = 3;
		grid.getParameter("Col_Count").intval = 3;
		grid.getParameter("Row_Count").intval = 2;
		model.autobuild();

		Assert.Equal(6, outlines(grid).Count);
		assertBounds(grid, 0, 0, 5, 4);

		// A row expression replaces the linear step: rows at y = 0 and 5.
		grid.getParameter("Step_Y Expression").StringVal = "CurrentStepY * 5";
		model.autobuild();
		assertBounds(grid, 0, 0, 5, 6);
	}

	[Fact]
	public void ShapeListGridRepeaterLeavesOneGapForOneEmptyEntry()
	{
		AXParametricObject list = shapeList(shape("A", 1), shape("B", 1), shape("C", 1));
		// Leaves the middle of three entries empty.
		model.disconnect(list.getParameter("B"));
		AXParametricObject grid = repeater("ShapeListGridRepeater", list, 2);
		grid.getParameter("Col_Count").intval = 3;
		grid.getParameter("Row_Count").intval = 1;
		model.autobuild();

		// The empty entry keeps its column, so C lands in the third column at 40000..50000 and x
		// 2..3 stays open.
		Assert.Equal(2, outlines(grid).Count);
		assertRect(outlines(grid)[1], 40000, 0, 50000, 10000);

		// With Ignore_Empty_Entries the empty slot is skipped and all three columns get a square.
		grid.getParameter("Ignore_Empty_Entries").boolval = true;
		model.autobuild();
		Assert.Equal(3, outlines(grid).Count);
	}
}
