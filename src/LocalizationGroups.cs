/// <summary>
/// Dictionary indices of Localization.GetText(key, dictionaryIndex). The language's dictionaries
/// are listed in this order; an index past the last one reads the last one.
/// </summary>
public static class LocalizationGroups
{
    /// <summary>
    /// Texts of the menus and dialogs.
    /// </summary>
    public const int UI = 1;
}
