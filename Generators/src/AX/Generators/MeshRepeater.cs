/*
 * Takes the mesh inputs of an upstream mesh-list provider and places copies of their meshes along
 * a stepped path. The path combines linear steps, a radial arc, per-step rotation and scale, and
 * Perlin-based jitter. pollInputParmetersAndSetUpLocalReferences binds the named parameters and
 * resolves MeshListPO and the override material. pollControlValuesFromParmeters copies parameter
 * values into plain fields with defaults and clamps, and generate reads only those fields and
 * MeshListPO, so both polls must run before it. generate walks repeat passes times list entries; a
 * running node number drives every offset and stops the walk at MaxNodes. The cloned meshes get
 * new transform matrices and go to the node's output; separate game objects are built from
 * upstream templates only when meshes are not combined.
 */
using UnityEngine;
using System.Collections.Generic;
using AX.Math;
using System;

namespace AX.Generators
{
	public class MeshRepeater : Generator3D , IMeshListConsumer, ICustomNode
	{
		/// <summary>
		/// The P_ fields are looked up by name during the input poll; when a parameter is missing
		/// the field stays null and the control poll falls back to a default.
		/// </summary>
		public AXParameter P_MaxNodes;
		public AXParameter P_RepeatCount;

		public AXParameter P_StepX;
		public AXParameter P_StepY;
		public AXParameter P_StepZ;

		public AXParameter P_StepRotX;
		public AXParameter P_StepRotY;
		public AXParameter P_StepRotZ;

		public AXParameter P_StepScaleX;
		public AXParameter P_StepScaleY;
		public AXParameter P_StepScaleZ;

		public AXParameter P_Radius;
		public AXParameter P_RadiusStep;
		public AXParameter P_StartAngle;
		public AXParameter P_StepAngle;

		public AXParameter P_myOutput;

		public AXParameter P_IgnoreEmpty;

        public AXParameter P_JitterTool;

		public AXParameter P_RelativePositions;
		public AXParameter P_RelativeRotations;
		public AXParameter P_RelativeScales;

		public AXParameter P_RadialRotateMesh;

        public AXParameter P_MeshList;
        public AXParametricObject MeshListPO;

		public AXParameter P_RandomizeSelection;
		public AXParameter P_RandomSeed;

		/// <summary>
		/// Plain copies of the parameter values that generate reads; pollControlValuesFromParmeters
		/// refreshes them.
		/// </summary>
		public int MaxNodes = 0;
		public int repeatCount = 0;

		public float StepX = 0;
		public float StepY = 0;
		public float StepZ = 0;

		public float StepRotX = 0;
		public float StepRotY = 0;
		public float StepRotZ = 0;

		public float StepScaleX = 0;
		public float StepScaleY = 0;
		public float StepScaleZ = 0;

		/// <summary>
		/// Radius and RadiusStep are clamped to zero or more when polled; StartAngle and StepAngle
		/// are in degrees.
		/// </summary>
		public float Radius = 0;
		public float RadiusStep = 0;
		public float StartAngle = 0;
		public float StepAngle = 0;

		/// <summary>
		/// When true, unconnected or meshless entries do not use up a node number, so the following
		/// copies close the gap instead of leaving an empty step.
		/// </summary>
		public bool ignoreEmpty = false;

		public bool relativePositions = false;
		public bool relativeRotations = false;
		public bool relativeScales = false;


		public bool radialRotateMesh = false;

		public bool randomizeSelection = false;
		public int randomSeed = 0;


		public MeshRepeater ()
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
			// The inputs are added before the base initialisation, and the output and controls
			// after it.
			parametricObject.addParameter (new AXParameter (AXParameter.DataType.Mesh, AXParameter.ParameterType.Input, "Mesh List"));
			parametricObject.addParameter (new AXParameter (AXParameter.DataType.MaterialTool, AXParameter.ParameterType.Input, "Override Material"));

			parametricObject.addParameter (new AXParameter (AXParameter.DataType.JitterTool, AXParameter.ParameterType.Input, "Jitter Translation"));
			parametricObject.addParameter (new AXParameter (AXParameter.DataType.JitterTool, AXParameter.ParameterType.Input, "Jitter Rotation"));
			parametricObject.addParameter (new AXParameter (AXParameter.DataType.JitterTool, AXParameter.ParameterType.Input, "Jitter Scale"));

			base.init_parametricObject ();

			parametricObject.addParameter (new AXParameter (AXParameter.DataType.Mesh, AXParameter.ParameterType.Output, "Output Mesh"));


			parametricObject.addParameter (AXParameter.DataType.Int, "Random Seed", false);
			parametricObject.addParameter (AXParameter.DataType.Bool, "Random Selection", false);

			// Max Nodes caps the total count of slots, placed or skipped, across all repeat
			// passes; Repeat is clamped to at least 1 when polled.
			parametricObject.addParameter (AXParameter.DataType.Int, "Max Nodes", 100);
			parametricObject.addParameter (AXParameter.DataType.Int, "Repeat", 1);

			parametricObject.addParameter (AXParameter.DataType.Bool, "Relative Position", false);
			parametricObject.addParameter (AXParameter.DataType.Bool, "Relative Rotations", false);
			parametricObject.addParameter (AXParameter.DataType.Bool, "Relative Scales", false);

			// Step X starts at 5 here, while the poll falls back to 1 only if the parameter cannot
			// be found at all.
			parametricObject.addParameter (AXParameter.DataType.Float, "Step X", 5);
			parametricObject.addParameter (AXParameter.DataType.Float, "Step Y", 0);
			parametricObject.addParameter (AXParameter.DataType.Float, "Step Z", 0);

			parametricObject.addParameter (AXParameter.DataType.Float, "Step Rot X", 0);
			parametricObject.addParameter (AXParameter.DataType.Float, "Step Rot Y", 0);
			parametricObject.addParameter (AXParameter.DataType.Float, "Step Rot Z", 0);

			// Scale steps are added to a base of one (or the parent scale), so 0 leaves the size
			// unchanged.
			parametricObject.addParameter (AXParameter.DataType.Float, "Step Scale X", 0);
			parametricObject.addParameter (AXParameter.DataType.Float, "Step Scale Y", 0);
			parametricObject.addParameter (AXParameter.DataType.Float, "Step Scale Z", 0);

			parametricObject.addParameter (AXParameter.DataType.Bool, "Use Jitter", false);

			parametricObject.addParameter (AXParameter.DataType.Float, "Radius", 0);
			parametricObject.addParameter (AXParameter.DataType.Float, "Radius Step", 0);
			parametricObject.addParameter (AXParameter.DataType.Float, "Start Angle", 0);
			parametricObject.addParameter (AXParameter.DataType.Float, "Step Angle", 0);

			parametricObject.addParameter (AXParameter.DataType.Bool, "Ignore Empty Entries", false);
			// Radial Rot Mesh defaults to true, matching the fallback in the control poll.
			parametricObject.addParameter (AXParameter.DataType.Bool, "Radial Rot Mesh", true);

		}

		public override void pollInputParmetersAndSetUpLocalReferences()
		{
			base.pollInputParmetersAndSetUpLocalReferences();

			#region set up local params
			// Each lookup must match the exact name given in init_parametricObject; a mismatch
			// leaves the field null and the defaults in use.
			P_Output = parametricObject.getParameter ("Output Mesh");

			P_MaxNodes = parametricObject.getParameter ("Max Nodes");
			P_RepeatCount = parametricObject.getParameter ("Repeat");

			P_RelativePositions = parametricObject.getParameter ("Relative Position");
			P_RelativeRotations = parametricObject.getParameter ("Relative Rotations");
			P_RelativeScales = parametricObject.getParameter ("Relative Scales");

			P_StepX = parametricObject.getParameter ("Step X");
			P_StepY = parametricObject.getParameter ("Step Y");
			P_StepZ = parametricObject.getParameter ("Step Z");

			P_StepRotX = parametricObject.getParameter ("Step Rot X");
			P_StepRotY = parametricObject.getParameter ("Step Rot Y");
			P_StepRotZ = parametricObject.getParameter ("Step Rot Z");

			P_StepScaleX = parametricObject.getParameter ("Step Scale X");
			P_StepScaleY = parametricObject.getParameter ("Step Scale Y");
			P_StepScaleZ = parametricObject.getParameter ("Step Scale Z");

			P_Radius = parametricObject.getParameter ("Radius");
			P_RadiusStep = parametricObject.getParameter ("Radius Step");
			P_StartAngle = parametricObject.getParameter ("Start Angle");
			P_StepAngle = parametricObject.getParameter ("Step Angle");

			P_IgnoreEmpty = parametricObject.getParameter ("Ignore Empty Entries");

			P_JitterTool = parametricObject.getParameter ("Jitter Translation");

			P_RadialRotateMesh = parametricObject.getParameter ("Radial Rot Mesh");

            P_MeshList = parametricObject.getParameter("Mesh List");
			P_MaterialTool = parametricObject.getParameter ("Override Material");

			P_RandomizeSelection = parametricObject.getParameter ("Random Selection");
			P_RandomSeed = parametricObject.getParameter ("Random Seed");

			#endregion

			#region setup material
			// Copies material and texture from the connected material tool's object; they are
			// cleared when the tool input is unconnected or has no object, and left as they are
			// when the input parameter itself is missing.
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
                // MeshListPO becomes the provider's preferred output object, not necessarily the
                // directly connected one; any other generator type clears it, which makes generate
                // return null.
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

			// Each value falls back to a fixed default when its parameter is missing.
			MaxNodes = P_MaxNodes == null? 100 : P_MaxNodes.IntVal;

			StepX = P_StepX == null? 1 : P_StepX.FloatVal;
			StepY = P_StepY == null? 0 : P_StepY.FloatVal;
			StepZ = P_StepZ == null? 0 : P_StepZ.FloatVal;

			StepRotX = P_StepRotX == null? 0 : P_StepRotX.FloatVal;
			StepRotY = P_StepRotY == null? 0 : P_StepRotY.FloatVal;
			StepRotZ = P_StepRotZ == null? 0 : P_StepRotZ.FloatVal;

			StepScaleX = P_StepScaleX == null? 0 : P_StepScaleX.FloatVal;
			StepScaleY = P_StepScaleY == null? 0 : P_StepScaleY.FloatVal;
			StepScaleZ = P_StepScaleZ == null? 0 : P_StepScaleZ.FloatVal;

			// Negative radius values are raised to zero.
			Radius = P_Radius == null ? 0 : Mathf.Max(0, P_Radius.FloatVal);
			RadiusStep = P_RadiusStep == null ? 0 : Mathf.Max(0, P_RadiusStep.FloatVal);
			StartAngle = P_StartAngle == null ? 0 : P_StartAngle.FloatVal;
			StepAngle = P_StepAngle == null ? 0 : P_StepAngle.FloatVal;

			// At least one pass, so the outer loop in generate runs once even for a Repeat of 0 or
			// less.
			repeatCount = P_RepeatCount == null? 1 : Mathf.Max(1,P_RepeatCount.IntVal);

			ignoreEmpty = P_IgnoreEmpty != null? P_IgnoreEmpty.boolval : false;

			relativePositions = P_RelativePositions != null? P_RelativePositions.boolval : false;
			relativeRotations = P_RelativeRotations != null? P_RelativeRotations.boolval : false;
			relativeScales = P_RelativeScales != null? P_RelativeScales.boolval : false;

			radialRotateMesh = P_RadialRotateMesh != null? P_RadialRotateMesh.boolval : true;

			randomizeSelection = P_RandomizeSelection != null? P_RandomizeSelection.boolval : false;
			// With no seed parameter the seed falls back to 1.
			randomSeed = P_RandomSeed != null? P_RandomSeed.intval : 1;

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
		/// Samples Perlin noise at (x * perlinScale, y * perlinScale), maps its roughly 0 to 1
		/// result to -1 to 1, and scales it by each axis amplitude plus 0.1. Example: amplitude x 2
		/// and noise 0.75 give 0.5 * 2.1 = 1.05. Without a tool it returns zero.
		/// </summary>
		Vector3 getJitterTranslation(int x, int y)
		{
			if (jitterTranslationTool != null)
			{
				float x_  = jitterTranslationTool.x;
				float y_ = jitterTranslationTool.y;
				float z_ = jitterTranslationTool.z;
				x_ += .1f;
				y_ += .1f;
				z_ += .1f;

				float perlinScale = jitterTranslationTool.perlinScale;
				float perlin = (Mathf.PerlinNoise (x * perlinScale, y * perlinScale) - .5f) * 2;

				return new Vector3(perlin * x_, perlin * y_,perlin * z_);
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Same formula using the rotation tool; generate adds the result to the Euler angles in
		/// degrees.
		/// </summary>
		Vector3 getJitterRotation(int x, int y)
		{
			if (jitterRotationTool != null)
			{
				float x_  = jitterRotationTool.x;
				float y_ = jitterRotationTool.y;
				float z_ = jitterRotationTool.z;
				x_ += .1f;
				y_ += .1f;
				z_ += .1f;

				float perlinScale = jitterRotationTool.perlinScale;
				float perlin = (Mathf.PerlinNoise (x * perlinScale, y * perlinScale) - .5f) * 2;

				return new Vector3(perlin * x_, perlin * y_,perlin * z_);
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Same formula using the scale tool; generate passes its arguments in the opposite order
		/// to the other two, so it samples a different point of the noise field.
		/// </summary>
		Vector3 getJitterScale(int x, int y)
		{
			if (jitterScaleTool != null)
			{
				float x_  = jitterScaleTool.x;
				float y_ = jitterScaleTool.y;
				float z_ = jitterScaleTool.z;
				x_ += .1f;
				y_ += .1f;
				z_ += .1f;

				float perlinScale = jitterScaleTool.perlinScale;
				float perlin = (Mathf.PerlinNoise (x * perlinScale, y * perlinScale) - .5f) * 2;

				return new Vector3(perlin * x_, perlin * y_,perlin * z_);
			}
			return Vector3.zero;
		}

		/// <summary>
		/// Places the step on the XZ plane, with the radius growing by RadiusStep and the angle by
		/// StepAngle per step. Example: Radius 10, StepAngle 90, StartAngle 0, step 1 gives cos 90
		/// = 0 and sin 90 = 1, so (0, 0, 10). With both radii at zero it adds nothing.
		/// </summary>
		public Vector3 getRadialPosition(int step)
		{
			Vector2 pos_ = getPointOnCircleDegrees (Vector2.zero, Radius + (RadiusStep * step), StartAngle + (StepAngle * step));
			return new Vector3(pos_.x, 0,pos_.y);
		}

		/// <summary>
		/// The circle angle turns from +X toward +Z, while a positive Unity Y rotation turns +X
		/// toward -Z, so the angle is negated to make each mesh face along with its placement.
		/// </summary>
		public float getRadialYRotation(int step)
		{
			if (radialRotateMesh) 
			{
				return -(StartAngle + (StepAngle * step));
			}
			return 0;
		}

		/// <summary>
		/// Degrees are converted to radians for Mathf.Cos and Mathf.Sin.
		/// </summary>
		private Vector2 getPointOnCircleDegrees(Vector2 center, float radius, float angle)
		{
			float x_ = center.x + (radius * Mathf.Cos (angle * Mathf.PI/180));
			float y_ = center.y + (radius * Mathf.Sin (angle * Mathf.PI/180));
			return new Vector2(x_, y_);
		}


		public override void connectionMadeWith(AXParameter to_p, AXParameter from_p)
		{
		}

		/// <summary>
		/// Returns null early when there is no object, no mesh list, a provider of the wrong type
		/// or an empty list; otherwise it returns the parent GameObject only when game objects were
		/// requested.
		/// </summary>
		public override GameObject generate (bool makeGameObjects, AXParametricObject initiator_po , bool isReplica)
		{
			if (parametricObject == null)
				return null;

            if (MeshListPO == null)
                return null;

			GameObject primaryTemp = null;

            if (!(MeshListPO.generator is IMeshListProvider))
                return null;

            IMeshListProvider mlp = MeshListPO.generator as IMeshListProvider; 

            List<AXParameter> source = mlp.mlpGetAllMeshInputs();

            if (source.Count < 1)
                return null;

            // Collects the clones from every pass and entry for one combined output.
            List<AXMesh> axMeshes = new List<AXMesh>();

			preGenerate ();


            // Counts slots; it multiplies every step offset, rotation and scale, feeds the radial
            // and jitter lookups, and is checked against MaxNodes. Example: Step X 5 gives x = 0,
            // 5, 10 for nodes 0, 1, 2.
            int nodeNumber = 0;


            GameObject gameObjectsParent = null;
            // Separate objects are built only when meshes are not combined; the combined path
            // builds them from axMeshes at the end.
            if (makeGameObjects && !parametricObject.combineMeshes)
            {
                gameObjectsParent = ArchimatixUtils.createAXGameObject(parametricObject.Name, parametricObject);
            }

            // outer loop: REPEAT (copy count)
            for (int r = 1; r <= repeatCount; r++)
            {

                // inner most loop: for number inputs to the MeshList
                for (int li = 0; li < source.Count; li++)
                {

                    // STOPPING CONDITIONAL
                    if (nodeNumber >= MaxNodes)
                    {
                        // Only leaves the inner loop; the same check after it ends the outer loop
                        // too.
                        break;
                    }

                    // ii is the provider index actually read, while li is only the slot; with
                    // random selection one entry may be picked several times and another never.
                    int ii;
                    System.Random rnd;
                    if (randomizeSelection)
                    {
                        // Each pass and entry gets its own seed, so the choices vary from slot
                        // to slot and repeat only for the same Random Seed.
                        rnd = new System.Random(randomSeed + ((r - 1) * source.Count) + li);
                        // The upper bound of Next is exclusive and the lower bound is 0, so every
                        // entry can be picked.
                        ii = rnd.Next(0, source.Count);

                    }
                    else
                    {
                        // Without randomisation, the slot order follows the list order.
                        ii = li;
                    }

                    // Built from pass and slot rather than the picked index, so it stays the same
                    // when random selection changes the entry; it tags the instantiated object and
                    // its name.
                    string consumerAdr = "node_" + r + "_" + li;

                    AXParameter param = mlp.getListMeshInputParameter(ii);
                    #region conditionals to handle null param
                    // An unconnected entry still takes a node number unless ignoreEmpty is set,
                    // leaving a gap at that step.
                    if (param == null || param.DependsOn == null)
                    {
                        if (!ignoreEmpty)
                        {
                            nodeNumber++;
                        }

                        continue;
                    }
                    #endregion

                    // From here param is the upstream output whose meshes are copied.
                    param = param.DependsOn;

                    // Jitter is sampled once per entry, so all meshes of the entry share the same
                    // offsets.
                    Vector3 jitterT = getJitterTranslation(nodeNumber, r);
                    Vector3 jitterR = getJitterRotation(nodeNumber, r);
                    Vector3 jitterS = getJitterScale(r, nodeNumber);

                    Vector3 radialPosition = getRadialPosition(nodeNumber);
                    float radialYRotation = getRadialYRotation(nodeNumber);

                    if (param.meshes != null && param.meshes.Count > 0)
                    {

                        AXParametricObject _po = param.parametricObject;


                        if (_po != null)
                        {
                            if (makeGameObjects && !parametricObject.combineMeshes)
                            {

                                // The upstream generator builds its own game object, which serves
                                // as a template for the copy and is destroyed once the copy is
                                // placed.
                                primaryTemp = param.parametricObject.generator.generate(true, initiator_po, isReplica);
                            }
                        }

                        Vector3 pos;
                        Quaternion rot;
                        Vector3 sca;

                        Vector3 tempPos;
                        Quaternion tempRot;
                        Vector3 tempSca;

                        // AX MESHES
                        #region make ax meshes
                        for (int i = 0; i < param.meshes.Count; i++)
                        {
                            // Cloning keeps the upstream meshes' own matrices untouched.
                            AXMesh mm = param.meshes[i].Clone();

                            #region pos
                            // With relative positions the mesh's own translation is kept and the
                            // offsets are added; otherwise its position is replaced entirely.
                            if (relativePositions)
                            {
                                pos = AXUtilities.GetPosition(mm.transMatrix);
                                tempPos = new Vector3(StepX * nodeNumber, StepY * nodeNumber, StepZ * nodeNumber) + jitterT + pos + radialPosition;
                            }
                            else
                            {
                                tempPos = new Vector3(StepX * nodeNumber, StepY * nodeNumber, StepZ * nodeNumber) + jitterT + radialPosition;
                            }
                            #endregion

                            #region rotation
                            // Relative rotation takes the rotation from the upstream output's
                            // parent matrix, not from the mesh's own matrix, and applies the step
                            // rotation after it; Quaternion.Euler applies Z, then X, then Y.
                            if (relativeRotations)
                            {
                                Quaternion changed = AXUtilities.QuaternionFromMatrix(param.Parent.localMatrix);
                                tempRot = changed * Quaternion.Euler(StepRotX * nodeNumber + jitterR.x, StepRotY * nodeNumber + jitterR.y + radialYRotation, StepRotZ * nodeNumber + jitterR.z);       
                            }
                            else
                            {
                                tempRot = Quaternion.Euler(StepRotX * nodeNumber + jitterR.x, StepRotY * nodeNumber + jitterR.y + radialYRotation, StepRotZ * nodeNumber + jitterR.z);
                            }
                            #endregion

                            #region scale
                            // Scale is the base plus jitter plus step times node; for example
                            // StepScaleX 0.1 at node 3 gives an X scale of 1.3 without jitter.
                            if (relativeScales)
                            {
                                tempSca = AXUtilities.GetScale(param.Parent.localMatrix);
                                sca = tempSca + jitterS + new Vector3(StepScaleX * nodeNumber, StepScaleY * nodeNumber, StepScaleZ * nodeNumber);
                            }
                            else
                            {
                                sca = Vector3.one + jitterS + new Vector3(StepScaleX * nodeNumber, StepScaleY * nodeNumber, StepScaleZ * nodeNumber);
                            }
                            #endregion

                            // The new matrix replaces the clone's own, so any rotation or scale it
                            // had is dropped unless a relative flag carries part of it back.
                            mm.transMatrix = Matrix4x4.TRS(tempPos, tempRot, sca);

                            axMeshes.Add(mm);
                        }
                        #endregion
                       
                        if (primaryTemp != null)
                        {
                            if (makeGameObjects && !parametricObject.combineMeshes)
                            {
                                // The game object copy always adds the template's world position
                                // and multiplies by its rotation; only scale follows
                                // relativeScales.
                                tempPos = new Vector3(StepX * nodeNumber, StepY * nodeNumber, StepZ * nodeNumber) + jitterT + primaryTemp.transform.position + radialPosition;

                                rot = primaryTemp.transform.rotation * Quaternion.Euler(StepRotX * nodeNumber + jitterR.x, StepRotY * nodeNumber + jitterR.y + radialYRotation, StepRotZ * nodeNumber + jitterR.z);

                                if (relativeScales)
                                {
                                    tempSca = AXUtilities.GetScale(param.Parent.localMatrix);
                                    sca = tempSca + jitterS + new Vector3(StepScaleX * nodeNumber, StepScaleY * nodeNumber, StepScaleZ * nodeNumber);
                                }
                                else
                                {
                                    sca = Vector3.one + jitterS + new Vector3(StepScaleX * nodeNumber, StepScaleY * nodeNumber, StepScaleZ * nodeNumber);
                                }
                                Matrix4x4 mat = Matrix4x4.TRS(tempPos, rot, sca);

                                // The transform is set again after instantiation, which also
                                // applies localScale, since Instantiate takes only position and
                                // rotation.
                                GameObject temp = (GameObject)UnityEngine.Object.Instantiate(primaryTemp, AXUtilities.GetPosition(mat), AXUtilities.QuaternionFromMatrix(mat));

                                temp.transform.position = tempPos;
                                temp.transform.rotation = rot;
                                temp.transform.localScale = sca;

                                // The slot address is stored on the AXGameObject component when
                                // the copy has one.
                                AXGameObject sge = temp.GetComponent<AXGameObject>();
                                if (sge != null)
                                {
                                    sge.consumerAddress = consumerAdr;
                                }
                                temp.name = temp.name + "_" + consumerAdr;
                                // Each copy goes under the parent created before the loops.
                                temp.transform.parent = gameObjectsParent.transform;
                            }
                        }
                        // The template is destroyed for every entry and the field reset, so the
                        // next entry never reuses it.
                        GameObject.DestroyImmediate(primaryTemp);
                        primaryTemp = null;
                    }
                    else
                    {
                        // An entry without meshes counts like an unconnected one.
                        if (!ignoreEmpty)
                        {
                            nodeNumber++;
                        }
                        continue;
                    }

                    // Advances only after an entry whose meshes were placed.
                    nodeNumber++;

                } // --- inner most loop: for number inputs to the MeshList

                // Stops further passes once the cap is reached.
                if (nodeNumber >= MaxNodes)
                {
                    break;
                }
            }

            #region finishing handler
            // The meshes go to the node's output and its bounds even when the list is empty.
            parametricObject.finishMultiAXMeshAndOutput(axMeshes, isReplica);
            setBoundaryFromAXMeshes(axMeshes);

            if (makeGameObjects)
            {
                if (parametricObject.combineMeshes)
                {
                    // Combined mode builds one set of objects from all collected meshes, replacing
                    // the still-null parent.
                    gameObjectsParent = parametricObject.makeGameObjectsFromAXMeshes(axMeshes, true);
                }
                return gameObjectsParent;
            }
            #endregion


            // Nothing is returned when no game objects were requested.
            return null;
		}
		
	}
}
