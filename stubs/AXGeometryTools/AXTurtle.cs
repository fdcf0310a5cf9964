// Stand-in for the AX host's geometry tools: the drawing turtle and the path utilities the nodes
// call.
using System.Collections.Generic;
using AXClipperLib;
using AXGeometryTools.AXBezierSplines;

namespace AXGeometryTools
{
	public class AXTurtle
	{
		public List<List<IntPoint>> paths = new List<List<IntPoint>>();
		public PolyTree polytree;
		public Spline s = new Spline();
	}

	public static class Utilities
	{
		/// <summary>
		/// IntPoint units per world unit.
		/// </summary>
		public static int IntPointPrecision = 10000;

		/// <summary>
		/// Drops the points of closed paths that stray less than the distance from a straight run.
		/// </summary>
		public static List<List<IntPoint>> cleanPaths(List<List<IntPoint>> paths, int distance)
		{
			return Clipper.fromPaths64(Clipper2Lib.Clipper.SimplifyPaths(Clipper.toPaths64(paths), distance, true));
		}
	}
}

namespace AXGeometryTools.AXBezierSplines
{
	/// <summary>
	/// The settings of the spline the turtle draws.
	/// </summary>
	public class Spline
	{
		public bool isClosed;
		public float breakAngle;
	}
}
