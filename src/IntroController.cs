/*
 * Plays the intro screen. After the platform splash screen and a one-second pause, the logo and
 * developer text fade in over FadeInTime while the logo drifts upward. The main scene loads on a
 * touch or once the full fade time has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IntroController : MonoBehaviour
{
    private const float FadeInTime = 3.3f;
    public Image Logo;
    public Text Developer;
    private float _introStarted;

    public static void InitializeQualitySettings()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Screen.dpi is 0 when the platform cannot report it, so only screens known to be below
        // 200 dpi drop to 30 frames per second.
        if (Screen.dpi > 0 && Screen.dpi < 200)
        {
            Application.targetFrameRate = 30;
        }
    }

    protected void Awake()
    {
        Developer.canvasRenderer.SetAlpha(0);
        Logo.canvasRenderer.SetAlpha(0);
    }

    protected IEnumerator Start()
    {
        var idx = Game.CurrentLevelIndex;
        InitializeQualitySettings();
        while (Application.isShowingSplashScreen)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);

        Developer.CrossFadeAlpha(1, FadeInTime, true);
        Logo.CrossFadeAlpha(1, FadeInTime, true);
        // Update stays idle while this is 0; after the one-second wait Time.time is above 0.
        _introStarted = Time.time;
    }

    protected void Update()
    {
        if (!Application.isShowingSplashScreen && _introStarted > 0)
        {
            var animState = Mathf.Min(Time.time - _introStarted, FadeInTime) / FadeInTime;
            Vector3 pos = Logo.rectTransform.anchoredPosition;
            pos.y = Mathf.Lerp(pos.y, 270, Time.deltaTime * 0.5f);
            Logo.rectTransform.anchoredPosition = pos;

            // animState becomes exactly 1 once FadeInTime has passed, because the elapsed time is
            // clamped to FadeInTime before the division.
            if (Input.touchCount > 0 || animState == 1f)
            {
                Game.LoadMain();
            }
        }
    }
}
