/// <summary>
/// Describes one popup: a title, content, and up to three buttons, plus an action run when it
/// closes. A button's label is looked up only when its action is non-null, so a null label marks a
/// button PopupScript hides.
/// </summary>
public class PopupItem
{
    public string Title { get; private set; }
    public string Content { get; private set; }
    public string LeftLabel { get; private set; }
    public string CenterLabel { get; private set; }
    public string RightLabel { get; private set; }
    public System.Action LeftAction { get; private set; }
    public System.Action CenterAction { get; private set; }
    public System.Action RightAction { get; private set; }
    public System.Action ClosedAction { get; private set; }

   

    /// <summary>
    /// The label keys are used only for buttons that have an action; for the others, the label
    /// stays null.
    /// </summary>
    public PopupItem(string title, string content, StringsKeys leftLabel, System.Action leftAction, StringsKeys centerLabel, System.Action centerAction, StringsKeys rightLabel, System.Action rightAction, System.Action closedAction)
    {
        this.Title = title;
        this.Content = content;

        this.LeftAction = leftAction;
        if (this.LeftAction != null)
        {
            this.LeftLabel = Strings.Get(leftLabel);
        }
        this.CenterAction = centerAction;
        if (this.CenterAction != null)
        {
            this.CenterLabel = Strings.Get(centerLabel);
        }
        this.RightAction = rightAction;
        if (rightAction != null)
        {
            this.RightLabel = Strings.Get(rightLabel);
        }

        this.ClosedAction = closedAction;
    }
    /// <summary>
    /// Two-button form with left and right; the center gets a null action, so its StringsKeys.Free
    /// key is never looked up.
    /// </summary>
    public PopupItem(string title, string content, StringsKeys leftLabel, System.Action leftAction, StringsKeys rightLabel, System.Action rightAction, System.Action closedAction)
        : this(title, content, leftLabel, leftAction, StringsKeys.Free, null, rightLabel, rightAction, closedAction)
    {
        
    }

    /// <summary>
    /// Single-button form with only the center button; the left and right actions are null, so
    /// those buttons are hidden.
    /// </summary>
    public PopupItem(string title, string content, StringsKeys centerLabel, System.Action centerAction, System.Action closedAction)
        : this(title, content, StringsKeys.Free, null, centerLabel, centerAction, StringsKeys.Free, null, closedAction)
    {

    }
}
