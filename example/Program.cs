/*
 * Runs two scenarios in turn. First an orbit camera is fed scripted mouse, scroll, key and touch
 * input and printed after each step. Then the node model is printed before and after its
 * animation.
 */
using UnityEngine;

/// <summary>
/// Plays the host: builds the scenes, feeds input, runs frames and prints what the scripts did.
/// </summary>
public static class Program
{
    public static void Main ()
    {
        runOrbitCamera ();
        runDemoModel ();
    }

    static void runDemoModel ()
    {
        DemoModel demo = new DemoModel ();
        demo.print ();

        // Caps the animation at 1000 frames.
        Debug.Log ("Run Animation took " + demo.runAnimation (1000) + " frames");
        demo.print ();
    }

    static void runOrbitCamera ()
    {
        CameraScene scene = new CameraScene ();
        // One frame before the first print, so it shows where the camera stands before any input.
        scene.run (1);
        scene.print ("start");

        scene.press (400);
        Input.axes["Mouse X"] = 1;
        Input.axes["Mouse Y"] = -0.3f;
        scene.run (10);
        // Axes are cleared before the release, so that frame and the 120 after it (two seconds at
        // 60 per second) carry no drag.
        Input.axes.Clear ();
        scene.release ();
        scene.run (120);
        scene.print ("mouse drag");

        Input.axes["Mouse ScrollWheel"] = 0.4f;
        scene.run (1);
        Input.axes.Clear ();
        scene.print ("scroll");

        Input.keys.Add (KeyCode.LeftAlt);
        Input.axes["Vertical"] = -1;
        scene.run (30);
        Input.axes.Clear ();
        Input.keys.Clear ();
        scene.print ("alt zoom");

        scene.press (400);
        // The fingers start 200 apart (at 300 and 500) and spread 20 a frame, reaching 380 on the
        // tenth frame. Touches are cleared each frame so only the two current ones are seen.
        for (int i = 0; i < 10; i++) {
            Input.touches.Clear ();
            Input.touches.Add (new Touch { phase = TouchPhase.Moved, position = new Vector2 (300 - 10 * i, 400) });
            Input.touches.Add (new Touch { phase = TouchPhase.Moved, position = new Vector2 (500 + 10 * i, 400) });
            scene.run (1);
        }
        Input.touches.Clear ();
        scene.release ();
        scene.print ("pinch");

        scene.camera.moveTargetTo (new Vector3 (10, 0, 10), 20, 2);
        scene.run (150);
        scene.print ("moveTargetTo");
    }
}
