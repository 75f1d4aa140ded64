using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI controller responsible for level selecting. <see cref="UICredits"/> and <see cref="UIMainMenu"/> are sibling controllers.
/// </summary>
public class UILevelSelector : BaseMenu
{
    /// <summary>
    /// The maximum count of matrix columns
    /// </summary>
    private const int ColumnCount = 3;

    /// <summary>
    /// The maximum count of matrix rows
    /// </summary>
    private const int RowCount = 5;

    /// <summary>
    /// A reference to a instantiable prefab of <see cref="LevelItem"/>.
    /// </summary>
    public GameObject LevelItem;

    /// <summary>
    /// A reference to the <see cref="Text"/> element inside the top bar.
    /// </summary>
    public Text LabelSet;

    /// <summary>
    /// A reference to the <see cref="Button"/> element inside the left side of top bar.
    /// </summary>
    public Button ButtonPrevious;

    /// <summary>
    /// A reference to the <see cref="Button"/> element inside the right side of top bar.
    /// </summary>
    public Button ButtonNext;

    /// <summary>
    /// A reference to the <see cref="Button"/> element inside the middle of top bar.
    /// </summary>
    public Button ButtonTutorial;

    /// <summary>
    /// A reference to the <see cref="Text"/> element inside the <see cref="ButtonTutorial"/>.
    /// </summary>
    public Text LabelTutorial;

    /// <summary>
    /// A reference to <see cref="RectTransform"/> which holds all <see cref="LevelItem"/> instances as children.
    /// </summary>
    public RectTransform GridContainer;

    /// <summary>
    /// A reference to <see cref="GridLayoutGroup"/> that holds layout configuration for the <see cref="GridContainer"/>.
    /// </summary>
    public GridLayoutGroup Grid;

    /// <summary>
    /// All instantiated <see cref="LevelItem"/> controllers to prevent searching in <see cref="GridContainer"/> each time.
    /// </summary>
    private LevelItem[] _items;

    /// <summary>
    /// A reference to selected <see cref="LevelItem"/> which will play selection animation on disappearing.
    /// </summary>
    private LevelItem _selectedItem;
    
    /// <summary>
    /// A reference to actual level set.
    /// </summary>
    private readonly List<Level> _levelSet = new List<Level>();

    /// <summary>
    /// An optimization to avoiding enabling/disabling <see cref="LevelItem"/> unnecessary.
    /// </summary>
    private readonly HashSet<LevelItem> _visibleItems = new HashSet<LevelItem>();

    /// <summary>
    /// The transition time of fade animations
    /// </summary>
    protected override float TransitionTime
    {
        get { return 0.3f; }
    }

    /// <summary>
    /// Public method for showing <see cref="UILevelSelector"/> menu.
    /// </summary>
    public override void Show()
    {
        // base.Show runs before the IsVisible check, so a repeated call still reaches the base
        // transition but reloads the set and resizes the grid only once per appearance.
        base.Show();
        if (!IsVisible)
        {
            IsVisible = true;
            // The set must be loaded before any click reaches an item, since LoadSet assigns each
            // item its set and level index.
            LoadSet();
            CalculateCellSize();
        }
    }

    /// <summary>
    /// Public method for hiding <see cref="UILevelSelector"/> menu.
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
    /// Localizes all <see cref="Text"/> elements found in <b>LevelSelector</b> hierarchy.
    /// </summary>
    public override void Localize()
    {
        base.Localize();

        LabelTutorial.text = Localization.Tutorial.TutorialLevel.ToUpper();
    }

    /// <summary>
    /// Binds all <see cref="Button"/> events found in <b>LevelSelector</b> hierarchy.
    /// </summary>
    public override void BindEvents()
    {
        base.BindEvents();

        ButtonNext.onClick.AddListener(() => OnButtonClick(ButtonNext));
        ButtonPrevious.onClick.AddListener(() => OnButtonClick(ButtonPrevious));
        ButtonTutorial.onClick.AddListener(() => OnButtonClick(ButtonTutorial));
    }

    /// <summary>
    /// Loads and displays current level set.
    /// </summary>
    private void LoadSet()
    {
        LabelSet.text = Localization.SetNames[Preferences.SelectedSet].ToUpper();

        // The list is cleared before refilling so a shorter set never keeps levels left over from
        // the previous one.
        _levelSet.Clear();
        _levelSet.AddRange(Game.Levels[Preferences.SelectedSet]);
        // Clearing the selection keeps the fade-out zoom in UpdateTransition from growing an item
        // picked in an earlier set.
        _selectedItem = null;

        // Only the fixed pool of items made in Awake is used; levels past the pool length get no
        // item.
        for (int i = 0; i < _items.Length; i++)
        {
            if (i < _levelSet.Count)
            {
                _items[i].SetIndex = Preferences.SelectedSet;
                _items[i].LevelIndex = i;
                _items[i].Label.text = (i + 1).ToString();
                _items[i].IsUnlocked = Game.IsLevelUnlocked(Preferences.SelectedSet, i);
                // Ratings can hold fewer sets, or fewer levels in a set, than Levels, so both
                // bounds are checked before indexing; a locked level always shows Unrated.
                if (_items[i].IsUnlocked && Preferences.SelectedSet < Game.Ratings.Count && i < Game.Ratings[Preferences.SelectedSet].Count)
                {
                    _items[i].ItemRating = Game.Ratings[Preferences.SelectedSet][i].Rate;
                }
                else
                {
                    _items[i].ItemRating = GameController.Rating.Unrated;
                }

                _items[i].enabled = true;

                // The scale is reset because the item last selected may still be enlarged by the
                // fade-out animation.
                _items[i].RectTrans.localScale = Vector3.one;
                _visibleItems.Add(_items[i]);
            }
            else if (_visibleItems.Contains(_items[i]))
            {
                _items[i].IsUnlocked = false;
                _items[i].enabled = false;
                _visibleItems.Remove(_items[i]);
            }
        }
    }

    /// <summary>
    /// Creates all needed <see cref="LevelItem"/> prefabs based on <see cref="LevelItem"/> prefab and <b>Grid.constraintCount * RowCount</b>.
    /// </summary>
    private void InstantiateItems()
    {
        // The pool size comes from the grid's column constraint, not ColumnCount; for example 3
        // columns give 3 * 5 = 15 items.
        int itemCount = Grid.constraintCount * RowCount;

        _items = new LevelItem[itemCount];

        for (int i = 0; i < itemCount; i++)
        {
            GameObject goItem = Instantiate(LevelItem);
            // Passing false keeps the prefab's local layout values instead of its world position,
            // so the grid can place it.
            goItem.GetComponent<RectTransform>().SetParent(GridContainer, false);

            LevelItem item = goItem.GetComponent<LevelItem>();
            // The lambda captures the local item, not the loop index, so each button reports its
            // own item.
            item.ItemButton.onClick.AddListener(() => OnButtonClick(item));
            item.IsUnlocked = false;
            item.enabled = false;
            _items[i] = item;
        }
    }

    /// <summary>
    /// Async methods, postpones set loading.
    /// </summary>
    /// <param name="delay">Postpone value in second(s).</param>
    private IEnumerator PostponeLoadSet(float delay)
    {
        // Hide starts the fade-out and the set is swapped only after the delay, so the old levels
        // are never replaced while still visible.
        Hide();
        yield return new WaitForSeconds(delay);
        LoadSet();
        Show();
    }

    /// <summary>
    /// Update callback of current UI transition, which will call custom scripted transitions exclusively
    /// </summary>
    protected override void UpdateTransition(float value)
    {
        base.UpdateTransition(value);

        // _items can be null if a transition runs before Awake has made the pool.
        if (_items != null && (_flags & UpdateFlags.FadeOut) != 0)
        {
            for (int i = 0; i < _items.Length; i++)
            {
                var item = _items[i];
                if (item == _selectedItem)
                {
                    // The selected item grows as the fade goes out; for example value 0.5 gives a
                    // scale of 1 + 0.5 * 2 = 2, and value 0 gives 3.
                    item.RectTrans.localScale = Vector3.one * (1f + (1f - value) * 2f);
                }
            }
        }
    }

    /// <summary>
    /// Updates the cell size of level matrix based on current level set.
    /// </summary>
    private void CalculateCellSize()
    {
        var rt = Grid.GetComponent<RectTransform>();
        float containerHeight = rt.rect.height;

        var cellSize = Grid.cellSize;
        // The cell height is the container height split over five rows, clamped to 40..200 and
        // floored; for example a 730 high container gives 146, and 1200 gives 200.
        cellSize.y = Mathf.Floor(Mathf.Clamp(containerHeight / RowCount, 40, 200));
        // The cell is kept square by copying the height into the width.
        cellSize.x = cellSize.y;
        Grid.cellSize = cellSize;
    }

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    protected void Awake()
    {
        base.Awake();

        InstantiateItems();
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    protected void Update()
    {
        base.Update();

        // The size is recomputed only every fifth frame, which still follows container height
        // changes such as a screen rotation.
        if (Time.frameCount % 5 == 0)
        {
            CalculateCellSize();
        }
    }

    /// <summary>
    /// An event handler for all buttons and level items.
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    protected void OnButtonClick(UnityEngine.Object sender)
    {
        // Clicks are ignored while a transition runs or while the narrator covers the screen, so
        // the unlock message can't stack.
        if (Interactable && !UI.Narrator.IsVisible)
        {
            if (sender is LevelItem)
            {
                LevelItem item = (LevelItem)sender;
                if (item.IsUnlocked)
                {
                    // All items are disabled so no second level can be started while the first one
                    // loads.
                    foreach (LevelItem levelItem in _items)
                    {
                        levelItem.enabled = false;
                    }

                    _selectedItem = item;
                    UI.LoadLevel(Preferences.SelectedSet, item.LevelIndex);
                }
                else
                {
                    // A set with no rating entry counts as 0 earned toward unlocking.
                    int value = Preferences.SelectedSet < Game.Ratings.Count ? Game.Ratings[Preferences.SelectedSet].OverallRating : 0;
                    int count = Game.CaculateUnlockCount(Preferences.SelectedSet, item.LevelIndex);

                    UI.Narrator.TellStory(delegate
                    {
                        UI.Narrator.Hide();
                    }, Localization.FormatUnlockMessage(count - value));
                }
            }
            else if (sender is Button)
            {
                if (sender == ButtonNext)
                {
                    // The set index wraps forward; for example with 4 sets, 3 becomes 0.
                    Preferences.SelectedSet = (Preferences.SelectedSet + 1) % Game.Levels.Count;
                    // The coroutine is started on UI rather than on this menu, so it keeps running
                    // while this menu hides.
                    UI.StartCoroutine(PostponeLoadSet(TransitionTime));
                }
                else if (sender == ButtonPrevious)
                {
                    // Adding Count before subtracting 1 keeps the value from going negative; for
                    // example with 4 sets, 0 becomes 3.
                    Preferences.SelectedSet = (Preferences.SelectedSet + Game.Levels.Count - 1) % Game.Levels.Count;
                    UI.StartCoroutine(PostponeLoadSet(TransitionTime));
                }
                else if (sender == ButtonTutorial)
                {
                    UI.LoadTutorial();
                }
            }
        }
    }
}
