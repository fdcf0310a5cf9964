/*
 * A mesh list node whose inputs grow as links are made. Each link onto the "Add Mesh" slot renames
 * that slot to "> " plus the source object's name and appends a new "Add Mesh" slot.
 * P_PreferredMeshList is set to this node's parametric object at init and on every poll, and both
 * lookup methods read its parameter list. getListMeshInputParameter finds the n-th "> " entry.
 * mlpGetAllMeshInputs returns every mesh input except a trailing free slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AX;
using AX.Generators;
using AXClipperLib;
using AXGeometryTools;

public class MeshListProvider : Generator3D, ICustomNode, IMeshListProvider
{
    // This is the Preferred Mesh List output.
    public AXParametricObject P_PreferredMeshList;

    public override void init_parametricObject()
    {
        base.init_parametricObject();
        parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));
        parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Add Mesh"));
        P_PreferredMeshList = parametricObject;
    }

    public override void pollInputParmetersAndSetUpLocalReferences()
    {
        base.pollInputParmetersAndSetUpLocalReferences();
        P_PreferredMeshList = parametricObject;
    }

    /// <summary>
    /// The "Add Mesh" slot a link lands on becomes an entry named after its source, and a fresh
    /// slot is added at the end.
    /// </summary>
    public override void connectionMadeWith(AXParameter to_p, AXParameter from_p)
    {
        // Links onto other parameters are ignored. Appending the new slot keeps the free slot
        // last, which mlpGetAllMeshInputs uses to exclude it.
        if (to_p.Name == "Add Mesh")
        {
            to_p.Name = "> " + from_p.parametricObject.Name;
            parametricObject.addParameter(new AXParameter(AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Add Mesh"));
        }
    }


	/// <summary>
	/// Let's look for a parameter given a specific index
	/// </summary>
	public AXParameter getListMeshInputParameter(int index, bool ConnectedOnly = false)
    {
        if (P_PreferredMeshList == null)
        {
            return null;
        }

		// count starts at -1 so the first match is index 0. With entries "> A" unconnected and ">
		// B" connected, B is index 1, or index 0 when ConnectedOnly is set. An index past the last
		// match returns null.
		int count = -1;
		for (int i = 0; i < P_PreferredMeshList.parameters.Count; i++)
		{
			if (P_PreferredMeshList.parameters[i].Name.StartsWith("> ") && P_PreferredMeshList.parameters[i].Type == AXParameter.DataType.Mesh)
			{
				if (ConnectedOnly == true) {
					if(P_PreferredMeshList.parameters[i].DependsOn != null) {
						count++;
						if (count == index)
						{
							return P_PreferredMeshList.parameters[i];
						}
					}
				} else {
					count++;
					if (count == index)
					{
						return P_PreferredMeshList.parameters[i];
					}
				}
			}
		}
		return null;
    }

    public virtual AXParametricObject getPreferredMeshListOutput()
    {
        return P_PreferredMeshList;
    }

    /// <summary>
    /// Returns null without a preferred list, and an empty list when there are no mesh inputs.
    /// </summary>
    public virtual List<AXParameter> mlpGetAllMeshInputs()
    {
        if (P_PreferredMeshList == null)
        {
            return null;
        }
        List<AXParameter> axParameters = new List<AXParameter>();
        for (int i = 0; i < P_PreferredMeshList.parameters.Count; i++)
        {
            AXParameter axParameter = P_PreferredMeshList.parameters[i];
            // we look for any mesh input
            if (axParameter.Type == AXParameter.DataType.Mesh && axParameter.PType == AXParameter.ParameterType.Input)
            {
                // A mesh input is skipped only when it is the last parameter and still named "Add
                // Mesh". Every other mesh input, linked or not, is returned.
                if (i == P_PreferredMeshList.parameters.Count - 1 && axParameter.Name == "Add Mesh")
                {
                }
                else
                {
                    axParameters.Add(P_PreferredMeshList.parameters[i]);
                }
            }
        }
        return axParameters;
    }

}
