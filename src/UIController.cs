/*
 * Drives the game's menu state machine. Setting State hides the narrator, adjusts the camera and
 * clears menus at once. A coroutine then waits one second before ChangeState shows the menu for
 * the new state and raises OnStateChangedEvent; during that wait StateFullyChanged is false and
 * further assignments are dropped. LoadLevel and LoadTutorial attach game controllers to
 * Playground on demand and wire them to this UI. The controllers report level changes, elapsed
 * time and solved levels back through GameStateChangedEvent, which moves the state and updates
 * scores and achievements. The Back button and GoBack follow the fixed _routes map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Seconds between the immediate part of a state change in the State setter and the delayed
    /// part in ChangeState.
    /// </summary>
    private const float DefaultStateTransferTime = 1.0f;

    #region Public fields
    /// <summary>
    /// "Back" button that duplicates the behaviour of Android "Back" button.
    /// </summary>
    public Button ButtonBack;
    /// <summary>
    /// Reference to the ingame menu.
    /// </summary>
    public UIIngame IngameMenu;
    /// <summary>
    /// Reference to the main menu.
    /// </summary>
    public UIMainMenu MainMenu;
    /// <summary>
    /// Reference to the level selector.
    /// </summary>
    public UILevelSelector LevelSelector;
    /// <summary>
    /// Reference to the rating menu.
    /// </summary>
    public UIRating RatingMenu;
    /// <summary>
    /// Reference to the credits menu.
    /// </summary>
    public UICredits CreditsMenu;
    /// <summary>
    /// Reference to the narrator.
    /// </summary>
    public UINarrator Narrator;
    /// <summary>
    /// Reference to the TweetShot instance.
    /// </summary>
    public TweetShot TweetShot;
    /// <summary>
    /// Where the game controllers are added.
    /// </summary>
    public GameObject Playground;
    /// <summary>
    /// The default camera controller.
    /// </summary>
    public CameraController CameraController;
    /// <summary>
    /// Script handling the color theme.
    /// </summary>
    public ColorProvider ColorProvider;
    /// <summary>
    /// Levels open in the level editor instead of the game.
    /// </summary>
    public bool EditorMode;
    #endregion

    #region Private fields
    /// <summary>
    /// Every menu that Show may toggle, filled once in Awake; a menu missing from this list is
    /// never shown or hidden by Show.
    /// </summary>
    private readonly List<BaseMenu> _subMenus = new List<BaseMenu>();
    /// <summary>
    /// Back-navigation map from a state to its parent. States that are not keys (None, MainMenu,
    /// LevelEnded) have no way back, so the Back button is disabled there and GoBack does nothing.
    /// </summary>
    private readonly Dictionary<States, States> _routes = new Dictionary<States, States> {
        { States.CreditsMenu, States.MainMenu },
        { States.LevelSelector, States.MainMenu },
        { States.Ingame, States.LevelSelector },
        { States.IngameNarration, States.LevelSelector },
    };

    /// <summary>
    /// Starts as States.None, the enum default, until Start assigns MainMenu.
    /// </summary>
    private States _state;
    #endregion

    #region Properties
    /// <summary>
    /// Reference to the active game controller.
    /// </summary>
    public GameController CurrentController { get; protected set; }

    /// <summary>
    /// Gets or sets the current UI state.
    /// </summary>
    public States State
    {
        get { return _state; }
        set
        {
            // An assignment made while a previous transition is still waiting, or one that repeats
            // the current state, is ignored without any effect. For example, a level restart while
            // already Ingame leaves the state and menus untouched.
            if (StateFullyChanged && _state != value)
            {
                Narrator.Hide();

                // This switch looks at the state being left, before _state is overwritten.
                switch (_state)
                {
                    case States.Ingame:
                    case States.IngameNarration:
                        if (value == UIController.States.LevelSelector)
                        {
                            CameraController.SetPerspective(GameController.Perspective.Bird);
                        }
                        break;
                }

                var oldState = _state;
                _state = value;

                // This switch looks at the new state and does only the immediate part; ChangeState
                // shows the final menu after the delay.
                switch (_state)
                {
                    case States.Ingame:
                    case States.IngameNarration:
                        {
                            CameraController.SetPerspective(GameController.Perspective.Bird);
                            // Moving between Ingame and IngameNarration keeps the in-game menu
                            // visible through the delay; entering from any other state first hides
                            // every menu.
                            if (oldState == States.Ingame || oldState == States.IngameNarration)
                            {
                                Show(IngameMenu);
                            }
                            else
                            {
                                Show();
                            }
                        }
                        break;

                    case States.LevelEnded:
                        {
                            // LevelEnded calls no Show, so whatever menus are visible stay up
                            // until ChangeState swaps in the rating menu. Only the camera's pitch
                            // is pulled to the bird view, while the other angles are kept.
                            var euler = CameraController.TargetEuler;
                            euler.x = CameraController.BirdEuler.x;
                            CameraController.TargetEuler = euler;
                        }
                        break;

                    default:
                        Show();
                        break;
                }

                // The back button is updated right away from the new state, so it fades before the
                // delayed menu switch.
                EnableBackButton(_routes.ContainsKey(_state));
                RaiseBeforeStateChanged();
                // The before-event fires with the new state already stored, so handlers read the
                // target state, not the old one.
                StartCoroutine(PostponseStateChange(DefaultStateTransferTime));
            }
        }
    }

    /// <summary>
    /// Handler of the social services
    /// </summary>
    public SocialWrapper Social { get; protected set; }

    /// <summary>
    /// Indicates whether the user may interact with the UI.
    /// </summary>
    public bool Interactable { get { return !Narrator.MessageBox.Visible; } }

    /// <summary>
    /// Indicates whether the UI State has fully been changed (false while UI is transitioning).
    /// </summary>
    public bool StateFullyChanged { get; protected set; }
    #endregion

    #region Events
    /// <summary>
    /// Delegate for OnGameControllerChanged
    /// </summary>
    public delegate void GameControllerChanged(GameController controller);

    /// <summary>
    /// Event raised, after game controller was set.
    /// </summary>
    public event GameControllerChanged OnGameControllerChangedEvent;


    /// <summary>
    /// Delegate for OnStateChanged
    /// </summary>
    public delegate void UIStateChanged(UIController controller, States state);

    /// <summary>
    /// Event raised, after state has changed.
    /// </summary>
    public event UIStateChanged OnStateChangedEvent;
    /// <summary>
    /// Event raised, before state has changed.
    /// </summary>
    public event UIStateChanged OnBeforeStateChangedEvent;
    #endregion

    #region Enumerations
    /// <summary>
    /// Represents all possible states of the UI state machine.
    /// </summary>
    public enum States
    {
        None,
        MainMenu,
        CreditsMenu,
        LevelSelector,
        Ingame,
        LevelEnded,
        IngameNarration
    }
    #endregion

    /// <summary>
    /// Disabling the Button component stops clicks. The label is faded rather than deactivated,
    /// over Global.UITransitionTime, with the fade ignoring time scale.
    /// </summary>
    private void EnableBackButton(bool enable)
    {
        ButtonBack.enabled = enable;

        if (enable)
            ButtonBack.GetComponentInChildren<Text>().CrossFadeAlpha(1, Global.UITransitionTime, true);
        else
            ButtonBack.GetComponentInChildren<Text>().CrossFadeAlpha(0, Global.UITransitionTime, true);
    }

    /// <summary>
    /// Second half of a transition, run by PostponseStateChange after the delay. It shows the menu
    /// matching the state, releases the StateFullyChanged lock and notifies listeners.
    /// </summary>
    private void ChangeState(States state)
    {
        switch (state)
        {
            case States.MainMenu:
                Show(MainMenu);
                CameraController.SidewardPerspective();
                break;

            case States.LevelSelector:
                Show(LevelSelector);
                CameraController.SidewardPerspective();

                // The prompt appears only when PlayCount is a positive multiple of
                // Global.RatingPromptRaise and the app has not been rated. With a raise value of
                // 5, counts 5, 10, 15 qualify, but 0 and 7 do not.
                if (Preferences.PlayCount >= Global.RatingPromptRaise && Preferences.PlayCount % Global.RatingPromptRaise == 0 && (Preferences.Flags & Preferences.PreferenceFlags.RatedApp) == 0)
                {
                    // Bumping the count moves it off the multiple, so reopening the level selector
                    // does not ask again until the next multiple is reached.
                    Preferences.PlayCount++;

                    Narrator.Ask(Localization.Common.RatePrompt,
                                new string[] { Localization.Common.RateIt, Localization.Common.NotYet },
                                (result) =>
                                {
                                    AnalyticsEvent.SendPromptAnswered(CurrentController, "RatingPrompt", result);

                                    // Only Yes sets RatedApp and stops future prompts; any other
                                    // answer leaves the flag clear, so the prompt returns later.
                                    if (result == MessageBox.DialogResult.Yes)
                                    {
                                        Preferences.Flags |= Preferences.PreferenceFlags.RatedApp;
                                        Application.OpenURL(Localization.Common.AppStoreLink);
                                    }

                                    Narrator.Hide();
                                });
                }
                break;

            case States.CreditsMenu:
                Show(CreditsMenu);
                CameraController.SidewardPerspective();
                break;

            case States.Ingame:
            case States.IngameNarration:
                Show(IngameMenu);
                break;

            case States.LevelEnded:
                Show(RatingMenu);
                break;

            default:
                Show();
                break;
        }

        EnableBackButton(_routes.ContainsKey(_state));

        // Clearing the lock before raising the event lets handlers of OnStateChangedEvent assign
        // State again.
        StateFullyChanged = true;
        RaiseStateChanged();
    }

    /// <summary>
    /// Opens the previous state.
    /// </summary>
    public void GoBack()
    {
        if (_routes.ContainsKey(State))
        {
            // This goes through the State setter, so it is ignored while a transition is still
            // pending.
            State = _routes[State];
        }
    }

    /// <summary>
    /// Each registered menu is shown if it appears in items and hidden otherwise, so calling with
    /// no arguments hides them all.
    /// </summary>
    private void Show(params BaseMenu[] items)
    {
        foreach (var item in _subMenus)
        {
            var show = System.Array.IndexOf(items, item) > -1;

            if (show)
            {
                item.Show();
            }
            else
            {
                item.Hide();
            }
        }
    }

    /// <summary>
    /// The old controller component is destroyed immediately so only one controller lives on
    /// Playground. The new one receives this UI, the camera and the color provider, and its game
    /// events are subscribed before listeners hear of it. The controller must not be null.
    /// </summary>
    private void RaiseGameControllerChanged(GameController controller)
    {
        if (CurrentController != null)
        {
            DestroyImmediate(CurrentController);
        }

        CurrentController = controller;
        CurrentController.UI = this;
        CurrentController.CameraController = CameraController;
        CurrentController.ColorProvider = ColorProvider;
        CurrentController.OnGameStateChanged += GameStateChangedEvent;

        if (OnGameControllerChangedEvent != null)
        {
            OnGameControllerChangedEvent(controller);
        }
    }

    private void RaiseStateChanged()
    {
        if (OnStateChangedEvent != null)
        {
            OnStateChangedEvent(this, State);
        }
    }

    private void RaiseBeforeStateChanged()
    {
        if (OnBeforeStateChangedEvent != null)
        {
            OnBeforeStateChangedEvent(this, State);
        }
    }

    /// <summary>
    /// Loads the specified level.
    /// </summary>
    /// <param name="setIdx">The set index.</param>
    /// <param name="levelIdx">The level index.</param>
    public void LoadLevel(int setIdx, int levelIdx)
    {
        // An existing controller is reused only when its exact type is IngameController, or
        // EditorController in editor mode. Any other type, including a tutorial controller, is replaced.
        var controllerType = EditorMode ? typeof(EditorController) : typeof(IngameController);
        if (CurrentController == null || CurrentController.GetType() != controllerType)
        {
            RaiseGameControllerChanged((GameController)Playground.AddComponent(controllerType));
        }

        // The indices are stored before loading, so RestartLevel and LoadNextLevel can later find
        // the current level.
        Game.CurrentSetIndex = setIdx;
        Game.CurrentLevelIndex = levelIdx;

        // The level object is looked up in Game.Levels by the set stored in
        // Preferences.SelectedSet, at position levelIdx.
        CurrentController.LoadLevel(Game.Levels[Preferences.SelectedSet][levelIdx]);
    }

    /// <summary>
    /// Loads the tutorial.
    /// </summary>
    public void LoadTutorial()
    {
        if (CurrentController == null || CurrentController.GetType() != typeof(TutorialController))
        {
            RaiseGameControllerChanged(Playground.AddComponent<TutorialController>());
        }

        // A level index of -1 marks that no numbered level is active while the tutorial runs, and
        // the tutorial controller is given no level object.
        Game.CurrentLevelIndex = -1;
        Preferences.Flags |= Preferences.PreferenceFlags.PlayedTutorial;

        CurrentController.LoadLevel(null);
    }

    /// <summary>
    /// Restarts the current level.
    /// </summary>
    public void RestartLevel()
    {
        // Reloads from the stored indices without changing State. The new level is loaded in
        // place, because assigning Ingame while already Ingame is ignored.
        CurrentController.LoadLevel(Game.Levels[Preferences.SelectedSet][Game.CurrentLevelIndex]);
    }

    /// <summary>
    /// Returns to the level selector.
    /// </summary>
    public void ReturnToLevelSelector()
    {
        this.State = States.LevelSelector;
    }

    /// <summary>
    /// Loads the next level and returns back to the level selector if the next one is not available.
    /// </summary>
    public void LoadNextLevel()
    {
        // On the last level of the set the player returns to the selector. For example, with 12
        // levels, index 11 leads back, while index 10 loads index 11.
        if (Game.CurrentLevelIndex == Game.Levels[Preferences.SelectedSet].Count - 1)
        {
            State = States.LevelSelector;
        }
        else
        {
            LoadLevel(Preferences.SelectedSet, Game.CurrentLevelIndex + 1);
        }
    }

    #region Coroutines
    /// <summary>
    /// Sets the lock before yielding, so the State setter rejects changes for the whole delay.
    /// After the wait it applies whatever State holds at that moment.
    /// </summary>
    IEnumerator PostponseStateChange(float delay)
    {
        StateFullyChanged = false;

        yield return new WaitForSeconds(delay);
        ChangeState(State);
    }
    #endregion

    /// <summary>
    /// Only set ids 0, 1 and 2 map to achievement and leaderboard identifiers; any other id reports
    /// nothing.
    /// </summary>
    private void ReportProgress(int setID)
    {
        // report unlock of set
        if (Game.IsLevelUnlocked(setID, Game.Levels[setID].Count - 1))
        {
            // The set counts as unlocked once its last level is unlocked.
            switch (setID)
            {
                case 0:
                    Social.ReportProgress("ACHIEVEMENT_ID_SET1_UNLOCKED");
                    break;
                case 1:
                    Social.ReportProgress("ACHIEVEMENT_ID_SET2_UNLOCKED");
                    break;
                case 2:
                    Social.ReportProgress("ACHIEVEMENT_ID_SET3_UNLOCKED");
                    break;
            }
        }

        // report level rating
        if (Game.Ratings[setID].OverallRating == Game.Levels[setID].Count * 3) // if full-rating
        {
            switch (setID)
            {
                case 0:
                    Social.ReportProgress("ACHIEVEMENT_ID_SET1_FULL_RATING");
                    break;
                case 1:
                    Social.ReportProgress("ACHIEVEMENT_ID_SET2_FULL_RATING");
                    break;
                case 2:
                    Social.ReportProgress("ACHIEVEMENT_ID_SET3_FULL_RATING");
                    break;
            }
        }

        // report leaderboard score
        switch (setID)
        {
            // The leaderboard score is sent on every call, whether or not an achievement was
            // reported.
            case 0:
                Social.ReportScore("LEADERBOARD_ID_SET1", Game.Ratings[setID].OverallScore);
                break;
            case 1:
                Social.ReportScore("LEADERBOARD_ID_SET2", Game.Ratings[setID].OverallScore);
                break;
            case 2:
                Social.ReportScore("LEADERBOARD_ID_SET3", Game.Ratings[setID].OverallScore);
                break;
        }
    }

    #region Unity event handlers
    protected void Awake()
    {
        // Set to true so the first State assignment in Start is accepted.
        StateFullyChanged = true;
        // Each menu gets this controller, binds its events and is activated, before Start
        // localizes it.
        _subMenus.AddRange(new BaseMenu[] { MainMenu, LevelSelector, IngameMenu, CreditsMenu, RatingMenu, Narrator });

        foreach (var item in _subMenus)
        {
            item.UI = this;
            item.BindEvents();
            item.gameObject.SetActive(true);
        }

        ButtonBack.gameObject.SetActive(true);
        ButtonBack.onClick.AddListener(() => { OnButtonBack(ButtonBack); });
        // The back label starts invisible because the initial states have no back route.
        ButtonBack.GetComponentInChildren<Text>().canvasRenderer.SetAlpha(0);
    }

    protected void Start()
    {
        Social = new SocialWrapper();
        // Social must exist before any level is solved, because ReportProgress calls it.
        Social.Authenticate();

        foreach (var item in _subMenus)
        {
            item.Localize();
            item.gameObject.SetActive(false);
        }

        // Starting from None, the default branch hides all menus, and after the delay ChangeState
        // shows the main menu.
        State = States.MainMenu;
    }
    #endregion

    #region UI event handlers
    protected void OnButtonBack(Button sender)
    {
        // Back is ignored while the narrator's message box is open, so it cannot close a dialog or
        // stack a second one.
        if (Interactable)
        {
            // Outside Ingame, GoBack follows _routes. IngameNarration returns to the level
            // selector, while LevelEnded and MainMenu have no route and nothing happens.
            if (_state != States.Ingame)
            {
                GoBack();
            }
            else if(CurrentController is IngameController)
            {
                if (!Narrator.MessageBox.Visible)
                {
                    // Yes leaves for the level selector, the third option restarts the level and
                    // resets the camera to the bird view, and No only closes the dialog.
                    Narrator.Ask(Localization.Common.ClosePrompt,
                                new string[] { Localization.Common.Yes, Localization.Common.No, Localization.Common.Restart },
                                (result) =>
                                {
                                    if (result == MessageBox.DialogResult.Yes)
                                    {
                                        AnalyticsEvent.SendLevelAborted(CurrentController);
                                        GoBack();
                                    }
                                    else if (result == MessageBox.DialogResult.ThirdOption)
                                    {
                                        AnalyticsEvent.SendLevelRestarted(CurrentController);
                                        RestartLevel();
                                        CameraController.SetPerspective(GameController.Perspective.Bird);
                                    }

                                    Narrator.Hide();
                                });
                }
            }
            else
            {
                // Other controllers in Ingame, such as the editor, leave without asking. A
                // tutorial additionally reports the abort to analytics.
                if(CurrentController is TutorialController)
                {
                    AnalyticsEvent.SendTutorialAborted((TutorialController)CurrentController);
                }

                GoBack();
            }
        }
    }
    #endregion

    #region Game event handlers
    protected void GameStateChangedEvent(GameController controller, GameController.GameEvent e)
    {
        switch (e)
        {
            case GameController.GameEvent.LevelChanged:
                // Tutorials run in IngameNarration. Regular levels store their set as the selected
                // one and persist it before switching to Ingame.
                if (CurrentController is TutorialController)
                {
                    State = States.IngameNarration;
                }
                else
                {
                    Preferences.SelectedSet = CurrentController.CurrentLevel.Set;
                    Preferences.SavePreferences();
                    State = States.Ingame;
                }
                break;

            case GameController.GameEvent.TimeElapsed:
                Game.HandleControllerState(controller);
                break;

            // Results are handled and reported before the state moves, so the rating menu shown
            // after the delay can read the updated data.
            case GameController.GameEvent.LevelSolved:
                Game.HandleControllerState(controller);
                ReportProgress(controller.CurrentLevel.Set);
                State = States.LevelEnded;
                break;
        }
    }

    #endregion
}
