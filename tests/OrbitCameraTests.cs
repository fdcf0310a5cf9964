/*
 * Tests an orbiting camera by setting the engine's global Input axes, keys and touches, running
 * frames through a CameraScene, and then reading the camera's transform, distance, height, target
 * and the fog density. Within a test the order matters: input is set or pressed first, then
 * scene.run advances frames, and positions are read only after the frames that apply them.
 * assertOrbits checks what every settled view must hold, that the camera sits at its distance from
 * the target and faces it.
 */
using UnityEngine;
using Xunit;

// Input, Time and RenderSettings are the engine's global state, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class OrbitCameraTests
{
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so each test gets its own scene.
    /// </summary>
    readonly CameraScene scene = new CameraScene ();

    /// <summary>
    /// Recomputed on every read, so it always reflects the camera and target after the latest
    /// frame.
    /// </summary>
    Vector3 cameraToTarget { get { return scene.camera.target.position - scene.camera.transform.position; } }

    void assertOrbits ()
    {
        // Compared to three decimal places: the camera must sit at exactly its distance from the
        // target.
        Assert.Equal (scene.camera.distance, cameraToTarget.magnitude, 3);
        // The rotated forward axis must match the unit vector toward the target, component by
        // component, so the camera looks straight at it.
        Vector3 looking = scene.camera.transform.rotation * Vector3.forward;
        Vector3 wanted = cameraToTarget.normalized;
        Assert.Equal (wanted.x, looking.x, 3);
        Assert.Equal (wanted.y, looking.y, 3);
        Assert.Equal (wanted.z, looking.z, 3);
    }

    [Fact]
    public void MouseDragInsideTheBandTurnsTheViewTheWayTheMouseMoved ()
    {
        // A press in the bottom strip starts no drag.
        scene.press (100);
        // The camera starts at distance 10 on the -z side; with no drag begun, Mouse X leaves z at
        // -10.
        Input.axes["Mouse X"] = 1;
        scene.run (10);
        Assert.Equal (-10, scene.camera.transform.position.z, 3);

        scene.release ();
        Input.axes.Clear ();
        // A press at 400 lies inside the band, so the same Mouse X input now turns the view.
        scene.press (400);
        Input.axes["Mouse X"] = 1;
        scene.run (10);
        Input.axes.Clear ();
        scene.release ();
        // 300 frames with no input let the eased turn settle before positions are read.
        scene.run (300);

        // Ten frames of Mouse X 1 turn the view 50 degrees to the right, eased in by LateUpdate.
        Vector3 position = scene.camera.transform.position;
        // At 50 degrees the camera sits at x = -10 sin 50, about -7.66, and z = -10 cos 50, about
        // -6.43.
        Assert.Equal (-10 * Mathf.Sin (50 * Mathf.PI / 180), position.x, 2);
        Assert.Equal (-10 * Mathf.Cos (50 * Mathf.PI / 180), position.z, 2);
        assertOrbits ();
    }

    [Fact]
    public void OneFingerTurnsTheTargetAndTwoFingersPanAndPinchNoCloserThanFive ()
    {
        scene.press (400);
        Input.touches.Add (new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2 (40, 4) });
        scene.run (1);
        // The finger's 4-pixel vertical delta changes height as well, leaving it at 4.5.
        Assert.Equal (4.5f, scene.camera.height, 3);
        // 40 pixels at a quarter degree each turn the target 10 degrees.
        Assert.Equal (Mathf.Sin (10 * Mathf.PI / 180), (scene.camera.target.rotation * Vector3.forward).x, 3);

        Input.touches.Clear ();
        // Fingers at 300 and 500 move 5 pixels apart each, so the spread goes 200, 210, 220; only
        // the first finger carries a vertical delta.
        for (int i = 0; i < 3; i++) {
            Input.touches.Clear ();
            Input.touches.Add (new Touch { phase = TouchPhase.Moved, position = new Vector2 (300 - 5 * i, 400), deltaPosition = new Vector2 (0, 4) });
            Input.touches.Add (new Touch { phase = TouchPhase.Moved, position = new Vector2 (500 + 5 * i, 400) });
            scene.run (1);
        }
        // Spreads growing by 10 pixels a frame zoom in by 5 twice; the first frame only records.
        Assert.Equal (5, scene.camera.distance, 3);
        Assert.Equal (-5.5f, scene.camera.height, 3);
        // The first finger's 4 pixels a frame pan the target back a unit each frame.
        Assert.Equal (3, scene.camera.target.position.magnitude, 3);

        // A jump to a spread of 320 would zoom in further, but distance holds at the floor of 5.
        Input.touches.Clear ();
        Input.touches.Add (new Touch { phase = TouchPhase.Moved, position = new Vector2 (240, 400) });
        Input.touches.Add (new Touch { phase = TouchPhase.Moved, position = new Vector2 (560, 400) });
        scene.run (1);
        Assert.Equal (5, scene.camera.distance, 3);
    }

    [Fact]
    public void ScrollWheelZoomsEveryFrameWithoutADrag ()
    {
        // Three frames of scroll 0.2 bring distance from 10 to 7, a unit a frame, with no button
        // held.
        Input.axes["Mouse ScrollWheel"] = 0.2f;
        scene.run (3);
        Assert.Equal (7, scene.camera.distance, 3);
        assertOrbits ();

        // Scrolling on past the target stops a unit away.
        Input.axes["Mouse ScrollWheel"] = 1;
        scene.run (3);
        Assert.Equal (1, scene.camera.distance, 3);
    }

    [Fact]
    public void KeysMoveTheTargetAndWithAltZoomAndTurnIt ()
    {
        // Horizontal 1 for 60 frames moves the target one unit a frame along x.
        Input.axes["Horizontal"] = 1;
        scene.run (60);
        Assert.Equal (60, scene.camera.target.position.x, 2);

        Input.axes.Clear ();
        // With Left Alt held, Vertical zooms and Horizontal turns instead of moving, so the
        // target's x stays 60 in both checks below.
        Input.keys.Add (KeyCode.LeftAlt);
        Input.axes["Vertical"] = 1;
        scene.run (6);
        // Near distance 10 the zoom speed is 10 * 10 / 20 = 5 a second, and the slope stays 1:2.
        Assert.Equal (9.5f, scene.camera.distance, 1);
        Assert.Equal (0.5f, scene.camera.height / scene.camera.distance, 4);
        Assert.Equal (60, scene.camera.target.position.x, 2);

        Input.axes.Clear ();
        Input.axes["Horizontal"] = 1;
        scene.run (6);
        Vector3 facing = scene.camera.target.rotation * Vector3.forward;
        // Six frames turn the target 15 degrees, 2.5 degrees a frame.
        Assert.Equal (Mathf.Sin (15 * Mathf.PI / 180), facing.x, 3);
        Assert.Equal (60, scene.camera.target.position.x, 2);
    }

    [Fact]
    public void MoveTargetToGlidesOverTheGivenDurationToTheGivenDistance ()
    {
        // Glide to x 12 and distance 30 over 2 seconds; after 60 frames the target is about
        // halfway, near x 6, and distance near 20 from its start of 10.
        scene.camera.moveTargetTo (new Vector3 (12, 0, 0), 30, 2);
        scene.run (60);
        Assert.Equal (6, scene.camera.target.position.x, 0);
        Assert.Equal (20, scene.camera.distance, 0);

        scene.run (70);
        Assert.Equal (12, scene.camera.target.position.x, 1);
        Assert.Equal (30, scene.camera.distance, 1);
        // The glide must end at 30 and not pass it.
        Assert.True (scene.camera.distance <= 30);
        assertOrbits ();
    }

    [Fact]
    public void StartAndStopDraggingViewTurnTheViewOnAndOff ()
    {
        Input.axes["Mouse X"] = 1;
        // startDraggingView lets Mouse X turn the view without a press; two frames give 10
        // degrees, 5 a frame as in the mouse test.
        scene.camera.startDraggingView ();
        scene.run (2);
        // After stopDraggingView the still-set Mouse X no longer turns the view, so the angle
        // stays 10 through 300 frames.
        scene.camera.stopDraggingView ();
        scene.run (300);
        Assert.Equal (-10 * Mathf.Sin (10 * Mathf.PI / 180), scene.camera.transform.position.x, 2);
    }

    [Fact]
    public void LateUpdateSetsTheRigHeightFromBetaAndTheFogFromTheDistanceWithAFloor ()
    {
        scene.run (1);
        // With beta 0, -0 / 5 / 3 - 4 gives -4, and fog is 0.005 - sqrt(10) / 8500, about 0.00463.
        Assert.Equal (-4, scene.camera.targetRig.position.y, 3);
        Assert.Equal (0.005f - Mathf.Sqrt (10) / 8500, RenderSettings.fogDensity, 6);

        scene.camera.startDraggingView ();
        // One frame of Mouse Y -3 during the drag brings beta to 30.
        Input.axes["Mouse Y"] = -3;
        scene.run (1);
        Input.axes.Clear ();
        scene.run (300);
        // Beta 30 gives -30 / 5 / 3 - 4 = -6.
        Assert.Equal (-6, scene.camera.targetRig.position.y, 2);

        // A scroll of -400 pushes the distance out far enough that the formula would fall below
        // the floor, so fog density clamps at 0.0007.
        Input.axes["Mouse ScrollWheel"] = -400;
        scene.run (1);
        Assert.Equal (0.0007f, RenderSettings.fogDensity, 6);

        // Without a target LateUpdate places nothing.
        Vector3 before = scene.camera.transform.position;
        Input.axes.Clear ();
        scene.camera.target = null;
        scene.run (1);
        Assert.Equal (before.x, scene.camera.transform.position.x);
    }
}
