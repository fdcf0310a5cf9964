/*
 * Builds one 2D output shape by laying copies of a node's shape-list inputs on a grid of Row_Count
 * rows by Col_Count columns and merging them. Parameters are created in init_parametricObject,
 * re-bound by name in pollInputParmetersAndSetUpLocalReferences and copied into plain fields by
 * pollControlValuesFromParmeters; generate and the step getters then read those fields. generate
 * turns each input into integer paths, optionally centered on the origin, and asks
 * getRepeatIndexList which input fills each cell. It places each copy with a
 * translate-rotate-scale matrix built from the five step getters. Before each cell it writes the
 * column and row into hidden parameters, and a Clipper union of all copies becomes the Output
 * polytree.
 */
using System;
using System.Collections.Generic;
using AXGeometryTools;
using UnityEngine;
using System.Linq;
using System.Xml.Serialization;
using AXGeometryTools.AXBezierSplines;
using AXClipperLib;


namespace AX.Generators
{
    #region _________AX GENERATORS________

    /// <summary>Parametric node supporting core modeling on the 2D plane</summary>
    public class ShapeListGridRepeater : ShapeListConsumer, ICustomNode
    {

        #region VARIABLES
        //ALL PARAMETERS DEFINED AND EXPLAINED IN THE USER MANUAL

        //parameters
        // DATATYPE    BOOL        name, boolvar, default  : [user manual documentation]
        public AXParameter P_IgnoreEmptyEntries;
        /// <summary>
        /// Parameter handles, created in init_parametricObject and re-fetched by name in
        /// pollInputParmetersAndSetUpLocalReferences; their values reach generate through the plain
        /// fields below.
        /// </summary>
        public AXParameter P_CenterShapes;
        public AXParameter P_RandomizeSelection;
        public AXParameter P_RandomSeed;
        public AXParameter P_StepX;
        public AXParameter P_StepY;
        public AXParameter P_ColCount;
        public AXParameter P_RowCount;
        public AXParameter P_StepRotZ; public AXParameter P_StepScaleX; public AXParameter P_StepScaleY;

        /// <summary>
        /// Plain copies of the parameter values, filled by pollControlValuesFromParmeters; the step
        /// getters read these fields rather than the parameters, so they reflect the last poll.
        /// </summary>
        public bool RandomizeSelection;
        public int RandomSeed;
        public bool IgnoreEmptyEntries;
        public bool CenterShapes;
        public float StepX; public float StepY; public int ColCount; public int RowCount;
        public float StepRotZ; public float StepScaleX; public float StepScaleY;
        /// <summary>
        /// Hidden integer parameters that generate overwrites with the current column (X) and row
        /// (Y) before computing each cell.
        /// </summary>
        public AXParameter P_CurrentStepX;
        public AXParameter P_CurrentStepY;

        /// <summary>
        /// Optional expression strings; when one is non-empty, the matching getter returns its
        /// parsed value in place of the linear step times index.
        /// </summary>
        public AXParameter P_StepXExpression;
        public AXParameter P_StepYExpression;
        public AXParameter P_StepRotZExpression; public AXParameter P_StepScaleXExpression; public AXParameter P_StepScaleYExpression;

        /// <summary>
        /// Copied from the hidden parameters at poll time; generate writes the parameters directly
        /// and does not update these two fields during its loop.
        /// </summary>
        public int CurrentStepX;
        public int CurrentStepY;
        public string StepX_Expression;
        public string StepY_Expression;
        public string StepRotZ_Expression; public string StepScaleX_Expression; public string StepScaleY_Expression;
        public string Radius_Expression;
        public string StepRadius_Expression;
        public string StepAngleExpression;

        #endregion VARIABLES








        #region AUTO GENERATED METHODS

        /// <summary>
        /// Reports the same handler type name as ShapeListRepeater.
        /// </summary>
        public override string GeneratorHandlerTypeName => "ShapeListRepeaterHandler";

        public override void initGUIColor()
        {
            GUIColor = new Color32(115, 220, 255, 255);
            GUIColorPro = new Color32(115, 220, 255, 255);
            ThumbnailColor = new Color(0.318f, 0.31f, 0.376f);
        }

        /// <summary>
        /// Registers the Output spline and every control on the parametric object. The names given
        /// here are the keys pollInputParmetersAndSetUpLocalReferences looks up later, so a rename
        /// has to change both places, including the spaces in "Center Shapes" and the "Expression"
        /// names. The hidden step parameters start at 0.
        /// </summary>
        public override void init_parametricObject()
        {
            base.init_parametricObject();

            // DATATYPE  PARAMTYPE  name
            P_Output = parametricObject.addParameter(new AXParameter(AXParameter.DataType.Spline, AXParameter.ParameterType.Output, "Output"));

            P_IgnoreEmptyEntries = parametricObject.addParameter(AXParameter.DataType.Bool, "Ignore_Empty_Entries", false);
            P_CenterShapes = parametricObject.addParameter(AXParameter.DataType.Bool, "Center Shapes", false);
            P_RandomizeSelection = parametricObject.addParameter(AXParameter.DataType.Bool, "Randomize_Selection");
            P_RandomSeed = parametricObject.addParameter(AXParameter.DataType.Int, "Random_Seed");
            P_ColCount = parametricObject.addParameter(AXParameter.DataType.Int, "Col_Count", 5);
            P_RowCount = parametricObject.addParameter(AXParameter.DataType.Int, "Row_Count", 5);
            P_StepX = parametricObject.addParameter(AXParameter.DataType.Float, "Step_X", 0f);
            P_StepY = parametricObject.addParameter(AXParameter.DataType.Float, "Step_Y", 1f);
            P_StepRotZ = parametricObject.addParameter(AXParameter.DataType.Float, "Step_Rot_Z", 0f);
            P_StepScaleX = parametricObject.addParameter(AXParameter.DataType.Float, "Step_Scale_X", 0f);
            P_StepScaleY = parametricObject.addParameter(AXParameter.DataType.Float, "Step_Scale_Y", 0f);
            P_StepXExpression = parametricObject.addParameter(AXParameter.DataType.String, "Step_X Expression");
            P_StepYExpression = parametricObject.addParameter(AXParameter.DataType.String, "Step_Y Expression");
            P_StepRotZExpression = parametricObject.addParameter(AXParameter.DataType.String, "Step_Rot_Z Expression");
            P_StepScaleXExpression = parametricObject.addParameter(AXParameter.DataType.String, "Step_Scale_X Expression");
            P_StepScaleYExpression = parametricObject.addParameter(AXParameter.DataType.String, "Step_Scale_Y Expression");
            P_CurrentStepX = parametricObject.addParameter(AXParameter.DataType.Int, AXParameter.ParameterType.Hidden, "CurrentStepX", 0);
            P_CurrentStepY = parametricObject.addParameter(AXParameter.DataType.Int, AXParameter.ParameterType.Hidden, "CurrentStepY", 0);


        }

        /// <summary>
        /// Output is the spline parameter created in init_parametricObject and filled by generate.
        /// </summary>
        public override AXParameter getPreferredOutputParameter()
        {
            return this.P_Output;
        }




        /// <summary>
        /// Returns true when any Spline-typed input carries exactly this name; the comparison is
        /// case-sensitive and inputs of other data types are never matched.
        /// </summary>
        public bool hasInputParameterByName(string name)
        {
            List<AXParameter> inputs = (from input in parametricObject.getAllInputs()
                                        where input.Type == AXParameter.DataType.Spline
                                        select input).ToList();
            for (int i = 0; i < inputs.Count; i++)
            {
                if (inputs[i].Name == name) { return true; }
            }
            return false;
        }
        /// <summary>
        /// Runs the base binding first, then re-binds each handle to the parameter stored under the
        /// same name used in init_parametricObject.
        /// </summary>
        public override void pollInputParmetersAndSetUpLocalReferences()
        {
            base.pollInputParmetersAndSetUpLocalReferences();
            P_Output = parametricObject.getParameter("Output");
            P_IgnoreEmptyEntries = parametricObject.getParameter("Ignore_Empty_Entries");
            P_RandomizeSelection = parametricObject.getParameter("Randomize_Selection");
            P_RandomSeed = parametricObject.getParameter("Random_Seed");
            P_CenterShapes = parametricObject.getParameter("Center Shapes");
            P_ColCount = parametricObject.getParameter("Col_Count");
            P_RowCount = parametricObject.getParameter("Row_Count");
            P_StepX = parametricObject.getParameter("Step_X");
            P_StepY = parametricObject.getParameter("Step_Y");
            P_StepRotZ = parametricObject.getParameter("Step_Rot_Z");
            P_StepScaleX = parametricObject.getParameter("Step_Scale_X");
            P_StepScaleY = parametricObject.getParameter("Step_Scale_Y");
            P_StepXExpression = parametricObject.getParameter("Step_X Expression");
            P_StepYExpression = parametricObject.getParameter("Step_Y Expression");
            P_StepRotZExpression = parametricObject.getParameter("Step_Rot_Z Expression");
            P_StepScaleXExpression = parametricObject.getParameter("Step_Scale_X Expression");
            P_StepScaleYExpression = parametricObject.getParameter("Step_Scale_Y Expression");
            P_CurrentStepX = parametricObject.getParameter("CurrentStepX");
            P_CurrentStepY = parametricObject.getParameter("CurrentStepY");

        }

        /// <summary>
        /// Missing parameters fall back to false, 0, null, or a seed of 1; a missing count becomes
        /// 0, which leaves the grid with no cells. The five step values are read without a null
        /// check, so those parameters have to exist.
        /// </summary>
        public override void pollControlValuesFromParmeters()
        {
            base.pollControlValuesFromParmeters();

            //_____TYPES BOOL, INT, FLOAT, STRING, POINT, VECTOR, SPLINE, PARAMETRICMODEL, PARAMETRICOBJECT
            RandomizeSelection = (P_RandomizeSelection == null) ? false : P_RandomizeSelection.boolval;
            RandomSeed = (P_RandomSeed == null) ? 1 : P_RandomSeed.intval;
            IgnoreEmptyEntries = (P_IgnoreEmptyEntries == null) ? false : P_IgnoreEmptyEntries.boolval;
            CenterShapes = (P_CenterShapes == null) ? false : P_CenterShapes.boolval;
            ColCount = (P_ColCount == null) ? 0 : P_ColCount.intval;
            RowCount = (P_RowCount == null) ? 0 : P_RowCount.intval;
            StepX = P_StepX.FloatVal;
            StepY = P_StepY.FloatVal;
            StepRotZ = P_StepRotZ.FloatVal;
            StepScaleX = P_StepScaleX.FloatVal;
            StepScaleY = P_StepScaleY.FloatVal;
            StepX_Expression = (P_StepXExpression == null) ? null : P_StepXExpression.StringVal;
            StepY_Expression = (P_StepYExpression == null) ? null : P_StepYExpression.StringVal;
            StepRotZ_Expression = (P_StepRotZExpression == null) ? null : P_StepRotZExpression.StringVal;
            StepScaleX_Expression = (P_StepScaleXExpression == null) ? null : P_StepScaleXExpression.StringVal;
            StepScaleY_Expression = (P_StepScaleYExpression == null) ? null : P_StepScaleYExpression.StringVal;
            CurrentStepX = (P_CurrentStepX == null) ? 0 : P_CurrentStepX.intval;
            CurrentStepY = (P_CurrentStepY == null) ? 0 : P_CurrentStepY.intval;
        }

        #endregion AUTO GENERATED METHODS









        #region CUSTOM_METHODS

        /// <summary>
        /// Returns null on every path; the useful result is the union written to P_Output.polyTree.
        /// If ShapeListPO is null or no entries were collected, it returns before touching the
        /// output, so the earlier polytree stays in place.
        /// </summary>
        public override GameObject generate(bool makeGameObjects, AXParametricObject initiator_po, bool isReplica)
        {

            // One entry per shape-list slot as integer paths; a null entry keeps a slot's place in
            // the list and later yields an empty cell.
            List<List<List<IntPoint>>> cleanPaths = new List<List<List<IntPoint>>>();
            if (ShapeListPO == null) return null;

            preGenerate();

            //Initialize a clipper to build our output polytree
            Clipper clipper;

            List<AXParameter> shapes = getAllShapeListShapeParameters(false);
            for (int i = 0; i < shapes.Count; i++)
            {
                AXParameter sh = shapes[i];

                //_______NULL INPUT CHECK
                if (shapes[i] == null)
                {
                    // With Ignore_Empty_Entries on, a missing slot is dropped entirely, so every
                    // later shape moves down one index and the cycling pattern changes; with it
                    // off, the slot stays as an empty cell.
                    if (!IgnoreEmptyEntries)
                    {
                        cleanPaths.Add(null);
                    }
                    continue;
                }


                // A polytree input is flattened to paths and passed through Utilities.cleanPaths;
                // otherwise the input's plain paths are taken through getClonePaths.
                if (shapes[i].polyTree != null)
                {
                    List<List<IntPoint>> shapePaths = Utilities.cleanPaths(Clipper.PolyTreeToPaths(sh.polyTree), 10);
                    if (CenterShapes)
                    {
                        // Centering moves the bounding-box center to the origin, so the later
                        // rotation and scale act about the shape's middle. The center is in
                        // integer units and is divided by IntPointPrecision before it goes into
                        // the matrix; a box from (1000,2000) to (3000,6000) has center (2000,4000)
                        // before that division.
                        IntRect rect = Clipper.GetBounds(shapePaths);
                        Vector3 cSize = new Vector3(rect.right - rect.left, rect.bottom - rect.top, 0);
                        Vector3 ctr = new Vector3(rect.left + cSize.x / 2, rect.top + cSize.y / 2, 0);
                        ctr /= Utilities.IntPointPrecision;
                        Vector3 shift = Vector3.zero - ctr;

                        Matrix4x4 transform = Matrix4x4.TRS(shift, Quaternion.identity, Vector3.one);
                        shapePaths = Generator2D.transformPaths(shapePaths, transform);
                    }
                    cleanPaths.Add(shapePaths);
                }
                else if (shapes[i].paths != null)
                {
                    List<List<IntPoint>> shapePaths = sh.getClonePaths();

                    if (CenterShapes)
                    {
                        // Same centering as the polytree branch above.
                        IntRect rect = Clipper.GetBounds(shapePaths);
                        Vector3 cSize = new Vector3(rect.right - rect.left, rect.bottom - rect.top, 0);
                        Vector3 ctr = new Vector3(rect.left + cSize.x / 2, rect.top + cSize.y / 2, 0);
                        ctr /= Utilities.IntPointPrecision;
                        Vector3 shift = Vector3.zero - ctr;

                        Matrix4x4 transform = Matrix4x4.TRS(shift, Quaternion.identity, Vector3.one);
                        shapePaths = Generator2D.transformPaths(shapePaths, transform);
                    }
                    cleanPaths.Add(shapePaths);
                }
                else
                {
                    // A slot with neither a polytree nor paths is kept as a null entry whatever
                    // Ignore_Empty_Entries says.
                    cleanPaths.Add(null);
                }

            }
            if (cleanPaths.Count < 1) return null;

            //Initialize a clipper to build our output polytree
            clipper = new Clipper();

            // One index per cell, ColCount times RowCount long, mapping each cell in row-major
            // order to an entry of cleanPaths.
            int[] shapeIndexes = getRepeatIndexList(cleanPaths, ColCount * RowCount);
            int IndexCount = shapeIndexes.Count();
            // totalIndex counts cells across all rows, empty ones too. It drives the cumulative
            // rotation and scale, so these keep growing from one row into the next.
            int totalIndex = 0;
            // Rows run outer and columns inner, so totalIndex equals row times ColCount plus
            // column; with 4 columns, row 1 column 2 is cell 6.
            for (int a = 0; a < RowCount; a++)
            {
                // Written before any getter runs for this cell, so the hidden parameters hold this
                // cell's row and column while its values are computed.
                P_CurrentStepY.intval = a;
                for (int i = 0; i < ColCount; i++)
                {
                    P_CurrentStepX.intval = i;
                    // The position uses the column and row separately, while rotation and scale
                    // use the running cell count.
                    float currentX = getCurrentXPosition(i);
                    float currentY = getCurrentYPosition(a);

                    // Because IndexCount equals the number of cells, totalIndex stays below it
                    // here and index equals totalIndex.
                    int index = totalIndex < IndexCount ? totalIndex : totalIndex % IndexCount;
                    // An empty slot adds no paths and leaves a gap at this grid position.
                    if (cleanPaths[shapeIndexes[index]] == null) { totalIndex++; continue; }


                    // Scale grows from 1 by the step per cell: Step_Scale_X 0.1 gives 1.0, 1.1 and
                    // 1.2 for cells 0 to 2. A negative total, such as step -0.5 at cell 3 giving
                    // -0.5, mirrors the copy.
                    Vector3 scaleVector = Vector3.one + new Vector3(getCurrentXScale(totalIndex), getCurrentYScale(totalIndex), 0);
                    // TRS applies scale, then the Z rotation in degrees, then the translation, so
                    // each copy turns and scales about its own origin before it moves into its
                    // cell; Step_Rot_Z 15 turns cell 4 by 60 degrees.
                    Matrix4x4 transform = Matrix4x4.TRS(new Vector3(currentX, currentY, 0), Quaternion.Euler(0, 0, getCurrentZRotation(totalIndex)), scaleVector);

                    // Each copy is added as a closed subject path; no clip paths are added, so the
                    // operation below only merges subjects.
                    clipper.AddPaths(Generator2D.transformPaths(cleanPaths[shapeIndexes[index]], transform), PolyType.ptSubject, true);

                    totalIndex++;
                }
            }

            // A fresh polytree replaces the previous output on each run that reaches this point.
            P_Output.polyTree = new PolyTree();
            // The non-zero union merges overlapping copies into single outlines, so cells placed
            // closer than a shape's size fuse together.
            clipper.Execute(ClipType.ctUnion, P_Output.polyTree, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
            // The node's localMatrix moves the merged result as a whole, after the grid layout;
            // bounds are calculated on that final tree.
            Generator2D.transformPolyTree(P_Output.polyTree, localMatrix);
            calculateBounds();
            return null;
        }



        /// <summary>
        /// Each step getter returns its per-step value times step when its expression is null or
        /// empty; otherwise it returns the parsed expression and ignores step. generate passes the
        /// column or row for position and the running cell count for rotation and scale.
        /// </summary>
        public float getCurrentXPosition(int step)
        {
            float finalPosition = string.IsNullOrEmpty(StepX_Expression) ? StepX * step : (float)parametricObject.parseMath(StepX_Expression);

            return finalPosition;
        }

        public float getCurrentYPosition(int step)
        {
            float finalPosition = string.IsNullOrEmpty(StepY_Expression) ? StepY * step : (float)parametricObject.parseMath(StepY_Expression);

            return finalPosition;
        }

        /// <summary>
        /// Returns only the added amount; generate adds 1 to get the scale factor.
        /// </summary>
        public float getCurrentXScale(int step)
        {
            float finalScale = string.IsNullOrEmpty(StepScaleX_Expression) ? StepScaleX * step : (float)parametricObject.parseMath(StepScaleX_Expression);

            return finalScale;
        }

        public float getCurrentYScale(int step)
        {
            float finalScale = string.IsNullOrEmpty(StepScaleY_Expression) ? StepScaleY * step : (float)parametricObject.parseMath(StepScaleY_Expression);

            return finalScale;
        }

        /// <summary>
        /// The result is in degrees, as passed to Quaternion.Euler.
        /// </summary>
        public float getCurrentZRotation(int step)
        {
            float finalRotation = string.IsNullOrEmpty(StepRotZ_Expression) ? StepRotZ * step : (float)parametricObject.parseMath(StepRotZ_Expression);

            return finalRotation;
        }

        /// <summary>
        /// Fills count cell slots with indexes into inputPaths. In order it cycles: 3 inputs and 10
        /// cells give 0,1,2,0,1,2,0,1,2,0. Random mode draws each index from 0 to Count minus 1
        /// with System.Random seeded by Random_Seed, so the same seed and input count repeat the
        /// same layout. A count of 0 gives an empty array; inputPaths is non-empty here because
        /// generate returns earlier otherwise.
        /// </summary>
        public int[] getRepeatIndexList(List<List<List<IntPoint>>> inputPaths, int count)
        {
            int[] shapeIndexes = new int[count];

            if (!RandomizeSelection)
            {
                for (int i = 0; i < count; i++)
                {
                    shapeIndexes[i] = i < inputPaths.Count ? i : i % inputPaths.Count;
                }
            }
            else
            {
                System.Random rand = new System.Random(RandomSeed);
                for (int i = 0; i < count; i++)
                {
                    shapeIndexes[i] = rand.Next(0, inputPaths.Count);
                }
            }

            return shapeIndexes;
        }













        #endregion CUSTOM_METHODS






    }
    #endregion _________AX GENERATORS________





}
