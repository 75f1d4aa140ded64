/*
 * Base for fading UI panels. Show and Hide arm a fade-in or fade-out and record a start time. The
 * Unity Update loop then eases a 0 to 1 value over TransitionTime and passes it to
 * UpdateTransition, which sets the CanvasGroup alpha and, optionally, the scale and z rotation.
 * Subclasses set IsVisible themselves after calling base Show or Hide, and can opt into a second
 * late transition that runs twice as long. OnEnable snaps the panel to its hidden look, and
 * OnDisable clears the running fade and its progress.
 */
using UnityEngine;

public abstract partial class BaseMenu : MonoBehaviour
{
	protected enum UpdateFlags
	{
		None = 0,
		FadeIn = 1,
		FadeOut = 2
	}

	protected enum TransitionFlag
	{
		None = 0,
		Scale = 1 << 0,
		Rotate = 1 << 1,
		LateTransition = 1 << 2
	}

	/// <summary>
	/// At value 0 the panel is scaled to 1 + 0.5 = 1.5 and tilted 3 degrees; both settle to 1 and 0
	/// as the eased value reaches 1.
	/// </summary>
	protected const float ScaleGrow = 0.5f;
	protected const float RotatedOut = 3f;

	protected CanvasGroup _group;
	protected RectTransform _rect;
	protected float _currentValue;
	protected float _visibilityChangedTime;
	/// <summary>
	/// Sign of the tilt. It flips on every Hide, so successive transitions rotate in alternating
	/// directions.
	/// </summary>
	protected float _fadeOutDirection = 1f;
	protected UpdateFlags _flags;

	public UIController UI { get; set; }

	public CameraController CameraController
	{
		get { return UI.CameraController; }
	}

	public ColorProvider ColorProvider
	{
		get { return UI.ColorProvider; }
	}

	public virtual bool IsVisible { get; protected set; }

	protected virtual float TransitionTime
	{
		get { return 0.4f; }
	}

	protected virtual TransitionFlag Flags
	{
		get { return TransitionFlag.Scale | TransitionFlag.Rotate; }
	}

	protected bool Interactable
	{
		// True only when the panel is visible and no fade is running, so subclasses that check it
		// ignore input during a transition.
		get { return IsVisible && _flags == UpdateFlags.None; }
	}

	public virtual void Show()
	{
		if(!IsVisible)
		{
			gameObject.SetActive(true);
			_group.blocksRaycasts = true;
			_group.interactable = true;
			// Backdates the start so the fade resumes from the current progress: with
			// _currentValue 0.5 and 0.4 s, it starts as if 0.2 s had already passed.
			_visibilityChangedTime = Time.time - _currentValue * TransitionTime;
			_flags = UpdateFlags.FadeIn;
		}
	}

	public virtual void Hide()
	{
		if(IsVisible)
		{
			_fadeOutDirection *= -1f;
			_group.blocksRaycasts = false;
            _group.interactable = false;
			// Mirror of Show: a fully shown panel (value 1) starts fading out from t = 0.
			_visibilityChangedTime = Time.time - (1f - _currentValue) * TransitionTime;
			_flags = UpdateFlags.FadeOut;
		}
	}

	protected virtual void UpdateTransition(float value)
	{
		_currentValue = value;
		// Squares the value: 0.5 gives alpha 0.25, scale 1.375 and a 2.25 degree tilt.
		float eased = value * value;
		_group.alpha = eased;

		if((Flags & TransitionFlag.Scale) != 0)
		{
			_rect.localScale = Vector3.one * (1f + (1f - eased) * ScaleGrow);
		}
		if((Flags & TransitionFlag.Rotate) != 0)
		{
			_rect.localEulerAngles = Vector3.forward * (1f - eased) * RotatedOut * _fadeOutDirection;
		}
	}

    protected virtual void UpdateLateTransition(float value)
    {
        // intended blank
    }

	public virtual void Invalidate()
	{
		// intended blank
	}

	public virtual void Localize()
	{
		// intended blank
	}

	public virtual void BindEvents()
	{
		// intended blank
	}
}

public abstract partial class BaseMenu : MonoBehaviour
{
	protected void Awake()
	{
		_rect = GetComponent<RectTransform>();
		_group = GetComponent<CanvasGroup>();
		_group.blocksRaycasts = false;
		_group.interactable = false;
		IsVisible = false;
	}
	
	protected void Start()
	{
		// intended blank
	}
	
	protected void Update()
	{
		if(_flags != UpdateFlags.None)
		{
			// Clamped so the ease input never goes past TransitionTime.
			float t = Mathf.Min(Time.time - _visibilityChangedTime, TransitionTime);
			float value = 0f;

			if(_flags == UpdateFlags.FadeIn)
			{
				value = (float)Easing.QuadEaseOut(t, 0.0, 1.0, TransitionTime);
				UpdateTransition(value);
			}
			else if(_flags == UpdateFlags.FadeOut)
			{
				value = (float)Easing.QuadEaseIn(t, 0.0, 1.0, TransitionTime);
				// The fade-out curve rises toward 1 and is inverted here, so the panel goes from
				// shown to hidden.
				UpdateTransition(1f - value);
			}

            if((Flags & TransitionFlag.LateTransition) != 0)
            {
                // The late pass runs over twice the time and overwrites value, so with
                // LateTransition the fade ends only when this longer curve completes.
                float lateTransitionTime = 2f * TransitionTime;
                t = Mathf.Min(Time.time - _visibilityChangedTime, lateTransitionTime);

                if(_flags == UpdateFlags.FadeIn)
                {
                    value = (float)Easing.QuadEaseOut(t, 0.0, 1.0, lateTransitionTime);
                    UpdateLateTransition(value);
                }
                else if(_flags == UpdateFlags.FadeOut)
                {
                    value = (float)Easing.QuadEaseIn(t, 0.0, 1.0, lateTransitionTime);
                    UpdateLateTransition(1f - value);
                }
            }

            // A finished fade-out deactivates the object, which in turn runs OnDisable.
            if(value == 1f)
            {
                if(_flags == UpdateFlags.FadeOut)
                    gameObject.SetActive(false);
                _flags = UpdateFlags.None;
            }
		}
	}

	protected void OnEnable()
	{
		// Resets the panel to its hidden look (alpha 0, scale 1.5) before the first faded frame.
		UpdateTransition(0f);
	}

	protected void OnDisable()
	{
		_flags = UpdateFlags.None;
		_currentValue = 0f;
		IsVisible = false;
	}
}
