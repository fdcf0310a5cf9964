using UnityEngine;
using AXClipperLib;
using AXGeometryTools;

/// <summary>
/// Here's a barebones geometry consumer. It hardly does anything other than
/// than pretend to be one in the context of generating a complex system.
/// </summary>
namespace AX.Generators
{
	/// <summary>
	/// Carries no behaviour of its own beyond the base class and the interfaces it declares.
	/// </summary>
	internal class MeshListConsumer : Generator3D, IMeshListConsumer, ICustomNode
	{

		public MeshListConsumer()
		{

		}

	}
}
