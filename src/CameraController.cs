/*
 * Orbits the camera around the playground from touch input and turns taps and long presses into
 * cube edits on the current level controller. Each frame Update reads the one tracked finger.
 * During Ingame play a short tap adds a cube next to the face hit, a drag changes TargetEuler, and
 * a press held still past ShowGridTime opens a pool of grid handles; tapping a handle adds or
 * removes the cube in its cell. Outside play the camera slowly spins on its own. UpdateRotation
 * always runs last and eases the actual rotation toward TargetEuler, which every other path only
 * writes.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Drag-to-rotation scale on screens that report a dpi: a 0.05 inch drag gives 10 degrees, the
    /// most one frame may add.
    /// </summary>
    private readonly float AnglePerInch = 200f;

    public ColorProvider ColorProvider;

    public UIController UI;

    /// <summary>
    /// Given as fractions of the screen; IsValidClick multiplies by Screen.width and Screen.height,
    /// so (0, 0, 1, 1) accepts the whole screen.
    /// </summary>
    public Rect ClickableArea;

    public GameObject GridPrefab;

    public Mesh GridAddCube;

    public Mesh GridRemoveCube;

    public GameObject Playground;

    // fingerID of the first point of contact detected since the
    // initial touch which has not yet left the screen
    private int _lastFingerID = -1;

    /// <summary>
    /// True from a touch that began inside ClickableArea until that finger lifts or play stops; the
    /// held, drag and release branches run only while it is set.
    /// </summary>
    private bool _touchPhasePersist;
    /// <summary>
    /// Once a press has turned into a drag it stays one, so lifting the finger is not treated as a
    /// tap.
    /// </summary>
    private bool _cursorHasMoved;
    private bool _gridModeEnabled;
    /// <summary>
    /// Start time of the current press, used for the long-press threshold, the movement tolerance
    /// and the handle pulse.
    /// </summary>
    private float _timeMouseDown;
    private Vector3 _priorCursorPosition;
    private Vector3 _currentEuler;
    /// <summary>
    /// Pool of grid handles created once in Awake and reused by showing and hiding them.
    /// </summary>
    private Tile[] _cubes;

    /// <summary>
    /// Largest rotation change, in degrees, that a single frame of dragging may add per axis.
    /// </summary>
    private readonly float MaxDeltaRotationAngle = 10f;
    public Vector3 TargetEuler { get; set; }

    /// <summary>
    /// Lerp rates per second for pitch (x) and yaw (y); yaw follows faster.
    /// </summary>
    private static readonly Vector2 RotationDamping = new Vector2(3f, 5f);

    public static readonly Vector3 TopEuler = new Vector3(90, 0, 0);
    public static readonly Vector3 LeftEuler = Vector3.up * -90;
    public static readonly Vector3 RightEuler = Vector3.up * 90;
    public static readonly Vector3 FrontEuler = Vector3.zero;
    public static readonly Vector3 BackEuler = Vector3.up * 180;
    public static readonly Vector3 BirdEuler = new Vector3(33f, 45, 0);

    /// <summary>
    /// Auto-spin and the input reset apply in every state except the two in-game ones; Update only
    /// asks this when interactive Ingame play is not active.
    /// </summary>
    private bool AutoRotate
    {
        get
        {
            switch (UI.State)
            {
                case UIController.States.Ingame:
                case UIController.States.IngameNarration:
                    return false;
                default:
                    return true;
            }
        }
    }

    public void SetPerspective(string perspective)
    {
        // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        // Perspective value.
        SetPerspective((GameController.Perspective)Enum.Parse(typeof(GameController.Perspective), perspective));
    }

    public void SetPerspective(GameController.Perspective perspective)
    {
        // A value without a case leaves TargetEuler unchanged.
        switch (perspective)
        {
            case GameController.Perspective.Top:
                TargetEuler = TopEuler;
                break;

            case GameController.Perspective.Left:
                TargetEuler = LeftEuler;
                break;

            case GameController.Perspective.Right:
                TargetEuler = RightEuler;
                break;

            case GameController.Perspective.Front:
                TargetEuler = FrontEuler;
                break;

            case GameController.Perspective.Back:
                TargetEuler = BackEuler;
                break;
            case GameController.Perspective.Bird:
                TargetEuler = BirdEuler;
                break;
        }
    }

    public void SidewardPerspective()
    {
        // Keeps the current heading and levels the pitch to 0 for a side view.
        TargetEuler = new Vector3(0, TargetEuler.y, 0);
    }

    private void UpdateRotation()
    {
        Vector3 effEulerAngle = TargetEuler;
        // Pitch is limited to -40..90 and roll is removed, and the result is written back so
        // repeated drags cannot build up past the limits.
        effEulerAngle.x = Mathf.Clamp(effEulerAngle.x, -40, 90);
        effEulerAngle.z = 0;

        TargetEuler = effEulerAngle;

        // Moves a fraction of the remaining angle each frame: at 60 fps pitch covers 3 / 60 = 5
        // percent of the gap per frame. LerpAngle takes the short way across the 0/360 wrap.
        _currentEuler.x = Mathf.LerpAngle(_currentEuler.x, TargetEuler.x, RotationDamping.x * Time.deltaTime);
        _currentEuler.y = Mathf.LerpAngle(_currentEuler.y, TargetEuler.y, RotationDamping.y * Time.deltaTime);
        _currentEuler.z = TargetEuler.z;

        transform.eulerAngles = _currentEuler;
    }

    private bool IsValidClick(Vector3 position)
    {
        // Bounds are inclusive; position is in pixels.
        return ClickableArea.x * Screen.width <= position.x && (ClickableArea.x + ClickableArea.width) * Screen.width >= position.x
        && ClickableArea.y * Screen.height <= position.y && (ClickableArea.y + ClickableArea.height) * Screen.height >= position.y;
    }

    /// <summary>
    /// Handles not under the finger shrink to zero and so vanish; a hovered remove handle grows to
    /// 1.9 times its size.
    /// </summary>
    private static readonly Vector3 GridNormalSize = Vector3.zero;
    private static readonly Vector3 GridHoveredSize = Vector3.one * 1.9f;

    private enum GridPlane
    {
        XY, XZ, YZ
    };

    private void HandleClick(Vector3 position)
    {
        RaycastHit hit;
        // In grid mode only handles can be hit; otherwise only cubes and lateral tiles.
        int layerMask = _gridModeEnabled ? Layer.GridCubeMask : Layer.DefaultCubeMask;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit, Mathf.Infinity, layerMask))
        {
            GameObject go = hit.collider.gameObject;

            if (!_gridModeEnabled)
            {
                if (go.layer == Layer.LayerCube || go.layer == Layer.LayerLateralTile) {
                    Vector gridPosition = UI.CurrentController.GetGridPosition(go.transform.localPosition);

                    // Only cube hits shift to a neighbouring cell; a lateral tile hit keeps its
                    // own cell.
                    if (go.layer == Layer.LayerCube)
                    {
                        // The hit point in the cube's local space shows which face was tapped: the
                        // component with the largest magnitude names the axis and its sign names
                        // the side. A local point (0.5, 0.1, -0.2) steps gridPosition.X by +1.
                        Vector3 center = go.transform.InverseTransformPoint(hit.point);

                        if (Mathf.Abs(center.x) > Mathf.Abs(center.y) && Mathf.Abs(center.x) > Mathf.Abs(center.z))
                        {
                            gridPosition.X += (int)(center.x / Mathf.Abs(center.x));
                        }
                        else if (Mathf.Abs(center.y) > Mathf.Abs(center.x) && Mathf.Abs(center.y) > Mathf.Abs(center.z))
                        {
                            gridPosition.Y += (int)(center.y / Mathf.Abs(center.y));
                        }
                        else if (Mathf.Abs(center.z) > Mathf.Abs(center.x) && Mathf.Abs(center.z) > Mathf.Abs(center.y))
                        {
                            gridPosition.Z += (int)(center.z / Mathf.Abs(center.z));
                        }
                    }

                    UI.CurrentController.HandleAddCube(gridPosition);
                }
            }
            else {
                Vector gridPosition = UI.CurrentController.GetGridPosition(go.transform.localPosition);

                // A handle toggles its cell: an occupied cell is removed, an empty one filled.
                if (UI.CurrentController.CurrentMatrix[gridPosition.X, gridPosition.Y, gridPosition.Z])
                {
                    UI.CurrentController.HandleRemoveCube(gridPosition);
                }
                else
                {
                    UI.CurrentController.HandleAddCube(gridPosition);
                }
            }
        }
    }

    protected void InstantiateTiles()
    {
        // 5 x 5 = 25 handles. ArrangeGridHandles uses GridSize.X * GridSize.Z of them, so that
        // product may not exceed 25.
        int dimension = 5;
        _cubes = new Tile[dimension * dimension];

        for (int i = 0; i < _cubes.Length; i++)
        {
            GameObject t = (GameObject)Instantiate(GridPrefab);
            // Parented to the playground, so the localPosition later set from GetLocalPosition is
            // relative to it.
            t.transform.parent = Playground.transform;

            _cubes[i] = t.GetComponent<Tile>();
            // Handles start hidden; only the grid code activates them.
            t.gameObject.SetActive(false);
        }
    }

    private void ArrangeGridHandles(Vector offset, GridPlane plane)
    {
        int tileIndex = 0;

        for (int i = 0; i < _cubes.Length; i++)
        {
            // Hides every handle first so none are left over from an earlier plane.
            _cubes[i].gameObject.SetActive(false);
        }

        // Always spans GridSize.X by GridSize.Z; the plane decides which grid coordinates i and j
        // fill and which coordinate is fixed from offset.
        for (int i = 0; i < UI.CurrentController.GridSize.X; i++)
        {
            for (int j = 0; j < UI.CurrentController.GridSize.Z; j++)
            {
                Vector tilePos;

                switch (plane)
                {
                    case GridPlane.YZ:
                        tilePos = new Vector(offset.X, j, i);
                        break;

                    case GridPlane.XZ:
                        tilePos = new Vector(i, j, offset.Z);
                        break;

                    default:
                        tilePos = new Vector(i, offset.Y, j);
                        break;
                }

                // tileIndex walks the pool in order, one handle per cell.
                ArrangeGridHandle(_cubes[tileIndex++], tilePos, plane);
            }
        }
    }

    private void ArrangeGridHandle(Tile handle, Vector gridPos, GridPlane plane)
    {
        Vector3 orientation;

        switch (plane)
        {
            case GridPlane.YZ:
                // 90 degrees about z for YZ, -90 about x for XZ (Vector3.left is negative x), and
                // no turn otherwise.
                orientation = Vector3.forward * 90;
                break;

            case GridPlane.XZ:
                orientation = Vector3.left * 90;
                break;

            default:
                orientation = Vector3.zero;
                break;
        }

        handle.gameObject.SetActive(true);
        handle.transform.localPosition = UI.CurrentController.GetLocalPosition(gridPos);
        // The core starts at zero scale and is grown by the hover animation in UpdateGrid.
        handle.TileCore.transform.localScale = Vector3.zero;
        handle.transform.localEulerAngles = orientation;
    }

    public const float ShowGridTime = 0.4f;
    private const float CameraMinSize = 5;
    private const float CameraMaxSize = 8;
    private const float MovemementTolerance = 0.05f;
    private const float AutoRotationAngle = 4;
    private const float MinAnglPlanView = 20f;
    private const float MaxAngleSideView = 60f;

    private void UpdateGrid(Vector3 position)
    {
        // The first call of a press picks a plane, places the handles and switches to grid mode.
        // Later calls only animate the handles.
        if (!_gridModeEnabled)
        {
            GridPlane plane = GridPlane.XY;
            Vector gridPositionOfCube = Vector.zero;

            RaycastHit hit;

            // No layer mask here, so any collider can stop the ray; only cubes and lateral tiles
            // open the grid.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit))
            {
                GameObject go = hit.collider.gameObject;

                if (go.layer == Layer.LayerCube || go.layer == Layer.LayerLateralTile)
                {
                    gridPositionOfCube = UI.CurrentController.GetGridPosition(go.transform.localPosition);

                    Vector3 localForward = transform.forward;
                    // Flattened camera heading. The two sums below are the absolute dot products
                    // with the z and x axes, so a camera looking along +z gives forward 1 and left
                    // 0 and picks XZ.
                    localForward.y = 0;

                    float forwardComponent = Mathf.Max(Vector3.Dot(localForward, Vector3.forward), 0) + Mathf.Max(Vector3.Dot(localForward, -Vector3.forward), 0);
                    float leftComponent = Mathf.Max(Vector3.Dot(localForward, Vector3.left), 0) + Mathf.Max(Vector3.Dot(localForward, Vector3.right), 0);

                    // Taps on top or bottom faces switch from XY to a vertical plane while pitch
                    // is under 60 degrees, other faces only under 20; above the threshold the
                    // plane stays XY.
                    switch (go.tag)
                    {
                        case Layer.Tags.ViewTop:
                        case Layer.Tags.ViewBottom:
                            if (TargetEuler.x < MaxAngleSideView)
                            {
                                plane = (forwardComponent > leftComponent) ? GridPlane.XZ : GridPlane.YZ;
                            }
                            break;

                        default:
                            if (TargetEuler.x < MinAnglPlanView)
                            {
                                plane = (forwardComponent > leftComponent) ? GridPlane.XZ : GridPlane.YZ;
                            }
                            break;
                    }

                    // A cube gets a single handle at its own cell; a lateral tile gets a full
                    // plane of handles through its cell.
                    if (go.layer == Layer.LayerCube)
                    {
                        Vector gridPositionMaster = UI.CurrentController.GetGridPosition(go.transform.localPosition);
                        ArrangeGridHandle(_cubes[0], gridPositionMaster, plane);
                    }
                    else {
                        ArrangeGridHandles(gridPositionOfCube, plane);
                    }

                    // From now on each frame takes the animation branch until HideGrid clears
                    // this.
                    _gridModeEnabled = true;
                }
            }
        }
        else
        {
            RaycastHit hit;
            GameObject go = null;

            if (Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit, Mathf.Infinity, Layer.GridCubeMask))
            {
                go = hit.collider.gameObject;
            }

            for (int i = 0; i < _cubes.Length; i++)
            {
                if (_cubes[i].gameObject.activeSelf)
                {
                    // Seconds since the handles appeared (press time plus ShowGridTime). Size
                    // grows from 0 to 1 over 0.1 s, then pulses: at 0.45 s it is 1 - 0.1 *
                    // sin(0.45 * pi), about 0.90, and it returns to 1 at each whole second.
                    float mouseDownTime = Time.time - (_timeMouseDown + ShowGridTime);
                    float handleSize = Mathf.Clamp(mouseDownTime / 0.1f, 0, 1);

                    if (handleSize == 1)
                    {
                        handleSize -= 0.1f * Mathf.Sin(mouseDownTime % 1 * Mathf.PI);
                    }

                    if (_cubes[i].gameObject == go)
                    {
                        Vector gridPos = UI.CurrentController.GetGridPosition(go.transform.localPosition);

                        // An empty cell shows the add mesh at plain scale; an occupied cell shows
                        // the remove mesh enlarged by GridHoveredSize.
                        if (!UI.CurrentController.CurrentMatrix[gridPos.X, gridPos.Y, gridPos.Z])
                        {
                            _cubes[i].Mesh = GridAddCube;
                            _cubes[i].TileCore.transform.localScale = Vector3.one * handleSize;
                            _cubes[i].TileCore.GetComponent<Renderer>().material = UI.ColorProvider.GridAdd;
                        }
                        else
                        {
                            _cubes[i].Mesh = GridRemoveCube;
                            _cubes[i].TileCore.transform.localScale = GridHoveredSize * handleSize;
                            _cubes[i].TileCore.GetComponent<Renderer>().material = UI.ColorProvider.GridRemove;
                        }
                    }
                    else
                    {
                        _cubes[i].TileCore.transform.localScale = GridNormalSize * handleSize;
                    }
                }
            }
        }
    }

    private void HideGrid()
    {
        // Hides every pooled handle, whether or not it was placed, and leaves grid mode.
        foreach (Tile t in _cubes)
        {
            t.gameObject.SetActive(false);
        }

        _gridModeEnabled = false;
    }

    private bool DetermineCursorHasMoved(Vector3 cursorPosition)
    {
        float timeSinceMouseDown = Time.time - _timeMouseDown;
        float distance = (_priorCursorPosition - cursorPosition).magnitude;

        // With a known dpi a move counts after 0.1 inch, for example 17 pixels at 170 dpi. Without
        // one the threshold is a fraction of screen width that grows with press length: 5 percent
        // for the first second, 10 percent after two.
        if (Screen.dpi > 0)
        {
            return distance / Screen.dpi > 0.1f;
        }
        else
        {
            float tolerance = Mathf.Max(MovemementTolerance * timeSinceMouseDown, MovemementTolerance);
            return (distance / Screen.width) > tolerance;
        }
    }

    protected void Awake()
    {
        // Starts from the scene's orientation so the first frames do not swing the camera.
        _currentEuler = transform.eulerAngles;
        TargetEuler = transform.eulerAngles;

        InstantiateTiles();
    }

    protected void Update()
    {
        if (UI.Interactable && UI.State == UIController.States.Ingame)
        {
            bool touchPhaseBegan = false;
            bool touchPhaseEnded = false;
            bool touchPhaseTerm = false;

            Vector3 position = Vector3.zero;

            // position ends as the last handled touch's position; with a tracked finger that is
            // the tracked one.
            foreach (Touch touch in Input.touches)
            {
                if (_lastFingerID != -1 && touch.fingerId != _lastFingerID)
                {
                    continue;
                }

                switch (touch.phase)
                {
                    case TouchPhase.Began:

                        // Touches that begin over a UI element are not tracked, so pressing a
                        // button neither taps nor rotates.
                        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                        {
                            _lastFingerID = touch.fingerId;
                            touchPhaseBegan = true;
                        }
                        break;

                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        // Moved and Stationary also set this flag; it drives the held-press branch
                        // below.
                        touchPhaseEnded = true;
                        break;

                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        touchPhaseEnded = true;

                        // A release counts only when a finger was tracked; otherwise lifting just
                        // clears tracking.
                        if (_lastFingerID != -1)
                        {
                            touchPhaseTerm = true;
                        }

                        _lastFingerID = -1;
                        break;
                }

                position = touch.position;
            }

            if (touchPhaseBegan)
            {
                // A press starting outside ClickableArea is ignored and nothing persists.
                if (IsValidClick(position))
                {
                    _priorCursorPosition = position;
                    _timeMouseDown = Time.time;
                    _touchPhasePersist = true;
                    _cursorHasMoved = false;

                }
            }
            else if (_touchPhasePersist)
            {
                if (touchPhaseTerm)
                {
                    // HandleClick runs before HideGrid, so if the grid was open the release still
                    // targets the handle under the finger and toggles that cell.
                    if (!_cursorHasMoved)
                    {
                        HandleClick(position);
                    }

                    _touchPhasePersist = false;

                    if (_gridModeEnabled)
                    {
                        HideGrid();
                    }
                }
                else if (touchPhaseEnded)
                {
                    // Opens the grid once a press has stayed still longer than ShowGridTime and
                    // keeps updating it afterwards; a press that already dragged never opens it.
                    if (_gridModeEnabled || (!_cursorHasMoved && Time.time - _timeMouseDown > ShowGridTime))
                    {
                        UpdateGrid(position);
                    }
                    else if (_cursorHasMoved || DetermineCursorHasMoved(position))
                    {
                        Vector3 deltaCursorPostion = position - _priorCursorPosition;

                        // With a dpi, pixels become degrees at AnglePerInch; without one, pixels
                        // are used as degrees directly. Either way each axis is clamped to 10
                        // degrees per frame.
                        if (Screen.dpi > 0)
                        {
                            deltaCursorPostion = deltaCursorPostion / Screen.dpi * AnglePerInch;
                        }

                        Vector3 targetEulerAngles = TargetEuler;
                        // Vertical drag tilts, with upward movement lowering pitch; horizontal
                        // drag turns.
                        targetEulerAngles.x -= Mathf.Clamp(deltaCursorPostion.y, -MaxDeltaRotationAngle, MaxDeltaRotationAngle);
                        targetEulerAngles.y += Mathf.Clamp(deltaCursorPostion.x, -MaxDeltaRotationAngle, MaxDeltaRotationAngle);
                        TargetEuler = targetEulerAngles;

                        // Deltas are measured from the last frame, not from the press start.
                        _priorCursorPosition = position;
                        _cursorHasMoved = true;
                    }
                }
            }
        }
        else if (AutoRotate)
        {
            // Drops any half-done press so it does not resume when play becomes interactive.
            if (_touchPhasePersist)
            {
                _touchPhasePersist = false;
                _cursorHasMoved = false;
            }

            if (_gridModeEnabled)
            {
                HideGrid();
            }

            // After the first second of the level, the heading turns 4 degrees per second.
            if (Time.timeSinceLevelLoad > 1)
            {
                Vector3 tgtAngles = this.TargetEuler;
                tgtAngles.y += AutoRotationAngle * Time.deltaTime;
                this.TargetEuler = tgtAngles;
            }
        }

        // Runs in every state, so the camera keeps easing toward TargetEuler even when input is
        // off.
        UpdateRotation();
    }
}
