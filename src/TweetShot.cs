using UnityEngine;

public class TweetShot : MonoBehaviour
{
    private bool _composeTweet;

    public void ComposeTweet()
    {
        _composeTweet = true;
    }

    void PostTweet(Texture2D screenshot)
    {
    }

    /// <summary>
    /// This runs after the camera renders, so ReadPixels captures the finished frame, and the
    /// component must sit on a camera. The flag is cleared so that one request gives one capture.
    /// </summary>
    protected void OnPostRender()
    {
        if (_composeTweet)
        {
            Texture2D screenShot = new Texture2D((int)Screen.width, (int)Screen.height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            screenShot.Apply();
            PostTweet(screenShot);
            _composeTweet = false;
        }
    }
}
