using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AX;

/// <summary>
/// This demo controller runs an animation for the demo found in Assets > AX > AXDemos > MeshRepeater > MeshRepeaterTwoSend
/// 
/// It finds the Step X, Step Y and Step Angle parameters of the MeshRepeater_4 parametric object and
/// changes their values through the parameters so that the change ripples through the model, which is then rebuilt.
/// </summary>
public class MeshRepeaterDemoController : MonoBehaviour {

	[HideInInspector]
	AXModel myModel;

	AXParameter stepY;
	AXParameter stepX;
	AXParameter stepAngle;

	public void Awake(){
		
		myModel = GetComponent<AXModel>();

		// Single throws if there is not exactly one "MeshRepeater_4", so the controller needs
		// exactly one such object in the model.
		stepX	 = myModel.parametricObjects.Single(po => po.Name == "MeshRepeater_4").parameters.SingleOrDefault( p => p.Name == "Step X");
		stepY	 = myModel.parametricObjects.Single(po => po.Name == "MeshRepeater_4").parameters.SingleOrDefault( p => p.Name == "Step Y");
		stepAngle = myModel.parametricObjects.Single(po => po.Name == "MeshRepeater_4").parameters.SingleOrDefault( p => p.Name == "Step Angle");

		Debug.Log("OnEnable");
	}

	public void OnGUI(){
		if (GUILayout.Button("Run Animation"))
		{
			// Stopping first keeps a second press from running two animations that set the same
			// parameters at once.
			StopAllCoroutines();
			StartAnimation();         
		}
	}
	
	public void StartAnimation(){
		StartCoroutine(RunAnimation());
	}
	
	public System.Collections.IEnumerator RunAnimation(){
		
		// Float steps of 0.01 accumulate rounding, so the count of frames may differ by one from
		// the nominal 40.
		for(float step = -0.2f; step < 0.2; step += 0.01f) {
			
			stepY.initiateRipple_setFloatValueFromGUIChange(step);			
			stepY.parametricObject.model.autobuild();
			transform.Rotate(new Vector3(0, 0.1f, 0)); 
			yield return null;

		}
		
		// Step X goes 0 to 1.0 while Step Angle goes 10 to 0, e.g. step 3 gives 0.3 and 7; the
		// next loop plays this back in reverse.
		for(float step = 0; step < 11; step += 1.0f) {
			stepX.initiateRipple_setFloatValueFromGUIChange(step*0.1f);
			stepAngle.initiateRipple_setFloatValueFromGUIChange(10.0f-step);
			stepY.parametricObject.model.autobuild();
			yield return null;
		}
		
		for(float step = 10; step >= 0; step -= 1.0f) {
			stepX.initiateRipple_setFloatValueFromGUIChange(step*0.1f);
			stepAngle.initiateRipple_setFloatValueFromGUIChange(10.0f-step);
			stepY.parametricObject.model.autobuild();
			yield return null;
		}
		
		
		for(float step = 0.2f; step >= -0.2f; step -= 0.01f) {
			stepY.initiateRipple_setFloatValueFromGUIChange(step);			
			stepY.parametricObject.model.autobuild();
			yield return null;
		}
		
	}
}
