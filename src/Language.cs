/// <summary>
/// Languages LocalizationManager can hold; EN is the only value.
/// </summary>
public enum Language
{
    EN,
}
