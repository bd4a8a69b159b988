using System;

/// <summary>
/// Holds the language the app shows, the Configuration's default language; Localize tells the
/// listeners the language to show.
/// </summary>
public class LocalizationManager : BaseGenericSingleton<LocalizationManager>
{
    public class LocalizationArgs : EventArgs
    {
        public LocalizationArgs(Language language)
        {
            Language = language;
        }

        public Language Language { get; private set; }
    }

    public event EventHandler<LocalizationArgs> Localize;

    public Language CurrentLanguage { get; private set; }

    protected override void UniqueAwake()
    {
        base.UniqueAwake();
        CurrentLanguage = Configuration.Instance.defaultLanguage;
    }
}
