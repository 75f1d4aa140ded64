/*
 * When a tweet has been requested, takes a full-screen capture after the camera finishes
 * rendering, saves it as a PNG and opens the tweet intent page with the localized share text.
 * ComposeTweet only raises a flag and the work waits for the next OnPostRender, so this component
 * must sit on a camera.
 */
using System;
using System.IO;
using UnityEngine;

public class TweetShot : MonoBehaviour
{
    private const string ScreenshotFile = "Screenshot.png";
    private const string TweetUrl = "https://twitter.com/intent/tweet?text=";

    private bool _composeTweet;

    public void ComposeTweet()
    {
        _composeTweet = true;
    }

    /// <summary>
    /// Writes the screenshot under Game.RootPath and opens the tweet address with the share text.
    /// </summary>
    void PostTweet(Texture2D screenshot)
    {
        File.WriteAllBytes(Game.RootPath + ScreenshotFile, screenshot.EncodeToPNG());
        Application.OpenURL(TweetUrl + Uri.EscapeDataString(Localization.TwitterText));
    }

    protected void OnPostRender()
    {
        if (_composeTweet)
        {
            Texture2D screenShot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            screenShot.Apply();
            PostTweet(screenShot);
            Destroy(screenShot);
            // The flag is cleared after one capture, so each request yields one screenshot.
            _composeTweet = false;
        }
    }
}
