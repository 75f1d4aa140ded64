using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An individual rating element in Rating menu.
/// </summary>
public class RatingStar : MonoBehaviour
{
    /// <summary>
    /// The timespan of activation effect. Used to style timer step when activation is emitting.
    /// </summary>
    private const float ActivationTime = 1f;

    /// <summary>
    /// A reference to the gold star <see cref="Image"/>
    /// </summary>
    public Image Star;
    
    /// <summary>
    /// A reference to the shiny <see cref="Image"/> on golden star
    /// </summary>
    public Image Shine;
    
    /// <summary>
    /// A reference to the <see cref="Text"/> element below the star
    /// </summary>
    public Text Label;

    /// <summary>
    /// The default size of the activation.
    /// </summary>
    private Vector2 _defaultSize;

    /// <summary>
    /// Gets the <see cref="RectTransform"/> component of the current <see cref="GameObject"/> 
    /// </summary>
    public RectTransform RectTrans
    {
        // The component is looked up on every access instead of being cached.
        get { return GetComponent<RectTransform>(); }
    }

    /// <summary>
    /// Activates the star and will enable the shine
    /// </summary>
    public void ActivateStar()
    {
        Star.color = Color.white;
        Shine.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Greys out the star and will disable the shine
    /// </summary>
    public void DisableStar()
    {
        // An inactive star is a 60 percent grey with no shine.
        Star.color = new Color(0.6f, 0.6f, 0.6f);
        Shine.gameObject.SetActive(false);
    }

    /// <summary>
    /// Updates current star transform.
    /// </summary>
    /// <param name="value">Sclae value.</param>
    public void UpdateStar(float value)
    {
        RectTrans.localScale = Vector3.one * value;
        // Line spacing goes from -3 at value 0 to 2 at value 1, so the label lines open out as the
        // star grows.
        Label.lineSpacing = -3f + 5 * value;

        Star.canvasRenderer.SetAlpha(value);
        // The label fades in by the square of the value, so it shows up later than the star.
        Label.canvasRenderer.SetAlpha(value * value);
    }
}
