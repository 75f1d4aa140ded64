/*
 * Crossfades between a looping menu track and a looping ambient track as the UI changes state, and
 * plays short one-shot tones. Awake takes three AudioSources from the same GameObject in component
 * order (menu, ambient, tone) and subscribes to the UI's before-state-changed event. That handler
 * checks whether the new state is an ambient state and restarts the ambient track when coming from
 * a non-ambient state. It also arms a fade, and Update then moves the two volumes in opposite
 * directions over 0.8 seconds from the recorded change time.
 */
using System.Collections.Generic;
using UnityEngine;

public class AmbientController : MonoBehaviour
{
    private const float VolumeDamping = 0.5f;
    private const float AudioTransitionTime = 0.8f;

    /// <summary>
    /// Upper bound for both tracks; the crossfade scales each track's share by this value.
    /// </summary>
    public float Volume = Global.AmbientVolume;
    public UIController UI;
    public AudioClip AmbientClip;
    public AudioClip MenuClip;
    public AudioClip[] Tones;

    private bool _playAmbient = false;
    private bool _crossFadeAudio = false;
    private float _stateChangedTime;

    private UIController.States _priorState;
    private AudioSource _menuSource;
    private AudioSource _ambientSource;
    private AudioSource _toneAudio;

    /// <summary>
    /// Starts at -1 so the first PlayTone plays Tones[0].
    /// </summary>
    private int _lastToneIdx = -1;

    /// <summary>
    /// States in which the ambient track, rather than the menu track, is faded in.
    /// </summary>
    private HashSet<UIController.States> AmbientStates = new HashSet<UIController.States>
    {
        UIController.States.Ingame,
        UIController.States.IngameNarration,
        UIController.States.LevelEnded
    };

    public void PlayTone()
    {
        // Round-robin through Tones: with three clips the indices go 0, 1, 2, 0 and so on. Tones
        // needs at least one entry, since the modulo is by its length.
        _lastToneIdx = (_lastToneIdx + 1) % Tones.Length;
        _toneAudio.PlayOneShot(Tones[_lastToneIdx]);
    }

    protected void Awake()
    {
        // Needs at least three AudioSource components; their order on the GameObject decides which
        // becomes the menu, ambient and tone source.
        AudioSource[] audios = GetComponents<AudioSource>();
        _menuSource = audios[0];
        _menuSource.loop = true;
        _menuSource.volume = Volume;
        _menuSource.clip = MenuClip;
        _menuSource.PlayDelayed(4);

        _ambientSource = audios[1];
        _ambientSource.loop = true;
        // The ambient track starts playing silently, so the crossfade only has to raise its
        // volume.
        _ambientSource.volume = 0;
        _ambientSource.clip = AmbientClip;
        _ambientSource.Play();

        _toneAudio = audios[2];
        _toneAudio.volume = VolumeDamping;

        UI.OnBeforeStateChangedEvent += UIBeforeStateChanged;
    }

    protected void Update()
    {
        if (_crossFadeAudio)
        {
            // Fraction of the fade done, capped at 1: 0.4 s after the change gives 0.4 / 0.8 =
            // 0.5, so both tracks sit at half Volume.
            float transition = Mathf.Min(Time.time - _stateChangedTime, AudioTransitionTime) / AudioTransitionTime;

            float menuDelta;
            float ambientDelta;

            if (_playAmbient)
            {
                ambientDelta = transition;
                menuDelta = 1 - transition;
            }
            else
            {
                ambientDelta = 1 - transition;
                menuDelta = transition;
            }

            _ambientSource.volume = ambientDelta * Volume;
            _menuSource.volume = menuDelta * Volume;

            // Min caps the elapsed time at exactly AudioTransitionTime, so the ratio reaches
            // exactly 1 and the fade stops with one track at full Volume and the other silent.
            if (transition == 1)
            {
                _crossFadeAudio = false;
            }
        }
    }

    protected void UIBeforeStateChanged(UIController controller, UIController.States state)
    {
        bool toggleState = AmbientStates.Contains(state);

        // Entering an ambient state from a non-ambient one restarts the ambient clip after a 2
        // second delay.
        if (toggleState && !AmbientStates.Contains(_priorState))
        {
            _ambientSource.Stop();
            _ambientSource.PlayDelayed(2);
        }
            
        // A fade is armed only when the audible track changes; moving between two ambient states
        // leaves the volumes alone.
        if (toggleState != _playAmbient)
        {
            _playAmbient = toggleState;
            _crossFadeAudio = true;
        }

        // Stamped on every change, so a change that arrives during a fade restarts its timing from
        // zero.
        _stateChangedTime = Time.time;
        _priorState = state;
    }
}
