using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// This <see cref="BaseMenu"/> type class provides functionality for telling stories with symbol Qubie and streaming monologues or pointing images.
/// </summary>
public class UINarrator : BaseMenu
{
    private const float QubieAsideValue = 0.8f;

    private const float DefaultPointingDuration = 0.3f;
    private const float TimeBetweenPointingStories = 0.5f;
    private const float PointingTime = 1.1f;

    public MessageBox MessageBox;
    
    public Image Pointer;
    
    public RectTransform Qubie;
    
    public Animator QubieAnimator;

    private bool _isPointing;
    private float _pointingStarted;
    private Vector3 _priorPointingPosition;
    private Vector3 _targetPointingPosition;
    private readonly Queue<PointingStory> _pointingStories = new Queue<PointingStory>();

    /// <summary>
    /// No transition flag for <see cref="BaseMenu"/>.
    /// </summary>
    protected override TransitionFlag Flags
    {
        get { return TransitionFlag.None; }
    }

    /// <summary>
    /// Public method for showing <see cref="UINarrator"/> menu.
    /// </summary>
    public override void Show()
    {
        base.Show();
        // IsVisible is set without a check, so the Qubie triggers are replayed on every call.
        IsVisible = true;
        Pointer.canvasRenderer.SetAlpha(0);
        // The stale Hide and Point triggers are reset so a queued one can't fire right after Show.
        QubieAnimator.ResetTrigger("Hide");
        QubieAnimator.ResetTrigger("Point");
        QubieAnimator.SetTrigger("Show");
    }

    /// <summary>
    /// Public method for hiding <see cref="UINarrator"/> menu.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        _pointingStories.Clear();

        if (IsVisible)
        {
            IsVisible = false;
            QubieAnimator.SetTrigger("Hide");
            MessageBox.Hide();
        }
    }

    /// <summary>
    /// Public method, provides functionality of <i>MessageBox.Ask</i> method and prepearing the controller for narration.
    /// </summary>
    /// <param name="message">The question to ask</param>
    /// <param name="captions">The captions of buttons. Length must be less or equal than 3</param>
    /// <param name="callback"><see cref="DialogCallback"/> will be called if user chose one of the buttons or pressed <see cref="Button.onClick"/></param>
    public void Ask(string message, string[] captions, MessageBox.DialogCallback callback)
    {
        Show();
        MessageBox.Ask(message, captions, callback);
    }

    /// <summary>
    /// Public method, provides functionality of <i>MessageBox.TellStory</i> method and prepearing the controller for narration.
    /// </summary>
    /// <param name="callback"><see cref="DialogCallback"/> will be called if user pressed <see cref="Button.onClick"/></param>
    /// <param name="monologue">The monologue to speak, strings will be devided to words. space separator is allowed.</param>
    public void TellStory(MessageBox.DialogCallback callback, params string[] monologue)
    {
        Show();
        MessageBox.TellStory(callback, monologue);
    }

    /// <summary>
    /// Public method for pointing for global ponints in UI.
    /// </summary>
    /// <param name="callback"><see cref="PointingEndedCallback"/> will be called when pointing at a location ended</param>
    /// <param name="inWorldSpace">Interprets position values as World space and converts values to Screenspace.</param>
    /// <param name="position">A list of positions in <b>local space</b> to point.</param>
    public void PointAt(PointingEndedCallback callback, bool inWorldSpace, params Vector3[] position)
    {
        PointAt(callback, inWorldSpace, DefaultPointingDuration, position);
    }

    /// <summary>
    /// Public method for pointing for global ponints in UI.
    /// </summary>
    /// <param name="callback"><see cref="PointingEndedCallback"/> will be called when pointing at a location ended</param>
    /// <param name="inWorldSpace">Interprets position values as World space and converts values to Screenspace.</param>
    /// <param name="position">A list of positions in <b>local space</b> to point.</param>
    public void PointAt(PointingEndedCallback callback, bool inWorldSpace, float pointingDuration, params Vector3[] position)
    {
        // Each call adds a separate story; the points are copied into the story's own queue.
        _pointingStories.Enqueue(new PointingStory(position, inWorldSpace, pointingDuration, callback));

        if (!IsVisible)
        {
            Show();
        }

        // The pointing chain starts only when this story is the sole one, since NextPointer moves
        // to any later story itself; a point still moving then goes on to its end.
        if(_pointingStories.Count == 1)
        {
            _isPointing = false;
            QubieAnimator.SetTrigger("Point");
            StartCoroutine(PostponeNextPointer(DefaultPointingDuration, false));
        }
    }

    /// <summary>
    /// Moves the Pointer object to the next location if any.
    /// </summary>
    protected void NextPointer()
    {
        if(_pointingStories.Count > 0)
        {
            // A story with no points left is dropped, and the next story starts after a pause.
            if(_pointingStories.Peek().Points.Count == 0)
            {
                _pointingStories.Dequeue();
                StartCoroutine(PostponeNextPointer(TimeBetweenPointingStories, false));

                return;
            }

            var story = _pointingStories.Peek();

            _targetPointingPosition = story.Points.Dequeue();
            if (story.InWorldSpace)
            {
                // World positions are converted using the main camera and then treated as screen
                // points, like the others.
                _targetPointingPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, _targetPointingPosition);
            }

            _isPointing = true;
            _pointingStarted = Time.time;

            Pointer.CrossFadeAlpha(1f, Global.UITransitionTime, true);
        }
        else
        {
            QubieAnimator.SetTrigger("Show");

            // After the last story the pointer's next glide starts from the zero position.
            _priorPointingPosition = Vector3.zero;
            Pointer.CrossFadeAlpha(0f, Global.UITransitionTime, true);
        }
    }

    /// <summary>
    /// Methods which postpones pointing to the next location.
    /// </summary>
    /// <param name="delay">The delay in secont(s).</param>
    /// <param name="raiseCallback">Raises <see cref="PointingStory.Callback"/> if any</param>
    /// <returns></returns>
    private IEnumerator PostponeNextPointer(float delay, bool raiseCallback)
    {
        yield return new WaitForSeconds(delay);
        // The callback runs only when a story is left and it holds one; the callback belongs to
        // the story at the front.
        raiseCallback &= _pointingStories.Count > 0 && _pointingStories.Peek().Callback != null;
        if (raiseCallback)
        {
            var currentStory = _pointingStories.Peek();
            currentStory.Callback();
        }
        NextPointer();
    }

    /// <summary>
    /// Method to end pointing.
    /// </summary>
    private void PointingEnded()
    {
        _isPointing = false;
        _priorPointingPosition = _targetPointingPosition;

        if (_pointingStories.Count > 0)
        {
            // The front story's duration sets the wait before its next point; the callback runs
            // once for each point.
            StartCoroutine(PostponeNextPointer(_pointingStories.Peek().PointDuration, true));
        }
        else
        {
            NextPointer();
        }
    }
    
    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    protected void Update()
    {
        base.Update();

        if (IsVisible && _isPointing)
        {
            // A mouse release ends the current point early, but the movement below still runs in
            // the same frame.
            if (Input.GetMouseButtonUp(0))
            {
                PointingEnded();
            }

            float value = Mathf.Min(Time.time - _pointingStarted, PointingTime);
            // Time is capped at PointingTime so the easing reaches exactly 1, which ends the point
            // by itself.
            float easingValue = (float)Easing.QuadEaseOut(value, 0d, 1d, PointingTime);
            // The pointer moves from the last target toward the new one, with the easing as the
            // fraction.
            Pointer.rectTransform.position = (_targetPointingPosition - _priorPointingPosition) * easingValue + _priorPointingPosition;

            if (easingValue == 1f)
            {
                PointingEnded();
            }
        }
    }

    /// <summary>
    /// This structure holds all data about pointing stories
    /// </summary>
    private struct PointingStory
    {
        public readonly bool InWorldSpace;
        public readonly float PointDuration;
        public readonly Queue<Vector3> Points;
        public readonly PointingEndedCallback Callback;

        public PointingStory(IEnumerable<Vector3> points, bool inWorldSpace, PointingEndedCallback callback)
            : this(points, inWorldSpace, DefaultPointingDuration, callback)
        { }

        public PointingStory(IEnumerable<Vector3> points, bool inWorldSpace, float pointDuration, PointingEndedCallback callback)
        {
            Points = new Queue<Vector3>();
            foreach (var point in points)
            {
                Points.Enqueue(point);
            }
            InWorldSpace = inWorldSpace;
            Callback = callback;
            PointDuration = pointDuration;
        }
    }

    /// <summary>
    /// The delegate to invoke when pointing at a location ended.
    /// </summary>
    public delegate void PointingEndedCallback();

    /// <summary>
    /// The innternal flags for Qubie's mood
    /// </summary>
    private enum QubieFlags
    {
        None = 0x0,
        Showing = 0x1,
        Talking = 0x2,
        Hiding = 0x3
    }
}
