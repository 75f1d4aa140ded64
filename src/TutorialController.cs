/*
 * Runs a scripted tutorial on a fixed level whose goal is one half of a 2x2x2 block. The steps
 * follow InternalStates in order. A queue of states is filled when the UI enters narration while
 * Initializing, and RaiseNextState advances it whenever a dialog closes or the player's build
 * matches what the step asks for. Setting InternalState starts each step's narration, pointer
 * demonstration or play, and the pointer callbacks take cubes from a second queue so they are
 * added or removed in step with the narrator. HandleState runs on every view change and UI state
 * change; once the state queue is empty, the tutorial reports completion and returns to level
 * selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialController : GameController
{
    public enum InternalStates
    {
        Initializing,
        Introducing,
        PreviewBuild,
        WaitForReproduceBuild,
        InstructOptimization,
        PreviewOptimization,
        WaitForReproduceOptimization,
        TutorialFinished
    }
    /// <summary>
    /// The full 2x2x2 block, which the player rebuilds first.
    /// </summary>
    private static readonly Vector[] PrebuildCubes = new Vector[]{new Vector(2, 0, 2), new Vector(2, 0, 1), new Vector(1, 0, 2), new Vector(1, 0, 1), new Vector(2, 1, 2), new Vector(2, 1, 1), new Vector(1, 1, 2), new Vector(1, 1, 1)};
    /// <summary>
    /// Variants A and B split the block into two checkerboard halves of four cubes each. In each
    /// half every pair of coordinates covers a full 2x2, so either half casts the same three
    /// silhouettes as the whole block, and both halves are accepted as solutions.
    /// </summary>
    private static readonly Vector[] TutorialCubesVariantA = new Vector[]{new Vector(2, 0, 2), new Vector(1, 0, 1), new Vector(1, 1, 2), new Vector(2, 1, 1)};
    private static readonly Vector[] TutorialCubesVariantB = new Vector[]{new Vector(1, 0, 2), new Vector(2, 0, 1), new Vector(2, 1, 2), new Vector(1, 1, 1)};
    /// <summary>
    /// Holds the same cells as variant B, so removing these from the full block leaves variant A.
    /// </summary>
    private static readonly Vector[] RedundantCubesVariantA = new Vector[]{new Vector(1, 0, 2), new Vector(2, 0, 1), new Vector(2, 1, 2), new Vector(1, 1, 1)};
    private readonly Queue<InternalStates> _story = new Queue<InternalStates>();
    private readonly Queue<Vector> _pointingStory = new Queue<Vector>();

    private InternalStates _internalState;

    public override bool IsTimeLimited
    {
        get { return false; }
    }

    public override bool IsCorrect
    {
        // Stops the level from counting as solved while the UI is not in play, for example during
        // narration.
        get { return base.IsCorrect && UI.State == UIController.States.Ingame; }
    }

    public override bool IsMinimalAndCorrect
    {
        get { return false; }
    }

    public InternalStates InternalState
    {
        get
        {
            return _internalState;
        }

        protected set
        {
            // Acts only when the value changes, so assigning the current state does not replay its
            // narration or demonstration.
            if (_internalState != value)
            {
                _internalState = value;
                switch (_internalState)
                {
                    case InternalStates.Initializing:
                        _story.Clear();
                        _pointingStory.Clear();
                        break;
                    case InternalStates.Introducing:
                        UI.Narrator.TellStory(DialogClosed, Localization.Tutorial.Story);
                        break;
                    case InternalStates.PreviewBuild:
                        List<Vector3> points = new List<Vector3>();
                        foreach (var cube in PrebuildCubes)
                        {
                            points.Add(GetLocalPosition(cube));
                            _pointingStory.Enqueue(cube);
                        }
                        // The cubes are cleared before pointing starts, and each PointerAddCube
                        // callback adds the next queued cube, so the block appears one cube at a
                        // time as the pointer moves.
                        ClearCubes();
                        UI.Narrator.PointAt(PointerAddCube, true, points.ToArray());
                        break;
                    case InternalStates.WaitForReproduceBuild:
                        // Removes the demonstrated block so the player builds it from an empty
                        // grid.
                        ClearCubes();
                        UI.State = UIController.States.Ingame;
                        break;
                    case InternalStates.InstructOptimization:
                        UI.State = UIController.States.IngameNarration;
                        break;
                    case InternalStates.PreviewOptimization:
                        foreach (var cube in RedundantCubesVariantA)
                        {
                            _pointingStory.Enqueue(cube);
                        }
                        // Points at two cubes to remove, then at the top-view button, then at the
                        // other two cubes; the four PointerRemoveCube callbacks match the four
                        // queued cubes.
                        UI.Narrator.PointAt(PointerRemoveCube, true, 0.4f, GetLocalPosition(RedundantCubesVariantA[0]), GetLocalPosition(RedundantCubesVariantA[1]));
                        UI.Narrator.PointAt(PointerFaceTop, false, UI.IngameMenu.ViewTop.GetComponent<RectTransform>().position);
                        UI.Narrator.PointAt(PointerRemoveCube, true, 0.4f, GetLocalPosition(RedundantCubesVariantA[2]), GetLocalPosition(RedundantCubesVariantA[3]));
                        break;
                    case InternalStates.WaitForReproduceOptimization:
                        // Puts back the cubes removed in the demonstration, so the player starts
                        // from the full block and removes them alone.
                        foreach (var cube in RedundantCubesVariantA)
                        {
                            AddCube(cube);
                        }
                        UI.IngameMenu.LabelCubeCount.CrossFadeAlpha(1.0f, Global.UITransitionTime, true);
                        _changeLog.Clear();
                        UI.State = UIController.States.Ingame;
                        break;
                    case InternalStates.TutorialFinished:
                        UI.State = UIController.States.IngameNarration;
                        break;
                }
                CameraController.SetPerspective(Perspective.Bird);
            }
        }
    }

    public override void LoadLevel(Level level, bool shuffle)
    {
        var tutorialLevel = new Level(new Vector(4), TutorialCubesVariantA);
        base.LoadLevel(tutorialLevel, false);
        // The field starts at Initializing, its default value, so on a first load this assignment
        // changes nothing; on a later load it resets the state and clears both queues.
        InternalState = InternalStates.Initializing;
    }

    protected void HandleState()
    {
        if (UI.State == UIController.States.IngameNarration)
        {
            switch (InternalState)
            {
                case InternalStates.Initializing:
                    // Enqueues every state after Initializing in declaration order, which is the
                    // order the tutorial runs in.
                    var values = System.Enum.GetValues(typeof(InternalStates));
                    foreach (InternalStates state in values)
                    {
                        if (state != InternalStates.Initializing)
                        {
                            _story.Enqueue(state);
                        }
                    }
                    RaiseNextState();
                    break;
                case InternalStates.PreviewBuild:
                    // Waits until the demonstration has used up every queued cube before giving
                    // the next instruction.
                    if (_pointingStory.Count == 0)
                    {
                        CameraController.SetPerspective(Perspective.Bird);
                        UI.Narrator.TellStory(DialogClosed, Localization.Tutorial.ReproduceBuild);
                    }
                    break;
                case InternalStates.InstructOptimization:
                    UI.Narrator.TellStory(DialogClosed, Localization.Tutorial.AlmostDone);
                    break;
                case InternalStates.PreviewOptimization:
                    if (_pointingStory.Count == 0)
                    {
                        CameraController.SetPerspective(Perspective.Bird);
                        UI.Narrator.TellStory(DialogClosed, Localization.Tutorial.ReproduceOptimization);
                    }
                    break;
                case InternalStates.TutorialFinished:
                    UI.Narrator.TellStory(DialogClosed, Localization.Tutorial.Finish);
                    break;

            }
        }
        else if (UI.State == UIController.States.Ingame)
        {
            var canLeave = false;
            // Matching either half at any point during play skips straight to the final step and
            // drops the states before it from the queue.
            if (CurrentMatrixEquals(TutorialCubesVariantA) || CurrentMatrixEquals(TutorialCubesVariantB))
            {
                while (_story.Peek() != InternalStates.TutorialFinished)
                {
                    _story.Dequeue();
                }
                canLeave = true;
            }
            else if (InternalState == InternalStates.WaitForReproduceBuild)
            {
                // In the first play step, the player can only move on by building the full
                // eight-cube block.
                canLeave = CurrentMatrixEquals(PrebuildCubes);
            }

            if (canLeave)
            {
                RaiseNextState();
            }
        }
    }

    protected bool CurrentMatrixEquals(Vector[] target)
    {
        // The count check takes the place of searching for extra cubes: if as many cubes are
        // visible as there are target cells and every target cell is filled, no other cell can be
        // filled.
        if (_visibleCubes.Count == target.Length)
        {
            for (int i = 0; i < target.Length; i++)
            {
                var cube = target[i];
                if (!CurrentMatrix[cube.X, cube.Y, cube.Z])
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    protected void PointerFaceFront()
    {
        CameraController.SetPerspective(Perspective.Front);
    }

    protected void PointerFaceLeft()
    {
        CameraController.SetPerspective(Perspective.Left);
    }

    protected void PointerFaceTop()
    {
        CameraController.SetPerspective(Perspective.Top);
    }

    protected void PointerAddCube()
    {
        if (_pointingStory.Count > 0)
        {   
            AddCube(_pointingStory.Dequeue());
        }
    }

    protected void PointerRemoveCube()
    {
        if (_pointingStory.Count > 0)
        {
            RemoveAndFadeOutCube(_pointingStory.Dequeue());
        }
    }

    protected void DialogClosed(MessageBox.DialogResult result)
    {
        RaiseNextState();
    }

    protected void RaiseNextState()
    {
        // An empty queue means the dialog of the last step has closed.
        if (_story.Count == 0)
        {
            AnalyticsEvent.SendTutorialCompleted(this);
            UI.Social.ReportProgress("TUTORIAL_ACHIEVEMENT_ID");
            UI.State = UIController.States.LevelSelector;
        }
        else
        {
            InternalState = _story.Dequeue();
        }
    }

    protected override void ViewChangedEvent(GameController controller)
    {
        base.ViewChangedEvent(controller);
        HandleState();
    }

    protected override void UIStateChanged(UIController controller, UIController.States state)
    {
        base.UIStateChanged(controller, state);
        HandleState();
    }
}
