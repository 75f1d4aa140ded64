/*
 * Base MonoBehaviour that shows and hides an object by animating its scale. FadeIn, FadeOut and
 * Disappear only record a start time (now plus delay) and a flag. Update then eases localScale
 * each frame until the transition completes. Visible changes as soon as a transition is requested,
 * not when it ends, so a repeated request in the same direction is ignored.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour
{
	protected UpdateFlags _flags;
	protected float _visibilityChangedTime;
	public bool Visible { get; protected set; }
	public bool ParticlesEnabled { get;  set; }
	public const float FadeInTime = .5f;
	public const float FadeOutTime = .2f;
	
	/// <summary>
	/// Fade-in lasts 0.5 s, fade-out and disappear share 0.2 s, and no active transition gives 0.
	/// </summary>
	protected float CurrentTransitionDuration
	{
		get
		{
			switch (_flags)
			{
				case UpdateFlags.FadeIn:
					return FadeInTime;
				case UpdateFlags.FadeOut:
				case UpdateFlags.Disappear:
					return FadeOutTime;
			}
			return 0;
		}
	}

	public virtual void FadeIn()
	{
		FadeIn(0);
	}

	public virtual void FadeIn(float delay)
	{
		if(!Visible)
		{ 
			gameObject.SetActive(true);
			// Starting from zero scale lets the elastic ease grow the object from nothing.
			transform.localScale = Vector3.zero;
			_visibilityChangedTime = Time.time + delay;
			_flags = UpdateFlags.FadeIn;
			Visible = true;
		}
	}

	public virtual void FadeOut()
	{
		FadeOut(0);
	}

	public virtual void FadeOut(float delay)
	{
		if(Visible)
		{
			_visibilityChangedTime = Time.time + delay;
			_flags = UpdateFlags.FadeOut;
			// Resets to full scale so the shrink starts from 1 even if a fade-in was cut short.
			transform.localScale = Vector3.one;
			Visible = false;
		}
	}

	/// <summary>
	/// Runs the same shrink as FadeOut, but Cube overrides only FadeOut, so this path plays no
	/// sound or particles there.
	/// </summary>
	public virtual void Disappear(float delay)
	{
		if(Visible)
		{
			_visibilityChangedTime = Time.time + delay;
			_flags = UpdateFlags.Disappear;
			Visible = false;
		}
	}

	protected void Awake()
	{
		ParticlesEnabled = Global.EffectsEnabled;
		Visible = false;
	}

	protected void Update()
	{
		if(_flags != UpdateFlags.None)
		{
			var duration = CurrentTransitionDuration;
			// Clamps elapsed time to [0, duration]: it stays 0 until the delay passes and is held
			// at duration afterwards. Example: FadeOut(.3) at t=10 starts at 10.3; at t=10.4
			// elapsed is .1 of .2.
			var elapsedTime = Mathf.Min(Mathf.Max(Time.time - _visibilityChangedTime, 0), duration);
			float scale = 0;
			if (_flags == UpdateFlags.FadeIn)
			{
                scale = (float)Easing.ElasticEaseOut(elapsedTime, 0, 1, duration);
				transform.localScale = Vector3.one*scale;
                if (scale == 1) _flags = UpdateFlags.None;
			}
			else if (_flags == UpdateFlags.FadeOut || _flags == UpdateFlags.Disappear)
			{
                scale = (float)Easing.BackEaseIn(elapsedTime, 0, 1, duration);
				transform.localScale = Vector3.one*(1 - scale);
			}
			
			// When the eased value reaches 1, a shrinking object is deactivated, and in every case
			// the flag returns to None.
			if (scale == 1)
			{
				if(_flags == UpdateFlags.FadeOut || _flags == UpdateFlags.Disappear)
				{
					gameObject.SetActive(false);
				}
				_flags = UpdateFlags.None;
			}
		}
	}

	/// <summary>
	/// Disabling mid-transition cancels it and marks the object hidden, so a later FadeIn runs
	/// again.
	/// </summary>
	protected void OnDisable()
	{
		Visible = false;
		_flags = UpdateFlags.None;
	}

	protected enum UpdateFlags
	{
		None,
		FadeIn,
		FadeOut,
		Disappear
	}
}
