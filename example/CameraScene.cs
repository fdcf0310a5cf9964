using UnityEngine;

/// <summary>
/// The host's part for the orbit camera: a target, a target rig and a camera with SO_OrbitCamera2,
/// run frame by frame as Unity runs them. Input starts cleared.
/// </summary>
public class CameraScene
{
    public const float FrameTime = 1 / 60f;

    public SO_OrbitCamera2 camera;

    public CameraScene ()
    {
        Screen.height = 768;
        Input.buttonsDown.Clear ();
        Input.buttonsUp.Clear ();
        Input.axes.Clear ();
        Input.keys.Clear ();
        Input.touches.Clear ();

        camera = new GameObject ("Camera").AddComponent<SO_OrbitCamera2> ();
        camera.target = new GameObject ("Target").transform;
        camera.targetRig = new GameObject ("TargetRig").transform;
    }

    public void run (int frames)
    {
        for (int i = 0; i < frames; i++)
            PlayerLoop.RunFrame (FrameTime, camera);
    }

    /// <summary>
    /// Presses mouse button 0 at the given height, which starts a drag inside the screen band.
    /// </summary>
    public void press (float mouseY)
    {
        Input.mousePosition = new Vector3 (400, mouseY, 0);
        Input.buttonsDown.Add (0);
        run (1);
    }

    public void release ()
    {
        Input.buttonsUp.Add (0);
        run (1);
    }

    public void print (string step)
    {
        Debug.Log (step + ": camera at " + camera.transform.position + ", target at " + camera.target.position
            + ", distance " + camera.distance.ToString ("F2") + ", fog density " + RenderSettings.fogDensity.ToString ("F5"));
    }
}
