/*
 * Picks one entry of an upstream mesh list, by index or by a seeded random draw, and passes its
 * meshes on with only an optional material override. The input poll binds the parameters, folds an
 * entry named "Selected Mesh" into "SelectedMesh" and resolves MeshListPO from the connected
 * provider. generate clones the chosen entry's meshes, sends them to the output and may build game
 * objects; updateMeshListReference re-resolves MeshListPO on demand.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace AX.Generators
{
	public class MeshSelector : Generator3D, IMeshListConsumer, ICustomNode
	{
		/// <summary>
		/// Set by init_parametricObject and re-fetched in the input poll only while still null,
		/// except P_SelectedMesh, which is looked up every time.
		/// </summary>
		public AXParameter P_MeshList;
		public AXParameter P_SelectedMesh;

		public AXParametricObject MeshListPO;

        public AXParameter P_RandomizeSelection;

		public bool randomizeSelection;


        public MeshSelector()
        {
        }

        public override void initGUIColor()
        {
            GUIColor = new Color32(137, 194, 137, 255);
            GUIColorPro = new Color32(137, 225, 137, 255);

            ThumbnailColor = new Color(.0f, 0.31f, 0.376f);
        }

        public override void init_parametricObject()
        {

            base.init_parametricObject();

            // The return value of addParameter is stored directly, so the fields are usable on a
            // new node before any poll.
            P_SelectedMesh = parametricObject.addParameter(AXParameter.DataType.Int, "SelectedMesh", 0);
            P_MaterialTool = parametricObject.addParameter(new AXParameter(AXParameter.DataType.MaterialTool, AXParameter.ParameterType.Input, "Override Material"));
            P_MeshList = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh List"));
            P_Output = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
            P_RandomizeSelection = parametricObject.addParameter(AXParameter.DataType.Bool, "Random Selection");


        }

		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();

			if (P_MeshList == null) 
			{
				P_MeshList = parametricObject.getParameter ("Mesh List");
			}

			// A parameter named "Selected Mesh" is renamed in place so that both spellings end up
			// under the one name used afterwards.
			P_SelectedMesh = parametricObject.getParameter ("Selected Mesh");
			if (P_SelectedMesh != null) 
			{
				P_SelectedMesh.Name = "SelectedMesh";
			}
			else
			{
				P_SelectedMesh = parametricObject.getParameter ("SelectedMesh");
			}

			if (P_MaterialTool == null) 
			{
				P_MaterialTool = parametricObject.getParameter ("Override Material");
			}

			if (P_RandomizeSelection == null)
			{
				P_RandomizeSelection = parametricObject.getParameter("Random Selection");
			}

			if (P_Output == null)
			{
				P_Output = parametricObject.getParameter("Output Mesh");
			}
			#region setup material
			// Same material handling as the repeater: copy from the tool's object, clear when
			// unconnected, leave unchanged when the input is missing.
			if (P_MaterialTool != null) 
			{
				if (P_MaterialTool.DependsOn != null ) 
				{
					if (P_MaterialTool.DependsOn.parametricObject != null) 
					{
						parametricObject.axMat = P_MaterialTool.DependsOn.parametricObject.axMat;
						parametricObject.axTex = P_MaterialTool.DependsOn.parametricObject.axTex;
					}
					else
					{
						parametricObject.axMat = null;
						parametricObject.axTex = null;
					}
				}
				else
				{
					parametricObject.axMat = null;
					parametricObject.axTex = null;
				}
			}
			#endregion

            // store meshlistpo if any
            if (P_MeshList != null && P_MeshList.DependsOn != null)
			{
                // A connection to anything other than a mesh-list provider clears MeshListPO,
                // which makes generate return null.
                if (P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider)
                {
                    IMeshListProvider mlp = P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;

                    MeshListPO = mlp.getPreferredMeshListOutput();
                }
                else
                {
                    MeshListPO = null;
                }
            }
			else
			{
				MeshListPO = null;
			}
			
		}

		public override void pollControlValuesFromParmeters ()
		{
			base.pollControlValuesFromParmeters ();

            randomizeSelection = P_RandomizeSelection != null ? P_RandomizeSelection.boolval : false;

            // store meshlistpo if any
            if (P_MeshList != null && P_MeshList.DependsOn != null)
            {
                if (P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider)
                {
                    IMeshListProvider mlp = P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;

                    MeshListPO = mlp.getPreferredMeshListOutput();
                }
            }
			
		}

        /// <summary>
        /// True when any input mesh parameter has exactly this name; the string comparison is
        /// case-sensitive.
        /// </summary>
        bool hasInputParameterByName(string name)
        {
            List<AXParameter> ps = parametricObject.getAllInputMeshParameters();
            for (int i = 0; i < ps.Count;i++ )
            {
                if (ps[i].Name == name)
                {
                    return true;
                }
            }
            return false;
        }

		public override void connectionMadeWith(AXParameter to_p, AXParameter from_p)
		{

		}

		public override GameObject generate (bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
		{
			if (parametricObject == null)
				return null;

            if (MeshListPO == null)
                return null;

            // An inactive node produces no output.
            if (!parametricObject.isActive)
                return null;

            IMeshListProvider mlp = MeshListPO.generator as IMeshListProvider;

            // The list length and the entry itself both come from the provider interface.
            List<AXParameter> source = mlp.mlpGetAllMeshInputs();

            if (source.Count < 1)
                return null;

			int selI;
			if (randomizeSelection) 
			{
				// The Selected Mesh value is the seed, so the same value always yields the same
				// draw. For 3 entries, Next(0, 3) returns 0, 1 or 2.
				System.Random rnd = new System.Random(P_SelectedMesh.intval);
				// As in the repeater, this range starts at 0, so every entry can be picked.
				selI = rnd.Next (0, source.Count);
			} 
			else 
			{
				selI = P_SelectedMesh.intval;
			}

            // An out-of-range index returns before preGenerate, so no meshes are output.
            if (selI >= source.Count || selI < 0) return null;

			List<AXMesh> axMeshes = new List<AXMesh>();

            preGenerate();

            AXParameter param = mlp.getListMeshInputParameter(selI);
            if (param == null)
                return null;

            // Follows the connection to the upstream output that actually holds the meshes.
            param = param.DependsOn;
            if (param == null)
                return null;

            // meshes are nested in a list, so we go through all of them rather than checking for a single mesh
            if(param.meshes != null)
            {
                for (int i = 0; i < param.meshes.Count; i++)
                {
                    AXMesh mm = param.meshes[i].Clone ();

                    // material override - simple pass thru
                    if (P_MaterialTool != null && P_MaterialTool.DependsOn != null ) 
                    {
                        // The override sets the material of each clone only; the source meshes
                        // keep theirs.
                        mm.mat = P_MaterialTool.DependsOn.parametricObject.axMat.mat;
                    }

                    axMeshes.Add (mm);
                }

                #region finishing handler
                // Output and bounds are set only when the entry has a mesh list.
                parametricObject.finishMultiAXMeshAndOutput(axMeshes, isReplica);
                setBoundaryFromAXMeshes(axMeshes);

                if (makeGameObjects)
                {
                    // No combine argument is passed here, unlike in the repeater's combined path.
                    GameObject gameObjectsParent = parametricObject.makeGameObjectsFromAXMeshes(axMeshes);
                    return gameObjectsParent;
                }

                #endregion
            }


			return null;
		}


		/// <summary>
		/// Refreshes MeshListPO from the Mesh List input, and clears it when no mesh list is connected.
		/// </summary>
		public void updateMeshListReference()
		{
            // Returns right after setting MeshListPO from a provider; every other path falls
            // through to clearing it. When P_MeshList is unset, the input poll runs first to bind
            // it.
            if (P_MeshList != null)
            {
                // store meshlistpo if any
                if (P_MeshList.DependsOn != null)
                {
                    if (P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider)
                    {
                        IMeshListProvider mlp = P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;

                        MeshListPO = mlp.getPreferredMeshListOutput();
                        return;
                    }
                }
            }
            else
            {
                pollInputParmetersAndSetUpLocalReferences();
                // store meshlistpo if any
                if (P_MeshList.DependsOn != null)
                {
                    if (P_MeshList.DependsOn.parametricObject.generator is IMeshListProvider)
                    {
                        IMeshListProvider mlp = P_MeshList.DependsOn.parametricObject.generator as IMeshListProvider;

                        MeshListPO = mlp.getPreferredMeshListOutput();
                        return;
                    }
                }

            }
            MeshListPO = null;

		}
	}
}
