using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI controller responsible for main menu. <see cref="UICredits"/> and <see cref="UILevelSelector"/> are sibling controllers.
/// </summary>
public class UIMainMenu : BaseMenu
{
    /// <summary>
    /// A reference to the <see cref="RectTransform"/> of the cube which is central part of this menu.
    /// </summary>
    public RectTransform CubeContainer;

    /// <summary>
    /// A referene to the <see cref="Image"/> element which takes place over cube image to create coli bleeding effect
    /// </summary>
    public Image CubeShine;

    /// <summary>
    /// A reference to <see cref="Image"/> element which represents cube image.
    /// </summary>
    public Image CubeImage;

    /// <summary>
    /// A reference to <see cref="Button"/> element which holds cube action and callback.
    /// </summary>
    public Button ButtonCube;

    /// <summary>
    /// A referecnce to <see cref="Button"/> element which holds "Credits" action and callback.
    /// </summary>
    public Button ButtonCredits;

    /// <summary>
    /// A reference to <see cref="Button"/> element which represents game center call.
    /// </summary>
    public Button ButtonGameCenter;

    /// <summary>
    /// A reference to <see cref="Text"/> element inside <see cref="ButtonCredits"/> object:Credits button
    /// </summary>
    public Text LabelCredits;

    /// <summary>
    /// Cached value of <see cref="RectTransform.anchoredPosition"/> for <see cref="CubeContainer"/>.
    /// </summary>
    private Vector3 _cubeOriginPosition;

    /// <summary>
    /// The Scale transition flag for <see cref="BaseMenu"/>
    /// </summary>
    protected override TransitionFlag Flags
    {
        get { return TransitionFlag.Scale; }
    }

    /// <summary>
    /// Public method for showing <see cref="UIMainMenu"/> menu.
    /// </summary>
    public override void Show()
    {
        base.Show();
        if (!IsVisible)
        {
            IsVisible = true;
        }
    }

    /// <summary>
    /// Public method for hiding <see cref="UIMainMenu"/> menu.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        if (IsVisible)
        {
            IsVisible = false;
        }
    }

    /// <summary>
    /// Localizes all <see cref="Text"/> elements found in <b>MainMenu</b> hierarchy.
    /// </summary>
    public override void Localize()
    {
        base.Localize();

        LabelCredits.text = Localization.Credits.ToUpper();
    }

    /// <summary>
    /// Binds all <see cref="Button"/> events found in <b>MainMenu</b> hierarchy.
    /// </summary>
    public override void BindEvents()
    {
        base.BindEvents();

        ButtonCube.onClick.AddListener(() => OnButtonClick(ButtonCube));
        ButtonCredits.onClick.AddListener(() => OnButtonClick(ButtonCredits));
        ButtonGameCenter.onClick.AddListener(() => OnButtonClick(ButtonGameCenter));
    }

    /// <summary>
    /// Update callback of current UI transition, which will call custom scripted transitions exclusively
    /// </summary>
    protected override void UpdateTransition(float value)
    {
        base.UpdateTransition(value);

        Vector3 controlVector = new Vector3(0, Screen.height, 0);
        Vector3 origin = Vector3.zero;
        // The cube flies along a curve from origin through a control point one screen height up to
        // its saved place, scaled in from 0 to 1 as it goes.
        CubeContainer.anchoredPosition = MathExt.CalculateBezierPoint(controlVector, origin, _cubeOriginPosition, value);
        CubeContainer.localScale = Vector3.one * value;

        // The shine appears only in the last 40 percent of the transition; for example value 0.8
        // gives (0.2 / 0.4) squared = 0.25, and value 1 gives 1.
        float shineValue = Mathf.Max((value - 0.6f), 0) / 0.4f;
        shineValue *= shineValue;
        CubeShine.rectTransform.localScale = Vector3.one * shineValue;
        CubeShine.canvasRenderer.SetAlpha(shineValue);
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    protected void Awake()
    {
        base.Awake();

        // The resting position is cached in Awake, before any transition moves the cube.
        _cubeOriginPosition = CubeContainer.anchoredPosition;
    }

    /// <summary>
    /// An event handler for all buttons and text items.
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    protected void OnButtonClick(Button sender)
    {
        if (Interactable)
        {
            if (sender == ButtonCube)
            {
                // The tutorial stands in for the level selector until the tutorial flag is set.
                if ((Preferences.Flags & Preferences.PreferenceFlags.PlayedTutorial) != 0)
                {
                    UI.State = UIController.States.LevelSelector;
                }
                else
                {
                    UI.LoadTutorial();
                }
            }
            else if (sender == ButtonCredits)
            {
                UI.State = UIController.States.CreditsMenu;
            }
            else if (sender == ButtonGameCenter)
            {
                UI.Social.ShowAchievements();
            }
        }
    }
}
