/*
 * Credits panel that tracks its own visibility around the base fade and fills its two labels with
 * upper-cased localized text.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UICredits : BaseMenu
{
    public Text LabelCredits;
    public Text LabelCopyright;
}

public partial class UICredits : BaseMenu
{
    public override void Show()
    {
        // The base call must come first, because it only starts a fade while IsVisible is still
        // false.
        base.Show();

        if(!IsVisible)
        {
            IsVisible = true;
        }
    }

    public override void Hide()
    {
        base.Hide();

        if(IsVisible)
        {
            IsVisible = false;
        }
    }

    public override void Localize()
    {
        base.Localize();
        
        LabelCredits.text = Localization.CreditsText.ToUpper();
        LabelCopyright.text = Localization.Common.Copyright.ToUpper();
    }
}
