/*
 * In-game HUD panel. It shows the cube counter, an optional timer, three clickable view tiles that
 * compare the current and target shapes from one side each, and four axis labels placed around the
 * grid. BindEvents hooks up the buttons and, whenever the UI switches game controller, subscribes
 * to that controller's view and state events; both can lead to Invalidate, which rebuilds the
 * tiles. Each frame, Update advances the base fade, highlights the tile that matches the camera
 * angle and turns the axis labels toward the camera's target tilt.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public partial class UIIngame : BaseMenu
{
    public RectTransform PanelPerspectives;
    public Button ButtonUndo;
    public Text LabelCubeCount;
    public Text Timer;
    public Text AxisFront;
    public Text AxisLeft;
    public Text AxisRight;
    public Text AxisBack;
    public ViewTile ViewFront;
    public ViewTile ViewLateral;
    public ViewTile ViewTop;
}

public partial class UIIngame : BaseMenu
{
    /// <summary>
    /// Degrees within which a camera angle counts as one of the fixed views in UpdateViewTile.
    /// </summary>
    const float CameraSnapTolerance = 5f;
    /// <summary>
    /// Rich-text counter: the current count at size 17 over the target. The warning form turns the
    /// current count red, for example 12 placed against 10 wanted.
    /// </summary>
    const string CubeCountPattern = "<size=17>{0}</size>/{1}";
    const string CubeWarningCountPattern = "<color=red><size=17>{0}</size></color>/{1}";

    public override void Show()
    {
        base.Show();

        if(!IsVisible)
        {
            IsVisible = true;

            // The counter shows for IngameController and is hidden for TutorialController; any
            // other controller leaves its alpha as it was.
            if(UI.CurrentController is IngameController)
                UI.IngameMenu.LabelCubeCount.canvasRenderer.SetAlpha(1f);
            else if(UI.CurrentController is TutorialController)
                UI.IngameMenu.LabelCubeCount.canvasRenderer.SetAlpha(0f);

            // Each label sits half the grid extent out along its axis: with GridSize.Z of 4, the
            // front label is at z = −2 × TileSpacing.
            AxisFront.rectTransform.localPosition = new Vector3(0f, 0f, -1f) * UI.CurrentController.GridSize.Z * Global.TileSpacing * 0.5f;
            AxisBack.rectTransform.localPosition = new Vector3(0f, 0f, 1f) * UI.CurrentController.GridSize.Z * Global.TileSpacing * 0.5f;
            AxisLeft.rectTransform.localPosition = new Vector3(1f, 0f, 0f) * UI.CurrentController.GridSize.X * Global.TileSpacing * 0.5f;
            AxisRight.rectTransform.localPosition = new Vector3(-1f, 0f, 0f) * UI.CurrentController.GridSize.X * Global.TileSpacing * 0.5f;

            Text[] axisTexts = new Text[] { AxisFront, AxisBack, AxisLeft, AxisRight };

            foreach(Text text in axisTexts)
            {
                // Disabled here and re-enabled by Update only when facing the camera; the alpha
                // fades from 0 to 1 over TransitionTime, ignoring time scale.
                text.enabled = false;
                text.canvasRenderer.SetAlpha(0f);
                text.CrossFadeAlpha(1f, TransitionTime, true);
            }
        }
    }

    public override void Hide()
    {
        base.Hide();

        if(IsVisible)
        {
            IsVisible = false;
            Text[] axisTexts = new Text[] { AxisFront, AxisBack, AxisLeft, AxisRight };

            foreach(Text text in axisTexts)
            {
                // Only the alpha fades out; the enabled state is left to Update.
                text.CrossFadeAlpha(0f, TransitionTime, true);
            }
        }
    }

    public override void Localize()
    {
        base.Localize();

        ViewFront.Label.text = Localization.Front.ToUpper();
        // The lateral tile is labelled Side, while the axis labels get the four directions.
        ViewLateral.Label.text = Localization.Side.ToUpper();
        ViewTop.Label.text = Localization.Top.ToUpper();
        AxisLeft.text = Localization.Left.ToUpper();
        AxisFront.text = Localization.Front.ToUpper();
        AxisRight.text = Localization.Right.ToUpper();
        AxisBack.text = Localization.Back.ToUpper();
    }

    public override void Invalidate()
    {
        base.Invalidate();

        // The grids are rebuilt for the current GridSize on every call, then filled with the
        // current and target matrices seen from the same side; the lateral tile uses the Left
        // projection.
        ViewFront.CreateGrid(UI.CurrentController.GridSize, GameController.Perspective.Front);
        ViewLateral.CreateGrid(UI.CurrentController.GridSize, GameController.Perspective.Left);
        ViewTop.CreateGrid(UI.CurrentController.GridSize, GameController.Perspective.Top);

        ViewTop.UpdateGrid(GameController.GetMatrixFromPerspective(GameController.Perspective.Top, UI.CurrentController.CurrentMatrix),
            GameController.GetMatrixFromPerspective(GameController.Perspective.Top, UI.CurrentController.TargetMatrix));
        ViewLateral.UpdateGrid(GameController.GetMatrixFromPerspective(GameController.Perspective.Left, UI.CurrentController.CurrentMatrix),
            GameController.GetMatrixFromPerspective(GameController.Perspective.Left, UI.CurrentController.TargetMatrix));
        ViewFront.UpdateGrid(GameController.GetMatrixFromPerspective(GameController.Perspective.Front, UI.CurrentController.CurrentMatrix),
            GameController.GetMatrixFromPerspective(GameController.Perspective.Front, UI.CurrentController.TargetMatrix));

        // Only more cubes than the target switches to the warning colour; equal or fewer keeps the
        // plain pattern.
        if(UI.CurrentController.CurrentCubeCount > UI.CurrentController.TargetCubeCount)
        {
            LabelCubeCount.text = string.Format(CubeWarningCountPattern,
                this.UI.CurrentController.CurrentCubeCount, this.UI.CurrentController.TargetCubeCount);
        }
        else
        {
            LabelCubeCount.text = string.Format(CubeCountPattern,
                this.UI.CurrentController.CurrentCubeCount, this.UI.CurrentController.TargetCubeCount);
        }
    }

    public override void BindEvents()
    {
        base.BindEvents();

        // Each call adds another set of listeners, so calling it twice runs every handler twice
        // per click.
        ButtonUndo.onClick.AddListener(() => this.OnButtonClick(ButtonUndo));
        ViewTop.AssignedButton.onClick.AddListener(()=> this.OnButtonClick(ViewTop.AssignedButton));
        ViewLateral.AssignedButton.onClick.AddListener(() => this.OnButtonClick(ViewLateral.AssignedButton));
        ViewFront.AssignedButton.onClick.AddListener(() => this.OnButtonClick(ViewFront.AssignedButton));

        UI.OnGameControllerChangedEvent += GameControllerChangedEvent;
    }

    void UpdateViewTile()
    {
        Vector3 euler = Camera.main.transform.eulerAngles;

        // Euler angles come back in the range 0–360, so x = 88 counts as top, but y = 359 is not
        // treated as front.
        bool isTop = Mathf.Abs(euler.x - 90) < CameraSnapTolerance;
        bool isFront = Mathf.Abs(euler.x) < CameraSnapTolerance && Mathf.Abs(euler.y) < CameraSnapTolerance;
        bool isSide = Mathf.Abs(euler.x) < CameraSnapTolerance && Mathf.Abs(euler.y - 90) < CameraSnapTolerance;

        ViewTop.Highlighted = isTop;
        ViewLateral.Highlighted = isSide;
        ViewFront.Highlighted = isFront;
    }
}

public partial class UIIngame : BaseMenu
{
    new protected void Awake()
    {
        // This new Awake hides the base one, so base.Awake must be called here to fetch the
        // RectTransform and CanvasGroup before they are used.
        base.Awake();

        this.AxisFront.enabled = false;
        this.AxisBack.enabled = false;
        this.AxisLeft.enabled = false;
        this.AxisRight.enabled = false;
    }

    new protected void Update()
    {
        // Same pattern as Awake: the base Update drives the fade and must still run.
        base.Update();
        UpdateViewTile();

        // The timer text refreshes only every 30th frame and only while a time-limited level is
        // running, and it never shows more than Game.PlayingTime.
        if(IsVisible && Time.frameCount % 30 == 0 && this.UI.CurrentController.IsTimeLimited && !this.UI.CurrentController.TimeElapsed)
        {
            float timeValue = Mathf.Min(UI.CurrentController.ElapsedTime, Game.PlayingTime);
            Timer.text = MathExt.TimeToStringShort(timeValue);
        }

        if(IsVisible)
        {
            Vector3 euler0 = this.AxisFront.transform.localEulerAngles;
            Vector3 euler1 = this.AxisBack.transform.localEulerAngles;
            Vector3 euler2 = this.AxisLeft.transform.localEulerAngles;
            Vector3 euler3 = this.AxisRight.transform.localEulerAngles;
            Vector3 targetEuler = this.CameraController.TargetEuler;

            // Only the front label's x tilt is eased toward the camera's target at 4 × deltaTime.
            // The other three copy it, so all four tilt together while keeping their own y and z.
            euler0.x = Mathf.LerpAngle(this.AxisFront.transform.localEulerAngles.x, targetEuler.x, 4f * Time.deltaTime);
            euler1.x = euler0.x;
            euler2.x = euler0.x;
            euler3.x = euler0.x;

            this.AxisFront.rectTransform.localEulerAngles = euler0;
            this.AxisBack.rectTransform.localEulerAngles = euler1;
            this.AxisLeft.rectTransform.localEulerAngles = euler2;
            this.AxisRight.rectTransform.localEulerAngles = euler3;

            Vector3 cameraForward = this.CameraController.transform.forward;

            // A label shows when the camera looks toward its direction, which puts it on the near
            // side. Looking straight down makes all four dot products 0, so all four labels show.
            this.AxisFront.enabled = Vector3.Dot(Vector3.forward, cameraForward) >= 0f;
            this.AxisBack.enabled = Vector3.Dot(-Vector3.forward, cameraForward) >= 0f;
            this.AxisLeft.enabled = Vector3.Dot(Vector3.left, cameraForward) >= 0f;
            this.AxisRight.enabled = Vector3.Dot(Vector3.right, cameraForward) >= 0f;
        }
    }

    protected void OnButtonClick(Button sender)
    {
        // Clicks are dropped while the panel is hidden or mid-fade, or when the UI is not in the
        // Ingame state.
        if(Interactable && this.UI.State == UIController.States.Ingame)
        {
            if(sender == ButtonUndo)
            {
                this.UI.CurrentController.Undo();
            }
            else if(sender == this.ViewTop.AssignedButton)
            {
                this.CameraController.SetPerspective(GameController.Perspective.Top);
            }
            else if(sender == this.ViewLateral.AssignedButton)
            {
                // The lateral button selects the Right perspective.
                this.CameraController.SetPerspective(GameController.Perspective.Right);
            }
            else if(sender == this.ViewFront.AssignedButton)
            {
                this.CameraController.SetPerspective(GameController.Perspective.Front);
            }
        }
    }

    protected void GameStateChangedEvent(GameController controller, GameController.GameEvent e)
    {
        switch(e)
        {
            case GameController.GameEvent.LevelChanged:
                // A new level resets the timer text to zero, shows the timer only for time-limited
                // levels and rebuilds the view tiles; other events leave the panel alone.
                Timer.text = MathExt.TimeToStringShort(0f);
                this.Timer.gameObject.SetActive(UI.CurrentController.IsTimeLimited);
                this.Invalidate();
                break;
            
            case GameController.GameEvent.TimeElapsed:
                Timer.text = Localization.TimeExpired.ToUpper();
                break;
            
            case GameController.GameEvent.LevelSolved:
                Timer.text = MathExt.TimeToStringShort(0f);
                break;
        }
    }

    protected void GameControllerChangedEvent(GameController controller)
    {
        // Subscribes to the controller held by UI at call time rather than to the argument.
        this.UI.CurrentController.OnViewChanged += ViewChangedEvent;
        this.UI.CurrentController.OnGameStateChanged += GameStateChangedEvent;
    }

    protected void ViewChangedEvent(GameController controller)
    {
        // Any view change rebuilds all three tiles and the counter.
        this.Invalidate();
    }
}
