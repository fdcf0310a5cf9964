/*
 * Passes the meshes on the "Mesh" input through to "Output Mesh" while the "On/Off" input is true,
 * and empties the output while it is false. pollInputParmetersAndSetUpLocalReferences must run
 * before generate, because generate reads P_onOff, P_mesh1 and P_myOutput directly. When the
 * toggle is on, the output holds clones of the upstream meshes, and the node's boundary is
 * recomputed from them.
 */
using System.Collections.Generic;
using UnityEngine;
using AX;

namespace AX.Generators
{
    public class MeshToggler : Generator3D, ICustomNode
    {
        private AXParameter P_onOff;
        private AXParameter P_mesh1;
        private AXParameter P_myOutput;

        public MeshToggler()
        {
        }

        public override void initGUIColor()
        {
            GUIColor = new Color32(137, 194, 137, 255);
            GUIColorPro = new Color32(137, 225, 137, 255);
            ThumbnailColor = new Color(0f, 0.31f, 0.376f);
        }

        public override void init_parametricObject()
        {
            base.init_parametricObject();
            parametricObject.addParameter(new AXParameter(AXParameter.DataType.Bool, AXParameter.ParameterType.Input, "On/Off"));
            parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh"));
            parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
        }

        public override void pollInputParmetersAndSetUpLocalReferences()
        {
            base.pollInputParmetersAndSetUpLocalReferences();
            P_onOff = parametricObject.getParameter("On/Off");
            P_mesh1 = parametricObject.getParameter("Mesh");
            P_myOutput = parametricObject.getParameter("Output Mesh");
        }

        public override void pollControlValuesFromParmeters()
        {
            base.pollControlValuesFromParmeters();
        }

        public override GameObject generate(bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
        {
            // The readiness check comes before the switch. If the input is not ready, the method
            // returns even when the toggle is off, and the output list is not cleared.
            if (parametricObject == null || !parametricObject.hasInputMeshReady("Mesh"))
            {
                return null;
            }

            // Each upstream mesh is cloned, so later changes to the output do not reach the source
            // node. The boundary is then set from the clones.
            if (P_onOff.boolval)
            {
                List<AXMesh> axMeshes = new List<AXMesh>();
                preGenerate();
                AXParameter axParameter = P_mesh1.DependsOn;
                if (axParameter.meshes != null)
                {
                    for (int i = 0; i < axParameter.meshes.Count; i++)
                    {
                        AXMesh newAXMesh = axParameter.meshes[i].Clone();
                        axMeshes.Add(newAXMesh);
                    }
                    parametricObject.finishMultiAXMeshAndOutput(axMeshes, isReplica);
                    setBoundaryFromAXMeshes(axMeshes);
                    if (makeGameObjects)
                    {
                        return parametricObject.makeGameObjectsFromAXMeshes(axMeshes, false, true);
                    }
                }
            }
            else
            {
                // While off, the output mesh list is emptied so downstream nodes receive no
                // geometry, and no game objects are made.
                P_myOutput.meshes.Clear();
            }
            return null;
        }
    }
}
