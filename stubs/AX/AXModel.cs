// Stand-in for the AX host's model: the component that holds a graph of nodes, and the host's way
// of creating, connecting and rebuilding them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using AX.Generators;

namespace AX
{
	public class AXModel : MonoBehaviour
	{
		public List<AXParametricObject> parametricObjects = new List<AXParametricObject>();

		/// <summary>
		/// Creates a node from its generator's type name, links node and generator both ways and
		/// lets the generator set up its parameters.
		/// </summary>
		public AXParametricObject createNode(string generatorTypeName, string name)
		{
			AXParametricObject po = new AXParametricObject();
			po.Name = name;
			po.model = this;
			po.generator = (Generator)Activator.CreateInstance(generatorType(generatorTypeName));
			po.generator.parametricObject = po;
			po.generator.init_parametricObject();
			parametricObjects.Add(po);
			return po;
		}

		/// <summary>
		/// Looks in the assemblies that build on the host and in the ones they reference.
		/// </summary>
		static Type generatorType(string name)
		{
			string host = typeof(Generator).Assembly.GetName().Name;
			List<Assembly> users = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == host)).ToList();
			IEnumerable<Assembly> candidates = users.Concat(users.SelectMany(a => a.GetReferencedAssemblies()).Select(Assembly.Load)).Append(typeof(Generator).Assembly);
			return candidates.SelectMany(a => a.GetTypes()).First(t => t.Name == name && typeof(Generator).IsAssignableFrom(t));
		}

		public void connect(AXParameter input, AXParameter output)
		{
			input.DependsOn = output;
			input.parametricObject.generator.connectionMadeWith(input, output);
		}

		public void disconnect(AXParameter input)
		{
			input.DependsOn = null;
			input.parametricObject.generator.connectionBrokenWith(input);
		}

		/// <summary>
		/// Polls and regenerates every node, each after the nodes it depends on.
		/// </summary>
		public void autobuild()
		{
			List<AXParametricObject> order = new List<AXParametricObject>();
			foreach (AXParametricObject po in parametricObjects)
				addAfterItsInputs(po, order);
			foreach (AXParametricObject po in order)
			{
				po.generator.pollInputParmetersAndSetUpLocalReferences();
				po.generator.pollControlValuesFromParmeters();
				po.generator.generate(false, po, false);
			}
		}

		static void addAfterItsInputs(AXParametricObject po, List<AXParametricObject> order)
		{
			if (order.Contains(po))
				return;
			foreach (AXParameter p in po.parameters)
				if (p.DependsOn != null)
					addAfterItsInputs(p.DependsOn.parametricObject, order);
			order.Add(po);
		}
	}
}
