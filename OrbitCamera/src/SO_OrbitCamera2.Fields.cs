using UnityEngine;

/// <summary>
/// The fields of the orbit camera: what the inspector sets, and the drag, touch, angle and glide
/// state that Update and LateUpdate keep between frames.
/// </summary>
public partial class SO_OrbitCamera2
{
    public Transform target;
    public Transform targetRig;

    public float distance;
    public float height;
    public float heightDamping;
    public float rotationDamping;

    bool isDraggingView;
    float prevTouchPinchDistance;

    float alpha;
    float beta;
    float alphaTarget;
    float betaTarget;

    bool movingTarget_IsMoving;
    Vector3 movingTarget_FromPoint;
    Vector3 movingTarget_ToPoint;
    float movingTarget_FromDistance;
    float movingTarget_ToDistance;
    float movingTarget_Duration;
    float movingTarget_StartTime;
}
