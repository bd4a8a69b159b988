public static class UIButtonExtensions
{
    /// <summary>
    /// Makes the callback the button's only click handler.
    /// </summary>
    public static void SetEventDelegate(this UIButton button, EventDelegate.Callback callback)
    {
        EventDelegate.Set(button.onClick, callback);
    }
}
