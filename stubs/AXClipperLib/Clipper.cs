// Stand-in for the AX host's polygon clipping library: the types the nodes call, handing the work
// on to the Clipper2 package.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace AXClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		/// <summary>
		/// Rounds to the nearest integer, unlike the Clipper library's IntPoint, whose double
		/// constructor truncates toward zero.
		/// </summary>
		public IntPoint(double x, double y)
		{
			X = (long)System.Math.Round(x);
			Y = (long)System.Math.Round(y);
		}
	}

	public struct IntRect
	{
		public long left;
		public long top;
		public long right;
		public long bottom;
	}

	public enum PolyType { ptSubject }

	public enum ClipType { ctUnion = C2.ClipType.Union, ctDifference = C2.ClipType.Difference }

	public enum PolyFillType { pftNonZero = C2.FillRule.NonZero }

	public class PolyNode
	{
		public List<PolyNode> Childs = new List<PolyNode>();
		public List<IntPoint> Contour = new List<IntPoint>();
		public bool IsHole;
	}

	public class PolyTree : PolyNode
	{
	}

	public class Clipper
	{
		public const int ioPreserveCollinear = 4;

		C2.Clipper64 clipper = new C2.Clipper64();

		public Clipper(int InitOptions = 0)
		{
			clipper.PreserveCollinear = (InitOptions & ioPreserveCollinear) != 0;
		}

		public void AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
		{
			if (closed)
				clipper.AddSubject(toPaths64(ppg));
			else
				clipper.AddOpenSubject(toPaths64(ppg));
		}

		/// <summary>
		/// Clips the subjects into the tree, with the subjects' fill rule.
		/// </summary>
		public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
		{
			C2.PolyTree64 result = new C2.PolyTree64();
			// clipFillType is ignored here and only subjects can be added, whereas the Clipper
			// library fills clip polygons by their own rule.
			bool succeeded = clipper.Execute((C2.ClipType)clipType, (C2.FillRule)subjFillType, result);
			polytree.Childs.Clear();
			addChildren(polytree, result);
			return succeeded;
		}

		static void addChildren(PolyNode node, C2.PolyPath64 path)
		{
			for (int i = 0; i < path.Count; i++)
			{
				PolyNode child = new PolyNode();
				child.Contour = fromPath64(path[i].Polygon);
				child.IsHole = path[i].IsHole;
				node.Childs.Add(child);
				addChildren(child, path[i]);
			}
		}

		/// <summary>
		/// Every contour of the tree, outlines and holes, depth first.
		/// </summary>
		public static List<List<IntPoint>> PolyTreeToPaths(PolyTree polytree)
		{
			List<List<IntPoint>> paths = new List<List<IntPoint>>();
			addContours(polytree, paths);
			return paths;
		}

		static void addContours(PolyNode node, List<List<IntPoint>> paths)
		{
			foreach (PolyNode child in node.Childs)
			{
				paths.Add(child.Contour);
				addContours(child, paths);
			}
		}

		public static IntRect GetBounds(List<List<IntPoint>> paths)
		{
			C2.Rect64 r = C2.Clipper.GetBounds(toPaths64(paths));
			IntRect rect;
			rect.left = r.left;
			rect.top = r.top;
			rect.right = r.right;
			rect.bottom = r.bottom;
			return rect;
		}

		internal static C2.Paths64 toPaths64(List<List<IntPoint>> paths)
		{
			C2.Paths64 result = new C2.Paths64();
			foreach (List<IntPoint> path in paths)
				result.Add(new C2.Path64(path.ConvertAll(pt => new C2.Point64(pt.X, pt.Y))));
			return result;
		}

		internal static List<List<IntPoint>> fromPaths64(C2.Paths64 paths)
		{
			return paths.ConvertAll(fromPath64);
		}

		static List<IntPoint> fromPath64(C2.Path64 path)
		{
			return path.ConvertAll(pt => new IntPoint(pt.X, pt.Y));
		}
	}
}
