/*
 * Scores a time-limited level by watching the front, left and top silhouettes of the cube matrix
 * instead of the cubes themselves. LoadLevel projects the target, marks each silhouette cell as
 * worth a reward or a penalty, and splits TargetScore over the filled cells. On each
 * ViewChangedEvent the current matrix is projected and compared with the Occupied flags recorded
 * last time; cells that changed earn or cost points before the base class handles the change.
 * RatingClosure then adds a bonus or a deduction based on how far the final cube count is from the
 * target count.
 */
using UnityEngine;

public class IngameController : GameController
{
    private enum ScoreTypes
    {
        Reward,
        RewardCubesSaved,
        Penalty,
        LowPenalty,
        WastePenalty
    }
    /// <summary>
    /// Bit flags kept for each silhouette cell, so a cell can hold several at once, such as
    /// Occupied with Correct after a target cell has been filled and rewarded.
    /// </summary>
    private enum State
    {
        None = 0,
        Occupied = 1,
        Reward = 2,
        Penalise = 4,
        Correct = 8,
    }
    /// <summary>
    /// Points for each cube below the target count in an optimal solution, and taken for each cube
    /// above it otherwise.
    /// </summary>
    private const int BonusCubeSaved = 50000;
    private const float MinScoreFactor = 0.05f;
    private int TargetScore = 500000;
    private int _baseScore;
    private long _score;
    private int _priorCubeCount = 0;
    private State[,] _topView;
    private State[,] _leftView;
    private State[,] _frontView;

    public override bool IsTimeLimited
    {
        get { return true; }
    }

    public override long Score
    {
        get { return _score; }
    }

    private void ApplyScore(ScoreTypes type)
    {
        switch (type)
        {
            case ScoreTypes.Reward:                
                // The reward factor falls quadratically with whole elapsed seconds over a 300
                // second span: at 150 s it is (1 - 0.5)^2 = 0.25, and from about 233 s on it stays
                // at the 0.05 floor, since the base stops at zero.
                var factor = Mathf.Max(1 - Mathf.Floor(ElapsedTime) / Game.PlayingTime, 0f);
                factor = Mathf.Clamp(factor * factor, MinScoreFactor, 1f);
                _score += (int)(_baseScore * factor);
                break;
            case ScoreTypes.RewardCubesSaved:
                // Example: with a target of 10 cubes and 8 placed, 2 * 50000 = 100000 points are
                // added; at or above the target nothing is added.
                _score += Mathf.Max(TargetCubeCount - CurrentCubeCount, 0) * BonusCubeSaved;
                break;
            case ScoreTypes.Penalty:
                _score -= _baseScore;
                break;
            case ScoreTypes.LowPenalty:
                _score -= (int)(_baseScore * 1.0f);
                break;
            case ScoreTypes.WastePenalty:
                // Example: 12 cubes against a target of 10 cost 2 * 50000 = 100000 points.
                _score -= Mathf.Max(CurrentCubeCount - TargetCubeCount, 0)  * BonusCubeSaved;
                break;
        }

        // Clamped after every event, so a penalty can only take away points already earned.
        _score = System.Math.Max(_score, 0);
    }

    protected override void RatingClosure()
    {
        base.RatingClosure();

        if ((LastRating & Rating.SolvedOptimal) != 0)
        {
            ApplyScore(ScoreTypes.RewardCubesSaved);
        }
        else
        {
            ApplyScore(ScoreTypes.WastePenalty);
        }
    }

    public override void LoadLevel(Level level, bool shuffle)
    {
        base.LoadLevel(level, shuffle);
        int cubesCount = 0;
        // Each grid takes two of the target's three dimensions; the loops below index it with the
        // bounds of the matching projection, so the two must have the same shape.
        _topView = new State[TargetMatrix.GetLength(0), TargetMatrix.GetLength(2)];
        _leftView = new State[TargetMatrix.GetLength(2), TargetMatrix.GetLength(1)];
        _frontView = new State[TargetMatrix.GetLength(0), TargetMatrix.GetLength(1)];

        var views = new System.Collections.Generic.Dictionary<bool[,], State[,]>()
        {
            {GetMatrixFromPerspective(Perspective.Front, TargetMatrix), _frontView},
            {GetMatrixFromPerspective(Perspective.Left, TargetMatrix), _leftView},
            {GetMatrixFromPerspective(Perspective.Top, TargetMatrix), _topView}
        };
        foreach (var view in views)
        {
            for (int x = 0; x < view.Key.GetLength(0); x++)
            {
                for (int y = 0; y < view.Key.GetLength(1); y++)
                {
                    if (view.Key[x, y])
                    {
                        // Counts filled silhouette cells over all three views, not cubes: a single
                        // cube in an otherwise empty matrix adds one in each view, giving 3.
                        cubesCount++;
                        view.Value[x, y] = State.Reward;
                    }
                    else
                    {
                        view.Value[x, y] = State.Penalise;
                    }
                }
            }
        }

        _score = 0;
        _priorCubeCount = 0;
        // Example: with 20 filled silhouette cells in total, each first correct fill earns up to
        // 500000 / 20 = 25000 before the time factor.
        _baseScore = TargetScore / cubesCount;
    }

    protected override void ViewChangedEvent(GameController controller)
    {
        // Read before the base call below, so it reflects the trigger state from before this
        // change.
        var wasCorrect = (_triggers & Triggers.BecameCorrect) != 0;

        var currentViews = new System.Collections.Generic.Dictionary<bool[,], State[,]>
        {
            {GetMatrixFromPerspective(Perspective.Front, CurrentMatrix), _frontView},
            {GetMatrixFromPerspective(Perspective.Left, CurrentMatrix), _leftView},
            {GetMatrixFromPerspective(Perspective.Top, CurrentMatrix), _topView}
        };
        var cubeCountChanged = false;
        foreach (var view in currentViews)
        {
            for (var x = 0; x < view.Key.GetLength(0); x++)
            {
                for (var y = 0; y < view.Key.GetLength(1); y++)
                {
                    var isOccupied = (view.Value[x, y] & State.Occupied) != 0;
                    // True only when the cell's current occupancy differs from its Occupied flag,
                    // meaning it was just filled or just emptied.
                    if (view.Key[x, y] == !isOccupied)
                    {
                        cubeCountChanged = true;
                        if (view.Key[x, y])
                        {
                            // Reward is cleared once it is paid, so filling the same target cell
                            // again earns nothing; Correct stays set, so each later emptying of
                            // that cell costs a penalty again.
                            if ((view.Value[x, y] & State.Reward) != 0)
                            {
                                ApplyScore(ScoreTypes.Reward);
                                view.Value[x, y] &= ~State.Reward;
                                view.Value[x, y] |= State.Correct;
                            }
                            else if ((view.Value[x, y] & State.Penalise) != 0)
                            {
                                ApplyScore(ScoreTypes.Penalty);
                            }
                            view.Value[x, y] |= State.Occupied;
                        }
                        else
                        {
                            if ((view.Value[x, y] & State.Correct) != 0)
                            {
                                ApplyScore(ScoreTypes.Penalty);
                            }
                            view.Value[x, y] &= ~State.Occupied;
                        }
                    }
                }
            }
        }
        // A cube hidden behind others can raise the cube count without changing any silhouette,
        // and that case costs a LowPenalty.
        if (!cubeCountChanged && (CurrentCubeCount > _priorCubeCount))
        {
            ApplyScore(ScoreTypes.LowPenalty);
        }
        _priorCubeCount = CurrentCubeCount;

        // The base call comes after the scoring, so a solved level rates, saves and reports the
        // score with this change's rewards.
        base.ViewChangedEvent(controller);
        // Switches to narration only on the first level of the first set, when the level is
        // correct but not minimal and BecameCorrect was not set before this change.
        if (!wasCorrect & IsCorrect & !IsMinimalAndCorrect && Preferences.SelectedSet == 0 && Game.CurrentLevelIndex == 0)
        {
            UI.State = UIController.States.IngameNarration;
        }
    }

    protected override void UIStateChanged(UIController controller, UIController.States state)
    {
        base.UIStateChanged(controller, state);
        switch (state)
        {
            case UIController.States.IngameNarration:
                if ((_triggers & Triggers.BecameCorrect) != 0 && Preferences.SelectedSet == 0 && Game.CurrentLevelIndex == 0)
                {
                    UI.Narrator.TellStory((result) => UI.State = UIController.States.Ingame, Localization.FirstLevelMessage);
                }
                else
                {
                    UI.State = UIController.States.Ingame;
                }

                break;
        }
    }
}
