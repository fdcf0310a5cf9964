/*
 * Displaces the vertices of the meshes arriving on "Input Mesh" by Perlin noise sampled at each
 * vertex position and scaled by Amount. Parameters are declared in init_parametricObject, bound to
 * the P_ fields by pollInputParmetersAndSetUpLocalReferences, and copied into plain fields by
 * pollControlValuesFromParmeters. generate reads only those plain fields, so both polls must run
 * before it. Each vertex moves either along its normal or away from the source mesh's bounds
 * center. The resulting meshes, with bounds copied from the upstream node, become this node's
 * output.
 */
using System.Collections.Generic;
using UnityEngine;
using AXClipperLib;
using AXGeometryTools;
using LibNoise.Unity;
using LibNoise.Unity.Generator;


namespace AX.Generators
{
	public class AX_NoiseDeformer : Deformer, ICustomNode
	{
		public AXParameter P_DefType;
		/// <summary>
		/// Index into the DeformerType option labels: 1 pushes vertices away from the bounds
		/// center, and 0 or any other value pushes them along their normals.
		/// </summary>
		public int deformerType;

		public AXParameter P_Seed;
		public AXParameter P_Octaves;
		public AXParameter P_Frequency;
		public AXParameter P_Persistence;
		public AXParameter P_Lacunarity;

		public AXParameter P_Amount;
		/// <summary>
		/// Multiplier on each noise sample. When it is 0, generate passes the input meshes through
		/// without cloning them.
		/// </summary>
		public float amount;

		public AXParameter P_ModifierCurve;
		public AnimationCurve modifierCurve;

		/// <summary>
		/// Fallback noise settings. pollControlValuesFromParmeters overwrites them with the
		/// parameter values, or with these same defaults when a parameter is missing.
		/// </summary>
		public int seed = 1;
		public int octaves = 2;
		public float frequency = 2.0f;
		public float persistence = 0.5f;
		public float lacunarity = 1.5f;

		public AX_NoiseDeformer()
		{
		}

		public override void init_parametricObject()
		{
			base.init_parametricObject();
			parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Input Mesh"));
			parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
			// Label order matters: the chosen index becomes deformerType, and generate treats
			// index 1 as From Center and everything else as Vertex Normal.
			P_DefType = parametricObject.addParameter(new AXParameter(AXParameter.DataType.CustomOption, "DeformerType"));
			P_DefType.optionLabels = new List<string>();
			P_DefType.optionLabels.Add("Vertex Normal");
			P_DefType.optionLabels.Add("From Center");

			parametricObject.addParameter(AXParameter.DataType.Int, "Seed", 1);
			parametricObject.addParameter(AXParameter.DataType.Int, "Octaves", 2);
			parametricObject.addParameter(AXParameter.DataType.Float, "Frequency", 2.0f);
			parametricObject.addParameter(AXParameter.DataType.Float, "Persistence", 0.5f);
			parametricObject.addParameter(AXParameter.DataType.Float, "Lacunarity", 1.5f);
			parametricObject.addParameter(AXParameter.DataType.Float, "Amount", 1.0f);

			P_ModifierCurve = parametricObject.addParameter(AXParameter.DataType.AnimationCurve, "ModifierCurve");
			// The default modifier curve is flat, with value 1 at time 0 and at time 10.
			Keyframe[] keyFrames = new Keyframe[2];
			keyFrames[0] = new Keyframe(0, 1);
			keyFrames[1] = new Keyframe(10, 1);
			P_ModifierCurve.animationCurve = new AnimationCurve(keyFrames);
		}

		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();
			P_DefType = parametricObject.getParameter("DeformerType");
			P_Seed = parametricObject.getParameter("Seed");
			P_Octaves = parametricObject.getParameter("Octaves");
			P_Frequency = parametricObject.getParameter("Frequency");
			P_Persistence = parametricObject.getParameter("Persistence");
			P_Lacunarity = parametricObject.getParameter("Lacunarity");
			// Accepts either capitalization of the name, so a parameter stored as "amount" still
			// binds.
			P_Amount = parametricObject.getParameter(new string[]{
				"Amount",
				"amount"
			});
			P_ModifierCurve = parametricObject.getParameter("ModifierCurve");
		}

		public override void pollControlValuesFromParmeters()
		{
			base.pollControlValuesFromParmeters();
			deformerType = (P_DefType == null) ? 0 : P_DefType.intval;

			seed = (P_Seed == null) ? 1 : P_Seed.IntVal;
			octaves = (P_Octaves == null) ? 2 : P_Octaves.IntVal;
			frequency = (P_Frequency == null) ? 2.0f : P_Frequency.FloatVal;
			persistence = (P_Persistence == null) ? 0.5f : P_Persistence.FloatVal;
			lacunarity = (P_Lacunarity == null) ? 1.5f : P_Lacunarity.FloatVal;
			// Unlike the other fallbacks, a missing Amount yields 0, so generate leaves meshes
			// undeformed.
			amount = (P_Amount == null) ? 0f : P_Amount.FloatVal;

			if (P_ModifierCurve != null)
			{
				modifierCurve = P_ModifierCurve.animationCurve;
			}
		}

		public override GameObject generate(bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
		{
			// Nothing is produced until the upstream mesh on "Input Mesh" is ready.
			if (parametricObject == null || !parametricObject.hasInputMeshReady("Input Mesh"))
			{
				return null;
			}
			preGenerate();

			List<AXMesh> new_axMeshes = new List<AXMesh>();
			AXParameter p_Input = this.P_Input.DependsOn;
			AXParametricObject input_po = p_Input.parametricObject;

			// A fresh generator is built on every call, so the same settings and vertex positions
			// always give the same offsets.
			Perlin noiseGen = new Perlin();
			noiseGen.Seed = seed;
			noiseGen.Frequency = frequency;
			noiseGen.OctaveCount = octaves;
			noiseGen.Persistence = persistence;
			noiseGen.Lacunarity = lacunarity;

			if (p_Input != null)
			{
				if (p_Input.meshes != null)
				{
					AXMesh newAXMesh = null;
					for (int o = 0; o < P_Input.DependsOn.meshes.Count; o++)
					{
						// With no deformation, the upstream AXMesh itself is added rather than a
						// copy, so the output shares it with the input node.
						if (amount == 0)
						{
							newAXMesh = P_Input.DependsOn.meshes[o];
						}
						else
						{
							// The mesh is cloned before editing so the upstream node's mesh stays
							// untouched. Vertices and normals are taken as arrays and written back
							// in one assignment after the loop.
							newAXMesh = P_Input.DependsOn.meshes[o].Clone();
							Mesh mesh = newAXMesh.mesh;
							Vector3[] vertices = mesh.vertices;
							Vector3[] normals = mesh.normals;
							for (int i = 0; i < vertices.Length; i++)
							{
								// For example, a noise sample of 0.3 with amount 2 gives an offset
								// of 0.6 units.
								float pointValue = (float)noiseGen.GetValue(vertices[i]) * amount;
								switch (deformerType)
								{
									case 1:
										// The direction is measured from the bounds center of the
										// uncloned source mesh. With that center at the origin, a
										// vertex at (2,0,0) moves along +X by pointValue.
										Vector3 normalVector = (vertices[i] - (P_Input.DependsOn.meshes[o].mesh.bounds.center)).normalized;
										vertices[i] += normalVector * pointValue;
										break;
									case 0:
									default:
										vertices[i] += normals[i] * pointValue;
										break;
								}
							}
							// Assigning the edited array back to the mesh is what applies the
							// displacement.
							mesh.vertices = vertices;
						}
						new_axMeshes.Add(newAXMesh);
					}
					// Bounds are copied from the input node, not recomputed from the displaced
					// vertices.
					parametricObject.boundsMesh = input_po.boundsMesh;
					parametricObject.bounds = input_po.bounds;

					parametricObject.finishMultiAXMeshAndOutput(new_axMeshes, isReplica);
					if (makeGameObjects)
					{
						return parametricObject.makeGameObjectsFromAXMeshes(new_axMeshes, false, true);
					}
				}
			}
			return null;
		}
	}
}
