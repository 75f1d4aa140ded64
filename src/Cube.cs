/*
 * Game cube that adds sound and particles to the scale transitions of BaseObject. Fade-in also
 * turns the pivot to a random yaw. Start moves the fade-out particle system onto the cube's
 * parent, so it is not scaled or deactivated along with the cube.
 */
using UnityEngine;

public class Cube : BaseObject
{
	public override void FadeIn(float delay)
	{
		base.FadeIn(delay);
		var euler = Pivot.transform.localEulerAngles;
		// Integer Random.Range excludes its maximum, so this yields -1 or 0, giving a yaw of -90
		// or 0 degrees.
		euler.y = 90 * Random.Range(-1, 1);
		Pivot.transform.localEulerAngles = euler;
		// _audioPlayedLast is static and shared by every cube, so when many cubes fade together,
		// at most one clip plays per 0.1 s window.
		if (FadeInClip != null && (Time.time - _audioPlayedLast) > Global.GeneralFxTimeout)
		{
			_audio.PlayOneShot(FadeInClip);
			_audioPlayedLast = Time.time;
		}
		if (ParticlesEnabled)
		{
			if (FadeInParticles != null)
			{
				FadeInParticles.Play();
			}
			if (FadeOutParticles != null)
			{
				// After Start both share a parent, so copying the local position places the
				// fade-out effect where the cube is.
				FadeOutParticles.transform.localPosition = transform.localPosition;
			}
		}
	}

	public override void FadeOut(float delay)
	{
		base.FadeOut(delay);
		if (FadeOutClip != null && (Time.time - _audioPlayedLast) > Global.GeneralFxTimeout)
		{
			_audio.PlayOneShot(FadeOutClip);
			_audioPlayedLast = Time.time;
		}
		if (ParticlesEnabled && FadeOutParticles != null)
			FadeOutParticles.Play();
	}

	/// <summary>
	/// new hides BaseObject.Awake; calling base.Awake keeps its setup of ParticlesEnabled and
	/// Visible.
	/// </summary>
	protected new void Awake()
	{
		base.Awake();
		_audio = GetComponent<AudioSource>();
	}

	protected void Start()
	{
		if (FadeOutParticles != null)
		{
			FadeOutParticles.transform.parent = transform.parent;
			FadeOutParticles.transform.localScale = Vector3.one;
		}
	}

	#region fields

	public GameObject CubeCore;
	public GameObject Pivot;
	public AudioClip FadeOutClip;
	public AudioClip FadeInClip;
	public ParticleSystem FadeInParticles;
	public ParticleSystem FadeOutParticles;
	
	private AudioSource _audio;
	private static float _audioPlayedLast = 0;
	
	#endregion
}
