/*
 * Passes one of two mesh inputs through as this node's output, chosen by a boolean input.
 * init_parametricObject registers the flag, the two mesh inputs and the output;
 * pollInputParmetersAndSetUpLocalReferences then looks them up by name into the private fields.
 * generate reads the flag, checks that the chosen input is ready, clones its upstream meshes,
 * finishes them as output, sets the boundary and optionally builds game objects. The lookup must
 * run before generate, which reads P_onOff and P_mesh1 or P_mesh2 directly.
 */
using UnityEngine;
using AX.Math;

namespace AX.Generators
{
	/// <summary>
	/// Passes through the meshes of input A when the A/B flag is true, otherwise the meshes of
	/// input B.
	/// </summary>
	public class MeshSwitcher : Generator3D, ICustomNode
	{
		private AXParameter P_onOff;
		private AXParameter P_mesh1;
		private AXParameter P_mesh2;




		public MeshSwitcher ()
		{

		}

		public override void initGUIColor ()
		{
			GUIColor = new Color32 ( 137, 194, 137, 255);
			GUIColorPro = new Color32 (137, 225, 137, 255);
			
			ThumbnailColor = new Color (.0f, 0.31f, 0.376f);
		}

		public override void init_parametricObject ()
		{
			
			base.init_parametricObject ();

			parametricObject.addParameter (new AXParameter (AXParameter.DataType.Bool, AXParameter.ParameterType.Input, "A/B"));
			parametricObject.addParameter (new AXParameter (AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh A"));
			parametricObject.addParameter (new AXParameter (AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh B"));
			parametricObject.addParameter (new AXParameter (AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));

		}


		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();

			// These names must match the ones registered in init_parametricObject exactly, or the
			// field is left null.
			P_onOff = parametricObject.getParameter ("A/B");

			P_mesh1 = parametricObject.getParameter ("Mesh A");
			P_mesh2 = parametricObject.getParameter ("Mesh B");

			P_Output = parametricObject.getParameter ("Output Mesh");
		}

		public override void pollControlValuesFromParmeters ()
		{
			base.pollControlValuesFromParmeters ();
			
		}

		public override GameObject generate (bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
		{
			if (parametricObject == null)
				return null;

			// The flag is read from the parameter at each call, since
			// pollControlValuesFromParmeters keeps no local copy of it.
			if (P_onOff.boolval) 
			{
				// Only the selected input has to be ready; a missing other input does not block
				// output.
				if(!parametricObject.hasInputMeshReady ("Mesh A"))
					return null;

				System.Collections.Generic.List<AXMesh> axm = new System.Collections.Generic.List<AXMesh>();
                // preGenerate runs only once the chosen input is ready, so the early return above
                // skips it.
                preGenerate ();
				
				// DependsOn is the upstream output parameter, and its meshes list is what gets
				// copied.
				AXParameter param = P_mesh1.DependsOn;
				
                if (param.meshes != null)
                {
                    for (int i = 0; i < param.meshes.Count; i++)
                    {
                        AXMesh mm = param.meshes[i].Clone();

                        axm.Add(mm);
                    }


                    // Meshes are cloned so finishing the output here does not change the upstream
                    // node's meshes.
                    parametricObject.finishMultiAXMeshAndOutput(axm, isReplica);
                    setBoundaryFromAXMeshes(axm);
                    if (makeGameObjects)
                    {
                        GameObject gameObjectsParent = parametricObject.makeGameObjectsFromAXMeshes(axm);
                        return gameObjectsParent;
                    }
                }
			} 
			else 
			{
				if(!parametricObject.hasInputMeshReady ("Mesh B"))
					return null;

                System.Collections.Generic.List<AXMesh> axm = new System.Collections.Generic.List<AXMesh>();
                preGenerate();

				AXParameter param = P_mesh2.DependsOn;

                if (param.meshes != null)
                {

                    for (int i = 0; i < param.meshes.Count; i++)
                    {
                        AXMesh mm = param.meshes[i].Clone();
                        axm.Add(mm);
                    }

                    parametricObject.finishMultiAXMeshAndOutput(axm, isReplica);
                    setBoundaryFromAXMeshes(axm);
                    if (makeGameObjects)
                    {
                        // Branch B passes true to makeGameObjectsFromAXMeshes, while branch A uses
                        // the one-argument call, so the two branches can build their objects
                        // differently.
                        GameObject gameObjectsParent = parametricObject.makeGameObjectsFromAXMeshes(axm, true);
                        return gameObjectsParent;
                    }
                }
			}
			// Null is returned when the chosen input's meshes list is null, or when
			// makeGameObjects is false; in that second case the output meshes were still finished
			// above.
			return null;
		}
	}
}
