using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// An UI message box which could show messages as story, and ask questions with multiple answer options. Callback method could be invoked for processing.
/// </summary>
public class MessageBox : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// The delay between every single word in monologue
    /// </summary>
    private const float WordTimeout = 0.08f;

    #region UI Fields

    /// <summary>
    /// A reference to the Heading <see cref="Text"/>
    /// </summary>
    public Text Message;

    /// <summary>
    /// A reference to the positive <see cref="Button"/>
    /// </summary>
    public Button ButtonPositive;

    /// <summary>
    /// A reference to the negative <see cref="Button"/>
    /// </summary>
    public Button ButtonNegative;

    /// <summary>
    /// A reference to the third <see cref="Button"/>
    /// </summary>
    public Button ButtonAlternative;

    /// <summary>
    /// A reference to frame button, which pauses story monologue for single click
    /// </summary>
    public Button FrameButton;

    /// <summary>
    /// A reference to the label of the positive <see cref="Button"/>
    /// </summary>
    public Text LabelPositive;

    /// <summary>
    /// A reference to the label of the negative <see cref="Button"/>
    /// </summary>
    public Text LabelNegative;

    /// <summary>
    /// A reference to the label of the alternative <see cref="Button"/>
    /// </summary>
    public Text LabelAlternative;

    /// <summary>
    /// A reference to the space between <see cref="ButtonNegative"/> and <see cref="ButtonAlternative"/>
    /// </summary>
    public RectTransform Gap;

    /// <summary>
    /// A reference to the line in the bottom of alternative buttons.
    /// </summary>
    public RectTransform BottomLine;

    /// <summary>
    /// A reference to the <see cref="CanvasGroup"/> of <b>DialogBox</b>
    /// </summary>
    public CanvasGroup Group;

    #endregion Fields

    #region Non UI Fields

    /// <summary>
    /// Current style of the dialog.
    /// <seealso cref="DialogStyle"/>
    /// </summary>
    private DialogStyle _style;

    /// <summary>
    /// Cached <see cref="DialogCallback"/> if any.
    /// </summary>
    private DialogCallback _callback;

    /// <summary>
    /// The time of <paramref name="Visible"/> changed. Used for drawing transitions.
    /// </summary>
    private float _stateChanged;

    /// <summary>
    /// The message is currently speaking. If user pressed frame button might contents multiple strings in concatenated word by word.
    /// </summary>
    private string _currentMessage;

    /// <summary>
    /// The current length of the current message to provide format for reading speed.
    /// </summary>
    private int _currentLength;

    /// <summary>
    /// Is the <see cref="RectTransform"/> of the <b>MessageBox</b> can be updated.
    /// </summary>
    private bool _updateTransform;

    /// <summary>
    /// The running <see cref="Tell"/> coroutine.
    /// </summary>
    private Coroutine _tell;

    #endregion Non UI Fields

    #endregion Fields

    #region Properties

    /// <summary>
    /// A reference to the <see cref="Queue{String}"/> for monologue
    /// </summary>
    private readonly Queue<string> _messages = new Queue<string>();

    /// <summary>
    /// <b>True</b> if <b>MessageBox</b> visible now.
    /// </summary>
    public bool Visible { get; protected set; }

    #endregion Properties

    #region Events

    public delegate void DialogEvent(MessageBox box, bool visible);

    public DialogEvent OnDialogEvent;

    #endregion Events

    #region Delegates

    /// <summary>
    /// The delegate to invoke on closing dialogs with results.
    /// </summary>
    /// <param name="result">Combinations for dialogs with yes, no and 3rd option.</param>
    public delegate void DialogCallback(DialogResult result);

    #endregion Delegates

    #region Enums

    /// <summary>
    /// Internal enum to switch callback invokes.
    /// </summary>
    public enum DialogResult
    {
        None = 0,
        Yes = 1,
        No = 2,
        ThirdOption = 3
    }

    /// <summary>
    /// The internal style of the <b>MessageBox</b>
    /// </summary>
    enum DialogStyle
    {
        Information = 0x00,
        YesNo = 0x01,
        YesNoWithOption = 0x02
    }

    #endregion Enums

    #region Methods

    /// <summary>
    /// Shows the <b>DialogBox</b>. 
    /// </summary>
    public void Show()
    {
        if (!Visible)
        {
            Visible = true;
            Group.blocksRaycasts = true;
            Group.interactable = true;
            _stateChanged = Time.time;
            _updateTransform = true;

            RaiseDialogEvent();
        }
    }

    /// <summary>
    /// Hides the <b>DialogBox</b>
    /// </summary>
    public void Hide()
    {
        if (Visible)
        {
            _messages.Clear();
            Visible = false;
            Group.blocksRaycasts = false;
            Group.interactable = false;
            _stateChanged = Time.time;
            _updateTransform = true;

            RaiseDialogEvent();
        }
    }

    /// <summary>
    /// Raises the dialog event.
    /// </summary>
    protected void RaiseDialogEvent()
    {
        if (OnDialogEvent != null)
        {
            OnDialogEvent(this, Visible);
        }
    }

    /// <summary>
    /// Enable bottom buttons
    /// </summary>
    /// <param name="enable"><b>True</b> if to enable</param>
    protected void EnableButtons(bool enable)
    {
        BottomLine.gameObject.SetActive(enable);

        ButtonPositive.gameObject.SetActive(enable);
        ButtonNegative.gameObject.SetActive(enable);
        ButtonAlternative.gameObject.SetActive(enable);
        Gap.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Asks the user for the with caption 
    /// </summary>
    /// <param name="message">The question to ask</param>
    /// <param name="captions">The captions of buttons. Length must be less or equal than 3</param>
    /// <param name="callback"><see cref="DialogCallback"/> will be called if user chose one of the buttons or pressed <see cref="Button.onClick"/></param>
    public void Ask(string message, string[] captions, DialogCallback callback)
    {
        // A new question is ignored while any message is still queued, so a running story is never
        // replaced.
        if (_messages.Count == 0)
        {
            _callback = callback;
            _messages.Enqueue(message);

            _currentLength = message.Length;
            Message.text = message;
            EnableButtons(true);

            // With fewer than 2 captions the style and labels from the previous dialog are left as
            // they were.
            if (captions.Length == 2)
            {
                _style = DialogStyle.YesNo;
                LabelPositive.text = captions[0];
                LabelNegative.text = captions[1];
                // With two captions the third button and its gap are hidden again after
                // EnableButtons has turned them on.
                ButtonAlternative.gameObject.SetActive(false);
                Gap.gameObject.SetActive(false);
            }
            else if (captions.Length > 2)
            {
                _style = DialogStyle.YesNoWithOption;
                LabelPositive.text = captions[0];
                LabelNegative.text = captions[1];
                LabelAlternative.text = captions[2];
            }

            Show();
        }
    }

    /// <summary>
    /// Tells a story.
    /// </summary>
    /// <param name="callback"><see cref="DialogCallback"/> will be called if user pressed <see cref="Button.onClick"/></param>
    /// <param name="monologue">The monologue to speak, strings will be devided to words. space separator is allowed.</param>
    public void TellStory(DialogCallback callback, params string[] monologue)
    {
        // Like Ask, a story is dropped while another is still queued.
        if (_messages.Count == 0)
        {
            foreach (string message in monologue)
            {
                _messages.Enqueue(message);
            }

            EnableButtons(false);
            _callback = callback;
            _style = DialogStyle.Information;
            Show();
            // A story told from the last one's callback stops the last one's Tell, so only one
            // drives the text.
            if (_tell != null)
                StopCoroutine(_tell);
            _tell = StartCoroutine(Tell());
        }
    }

    /// <summary>
    /// Closes the dialog with callback.
    /// </summary>
    /// <param name="result">Results enum.</param>
    private void CloseDialog(DialogResult result)
    {
        if (_callback != null)
        {
            // The callback is cleared at once so a second click can't raise it twice before the
            // end of frame.
            StartCoroutine(RaiseCallback(_callback, result));
            _callback = null;
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Asyncs methog to raise callback on end of frame.
    /// </summary>
    /// <param name="callback">The <see cref="DialogCallback"/> to raise on the end of frame.</param>
    /// <param name="result">The result to pass to the <see cref="DialogCallback"/></param>
    private IEnumerator RaiseCallback(DialogCallback callback, DialogResult result)
    {
        // Waiting for the end of the frame lets the current click finish before the box hides and
        // the callback, which may open a new dialog, runs.
        yield return new WaitForEndOfFrame();
        // Hide comes before the callback so the queue is empty again and the callback can show a
        // new message.
        Hide();
        callback(result);
    }

    /// <summary>
    /// Provides monologue functionality. Splits streaming message into words device by space and add some delay between every word.
    /// </summary>
    private IEnumerator Tell()
    {
        yield return new WaitForEndOfFrame();
        string current = string.Empty;
        _currentLength = 0;
        _currentMessage = string.Empty;
        Message.text = string.Empty;

        while (_messages.Count > 0)
        {
            yield return new WaitForSeconds(WordTimeout);

            if (_messages.Count > 0)
            {
                // A new message starts with no visible text, because _currentLength was set to 0
                // on the frame click.
                if (!current.Equals(_messages.Peek()))
                {
                    current = _messages.Peek();
                    _currentMessage = _messages.Peek();
                }
                else if (_currentLength < current.Length)
                {
                    // The search starts one past the current end so the same space isn't found
                    // again; the whole text shows once no space is left.
                    int spacePos = current.IndexOf(' ', _currentLength + 1);
                    _currentLength = (spacePos != -1) ? spacePos : current.Length;
                }
            }

            // The length is clamped because a click can set _currentLength before _currentMessage
            // is switched to the next message.
            Message.text = _currentMessage.Substring(0, Mathf.Min(_currentLength, _currentMessage.Length));
            yield return null;
        }
    }

    #endregion Methods

    #region Callbacks

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    protected void Awake()
    {
        FrameButton.onClick.AddListener(() => OnButtonClick(FrameButton));
        ButtonPositive.onClick.AddListener(() => OnButtonClick(ButtonPositive));
        ButtonNegative.onClick.AddListener(() => OnButtonClick(ButtonNegative));
        ButtonAlternative.onClick.AddListener(() => OnButtonClick(ButtonAlternative));
    }

    /// <summary>
    /// Update is called every frame, if the <see cref="UnityEngine.MonoBehaviour"/> is enabled.
    /// </summary>
    protected void Update()
    {
        if (_updateTransform)
        {
            // The scale animation runs for 0.7 seconds; the time is capped so the easing ends
            // exactly at its final value.
            float animationValue = Mathf.Min(Time.time - _stateChanged, Global.UITransitionTime);
            float step = animationValue / Global.UITransitionTime;

            RectTransform rt = GetComponent<RectTransform>();

            if (Visible)
            {
                rt.localScale = Vector3.one * (float)Easing.ElasticEaseOut(animationValue, 0d, 1d, Global.UITransitionTime);
            }
            else
            {
                rt.localScale = Vector3.one * (float)Easing.QuadEaseIn(animationValue, 1d, -1d, Global.UITransitionTime);
            }

            // Because the time is capped, step reaches exactly 1 and the animation stops.
            if (step == 1f)
            {
                _updateTransform = false;
            }
        }
    }

    /// <summary>
    /// An event handler for all dialog buttons and message box frame.
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    protected void OnButtonClick(Button sender)
    {
        if (Visible)
        {
            if (_style == DialogStyle.Information)
            {
                if (sender == FrameButton)
                {
                    if (_messages.Count > 0)
                    {
                        string current = _messages.Peek();
                        // The first click shows the whole message; a click on a fully shown
                        // message moves to the next one.
                        if (_currentLength < current.Length)
                        {
                            _currentLength = current.Length;
                        }
                        else if (_currentLength == current.Length)
                        {
                            _messages.Dequeue();
                            _currentLength = 0;
                            if (_messages.Count == 0)
                            {
                                // The dialog closes only after the last message is skipped.
                                CloseDialog(DialogResult.None);
                            }
                        }
                    }
                }
            }
            else
            {
                if (sender == ButtonPositive)
                {
                    CloseDialog(DialogResult.Yes);
                }
                else if (sender == ButtonNegative)
                {
                    CloseDialog(DialogResult.No);
                }
                else if (sender == ButtonAlternative)
                {
                    CloseDialog(DialogResult.ThirdOption);
                }
            }
        }
    }

    #endregion Callbacks
}
