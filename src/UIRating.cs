using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI controller responsible for rating. <see cref="UICredits"/> and <see cref="UIMainMenu"/> are sibling controllers.
/// </summary>
public class UIRating : BaseMenu
{
    /// <summary>
    /// Delay between every star transition in seconds.
    /// </summary>
    private const float StarTransitionDelay = 0.1f;

    /// <summary>
    /// A reference to <b>Next</b> button which goes to <see cref="UILevelSelector"/>.
    /// </summary>
    public Button ButtonNext;

    /// <summary>
    /// A reference to <b>Restart</b> button which reloads current level.
    /// </summary>
    public Button ButtonRestart;

    /// <summary>
    /// A reference to <b>Twitter</b> button which submits current score to Twitter.
    /// </summary>
    public Button TwitterButton;

    /// <summary>
    /// A reference to <see cref="Text"/> element above the rating stars.
    /// </summary>
    public Text LabelRating;

    /// <summary>
    /// A collection of all <see cref="RatingStar"/> instances.
    /// </summary>
    public RatingStar[] Stars;

    /// <summary>
    /// A reference to <see cref="GameController"/> instance.
    /// </summary>
    private GameController _controller;

    /// <summary>
    /// The displayed score value while transition to <b>Rating</b> menu.
    /// </summary>
    private float _displayScore;

    /// <summary>
    /// The default star position, to perform star transitions from.
    /// </summary>
    private Vector3[] _starDefaultPosition;

    /// <summary>
    /// The transition time of the <see cref="UIRating"/>.
    /// </summary>
    protected override float TransitionTime
    {
        get { return 0.8f; }
    }

    /// <summary>
    /// The Scale transition flag and late transition flag for <see cref="BaseMenu"/>
    /// </summary>
    protected override TransitionFlag Flags
    {
        get { return TransitionFlag.Scale | TransitionFlag.LateTransition; }
    }

    /// <summary>
    /// Public method for showing <see cref="UIRating"/> menu.
    /// </summary>
    public override void Show()
    {
        base.Show();
        if (!IsVisible)
        {
            IsVisible = true;

            // The play count rises only when the menu actually appears, not on a repeated call.
            Preferences.PlayCount++;

            _displayScore = _controller.Score;
            LabelRating.text = string.Empty;
            for (int i = 0; i < Stars.Length; i++)
            {
                Stars[i].DisableStar();
            }

            // The stars are nested: the second needs the first, and the third needs the second,
            // whatever other flags LastRating holds.
            if ((_controller.LastRating & GameController.Rating.Solved) != 0)
            {
                Stars[0].ActivateStar();

                if ((_controller.LastRating & GameController.Rating.SolvedOptimal) != 0)
                {
                    Stars[1].ActivateStar();

                    if ((_controller.LastRating & GameController.Rating.SolvedFast) != 0)
                    {
                        Stars[2].ActivateStar();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Public method for hiding <see cref="UIRating"/> menu.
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
    /// Localizes all <see cref="Text"/> elements found in <b>Rating</b> hierarchy.
    /// </summary>
    public override void Localize()
    {
        base.Localize();

        Stars[0].Label.text = Localization.Rating.Correct.ToUpper();
        Stars[1].Label.text = Localization.Rating.Optimal.ToUpper();
        Stars[2].Label.text = Localization.Rating.Quick.ToUpper();
    }

    /// <summary>
    /// Binds all <see cref="Button"/> events found in <b>Rating</b> hierarchy.
    /// </summary>
    public override void BindEvents()
    {
        base.BindEvents();

        ButtonNext.onClick.AddListener(() => OnButtonClick(ButtonNext));
        ButtonRestart.onClick.AddListener(() => OnButtonClick(ButtonRestart));
        TwitterButton.onClick.AddListener(() => OnButtonClick(TwitterButton));

        UI.OnGameControllerChangedEvent += GameControllerChanged;
    }

    /// <summary>
    /// Update callback of current UI transition, which will call custom scripted transitions exclusively
    /// </summary>
    protected override void UpdateTransition(float value)
    {
        base.UpdateTransition(value);

        Vector3 controlVector = new Vector3(0, Screen.height, 0);
        Vector3 origin = Vector3.zero;

        // For 3 stars, 1 - 0.1 * 3 = 0.7 is the span of each star's own animation, so the later
        // stars start 0.1 apart and all still finish within the transition.
        float starTransitionValue = 1f - StarTransitionDelay * Stars.Length;
        for (int i = 0; i < Stars.Length; i++)
        {
            // For example star 2 at value 0.5 gets max(0.5 - 0.2, 0) / 0.7, which is about 0.43,
            // clamped to 1 at the most.
            float starValue = Mathf.Min(Mathf.Max(value - (i * StarTransitionDelay), 0f) / starTransitionValue, 1f);
            
            Stars[i].UpdateStar(starValue);

            Stars[i].RectTrans.anchoredPosition = MathExt.CalculateBezierPoint(controlVector, origin, _starDefaultPosition[i], starValue);
            // Each star makes one full turn while it flies in.
            Stars[i].RectTrans.localEulerAngles = new Vector3(0, 0, 360f * starValue);
        }
    }

    protected override void UpdateLateTransition(float value)
    {
        base.UpdateLateTransition(value);

        // The level number is written with at least two digits, such as 01.
        string scoreText = string.Format(Localization.LevelNameFormat, Localization.SetNames[Preferences.SelectedSet], (Game.CurrentLevelIndex + 1).ToString("0#"));
        // The score counts up from 0 to the final value as the late transition advances.
        scoreText += "\n" + string.Format(Localization.ScoreFormat, Mathf.Floor(_displayScore * value).ToString("N0"));
        if (Game.IsRated(Preferences.SelectedSet, Game.CurrentLevelIndex))
        {
            scoreText += "\n" + string.Format(Localization.Highscore, Game.Ratings[Preferences.SelectedSet][Game.CurrentLevelIndex].Score.ToString("N0"));
        }
        LabelRating.text = scoreText.ToUpper();
        LabelRating.canvasRenderer.SetAlpha(value * value);
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    protected void Awake()
    {
        base.Awake();

        // Exactly three stars are assumed here and in Localize; their resting places are cached
        // before any transition moves them.
        _starDefaultPosition = new[]
        {
            (Vector3)Stars[0].RectTrans.anchoredPosition,
            (Vector3)Stars[1].RectTrans.anchoredPosition,
            (Vector3)Stars[2].RectTrans.anchoredPosition
        };
    }

    /// <summary>
    /// An event handler for all buttons and text items.
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    protected void OnButtonClick(Button sender)
    {
        // Buttons work only while the level has ended, so no clicks reach them during the
        // transition back out.
        if (UI.State == UIController.States.LevelEnded)
        {
            if (sender == ButtonNext)
            {
                UI.ReturnToLevelSelector();
            }
            else if (sender == ButtonRestart)
            {
                UI.RestartLevel();
            }
            else if (sender == TwitterButton)
            {
                UI.TweetShot.ComposeTweet();
            }
        }
    }

    /// <summary>
    /// The event handler of <see cref="UIController.OnGameControllerChangedEvent"/> event
    /// </summary>
    /// <param name="controller"></param>
    protected void GameControllerChanged(GameController controller)
    {
        _controller = controller;
    }
}
