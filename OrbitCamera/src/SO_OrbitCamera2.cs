/*
 * Orbits the camera around a target transform, reading mouse, touch, scroll-wheel and keyboard
 * input in Update and placing the camera in LateUpdate. Update changes only shared state: the yaw
 * and pitch goals (alphaTarget, betaTarget), distance, height, the target's own transform, and a
 * timed glide set up by moveTargetTo. LateUpdate eases alpha and beta toward their goals, raises
 * or lowers targetRig with the pitch, puts the camera distance units back from the target along
 * that rotation, and sets fog from the distance. LateUpdate runs after every Update in a frame, so
 * the camera follows the target as already moved that frame.
 */
using UnityEngine;

[System.Serializable]
public partial class SO_OrbitCamera2 : MonoBehaviour
{
    // Use this for initialization
    public SO_OrbitCamera2 ()
    {
        // With heightDamping at 1000, heightDamping * Time.deltaTime exceeds 1 at ordinary frame
        // rates, and Mathf.Lerp clamps it, so the height lerps in LateUpdate reach their goal in
        // one frame.
        distance = 10.0f;
        height = 5.0f;
        heightDamping = 1000;
        rotationDamping = 3.0f;
    }

    public virtual void moveTargetTo (Vector3 toPoint)
    {
        // The default glide ends at distance 150 after 3 seconds.
        moveTargetTo (toPoint, 150, 3);
    }

    public virtual void moveTargetTo (Vector3 toPoint, float dist, float duration)
    {

        // Records both ends of the glide and its start time, and Update interpolates between them.
        // A new call restarts from the current target position and distance.
        movingTarget_ToPoint = toPoint;
        movingTarget_ToDistance = dist;
        movingTarget_Duration = duration;

        movingTarget_FromPoint = target.transform.position;
        movingTarget_FromDistance = distance;
        movingTarget_StartTime = Time.time;

        movingTarget_IsMoving = true;

    }



    // Update is called once per frame
    public virtual void Update ()
    {
        if (Input.GetMouseButtonDown (0)) {
            // A press starts dragging only when it is more than 182 pixels above the bottom and
            // more than 65 below the top. A press elsewhere leaves isDraggingView unchanged.
            if (Input.mousePosition.y > 182.0f && Input.mousePosition.y < Screen.height - 65) {
                Debug.Log ("start dragging");
                isDraggingView = true;
            }

        } else if (Input.GetMouseButtonUp (0)) {
            isDraggingView = false;
        }

        if (isDraggingView) {
            if (Input.touchCount > 0) {
                
                if (Input.GetTouch (0).phase == TouchPhase.Moved) {
                    float zoomMod = 0.25f;
                    Touch touch1 = Input.GetTouch (0);
                    var touchDeltaPosition = touch1.deltaPosition;
                    
                    // One finger yaws the target about its own up axis and changes height, e.g. a
                    // 20-pixel upward move gives height -= 0.5 * 0.25 * 20 = 2.5. Clearing
                    // prevTouchPinchDistance makes a later pinch start fresh.
                    if (Input.touchCount == 1) {
                        
                        // Rotate the target pivot shifting
                        target.transform.Rotate (0.0f, touchDeltaPosition.x * zoomMod, 0.0f);
                        height -= 0.5f * zoomMod * touchDeltaPosition.y;

                        
                        
                        prevTouchPinchDistance = 0;
                    }
                    
                    
                    else if (Input.touchCount == 2) {
                        
                        // Two fingers pan the target in its local x-z plane, opposite to the first
                        // finger's movement.
                        if (touchDeltaPosition.x != 0 || touchDeltaPosition.y != 0)
                            target.transform.Translate (-touchDeltaPosition.x * zoomMod, 0, -touchDeltaPosition.y * zoomMod);

                        Touch touch2 = Input.GetTouch (1);
                        float touchPinchDistance = Vector2.Distance (touch1.position, touch2.position);

                        // Zero means no earlier two-finger frame, so that frame only records the
                        // spread. Fingers spreading from 200 to 220 pixels give delta 20, so
                        // distance and height each drop by 10. The spread is saved every frame, so
                        // a pinch moving 5 pixels or less per frame never zooms.
                        if (prevTouchPinchDistance > 0) {

                            float delta = touchPinchDistance - prevTouchPinchDistance;

                            if (Mathf.Abs (delta) > 5) {


                                distance -= delta / 2f;


                                // The minimum of 5 applies only to pinch zoom. The scroll wheel
                                // and keys stop at 1.
                                if (distance < 5.0f)
                                    distance = 5.0f;

                                height -= delta / 2f;




                            }
                        }
                    
                        prevTouchPinchDistance = touchPinchDistance;
                    }


                }
            } else {

                // Mouse movement only changes the angle goals, 5 degrees of yaw and -10 of pitch
                // per axis unit. LateUpdate eases alpha and beta toward them.
                float MouseX = 5 * Input.GetAxis ("Mouse X");
                float MouseY = -10 * Input.GetAxis ("Mouse Y");

                alphaTarget += MouseX;
                betaTarget += MouseY;

            }
        }
        
        float scrollWheel = Input.GetAxis ("Mouse ScrollWheel");
        // Each scroll unit moves the camera 5 units closer, down to a floor of 1.
        distance -= 5 * scrollWheel;
        if (distance < 1)
            distance = 1;
        
        //Move is moving the "target" object. It's not moving the camera itself. That's rotation (above)
        float MoveSpeed = 60.0f;
        float RotSpeed = 150.0f;
        // The axes are scaled by frame time, so speeds are per second.
        float MoveH = -Input.GetAxis ("Horizontal") * Time.deltaTime;
        float MoveV = -Input.GetAxis ("Vertical") * Time.deltaTime;
        
        
        if (Input.GetKey (KeyCode.LeftAlt)) {
            
            var moveMod = MoveSpeed;
            
            // With LeftAlt, vertical input dollies at a speed that grows with distance squared,
            // and height is rescaled to keep the viewing angle. E.g. at distance 20, moveMod is 20
            // * 20 / 20 = 20.
            if (MoveV != 0) {
                
                moveMod = distance * distance / 20;
                
                if (moveMod > 100)
                    moveMod = 200;
                
                var heightDistanceRatio = height / distance;
                
                distance += (MoveV) * (moveMod);
                
                if (distance < 1)
                    distance = 1;
                
                height = heightDistanceRatio * distance;
                
            }
            
            
            // A full horizontal axis yaws the target 150 degrees per second.
            if (MoveH != 0)
                target.transform.Rotate (0.0f, MoveH * -RotSpeed, 0.0f);
            
            
            
            if (distance < 1) {
                distance = 1;
                height = 1;
            }
            
            
            
            
        } else if (MoveH != 0 || MoveV != 0)
            target.transform.Translate (-MoveSpeed * MoveH, 0, -MoveSpeed * MoveV);
        
        
        float moveDuration = movingTarget_Duration;
        
        if (movingTarget_IsMoving) {
            
            float deltaTime = Time.time - movingTarget_StartTime;
            
            // The glide ends on the first frame past the duration. That frame leaves position and
            // distance as the previous frame set them.
            if (deltaTime > moveDuration) {
                
                movingTarget_IsMoving = false;
                
            } else {
                
                
                target.transform.position = Vector3.Lerp (movingTarget_FromPoint, movingTarget_ToPoint, deltaTime / moveDuration);
                // The glide runs for the duration passed to moveTargetTo, taking the distance from
                // its value at the start to the one asked for.
                distance = movingTarget_FromDistance + ((movingTarget_ToDistance - movingTarget_FromDistance) * (deltaTime / moveDuration));
                
            }
            
        }
        

    }


    // Update is called once per frame
    public virtual void LateUpdate ()
    {
        if (!target)
            return;

        var wantedHeight = target.position.y + height;
        var currentHeight = this.transform.position.y;

        // Damp the rotation around the y-axis
        alpha = Mathf.LerpAngle (alpha, alphaTarget, rotationDamping * Time.deltaTime);
        beta = Mathf.LerpAngle (beta, betaTarget, rotationDamping * Time.deltaTime);
        
        currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Pitch becomes a rig height, e.g. beta 30 gives -30 / 5 = -6, then -6 / 3 - 4 = -6.
        float targetRigTarget = (beta <= 180) ? -beta / 5 : (360 - beta) / 5;

        targetRigTarget /= 3;
        targetRigTarget -= 4;

        float targetRigHeight = Mathf.Lerp (targetRig.position.y, targetRigTarget, heightDamping * Time.deltaTime);

        // Transform.position returns a struct copy, so y is changed on a copy and written back,
        // keeping x and z.
        Vector3 tempRigPosition = targetRig.position;

        tempRigPosition.y = targetRigHeight;

        targetRig.position = tempRigPosition;
        
        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler (beta, alpha, 0.0f);
        
        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        
        this.transform.position = target.position;
        
        // Beta tilts and alpha swings the direction in which the camera is pushed back from the
        // target.
        this.transform.position -= currentRotation * Vector3.forward * distance;
        
        // Always look at the target
        this.transform.LookAt (target);


        // Fog thins as the camera backs off. Distance 100 gives 0.005 - 10 / 8500, about 0.0038.
        // The 0.0007 floor is reached near distance 1336.
        RenderSettings.fogDensity = 0.005f - (Mathf.Sqrt (distance) / 8500);

        if (RenderSettings.fogDensity < 0.0007f)
            RenderSettings.fogDensity = 0.0007f;
    }



    /// <summary>
    /// These set the same flag as a mouse press and release, so other code can control dragging.
    /// </summary>
    public virtual void startDraggingView ()
    {
        isDraggingView = true;
    }

    public virtual void stopDraggingView ()
    {
        isDraggingView = false;
    }

    public virtual void Main ()
    {
    }
}
