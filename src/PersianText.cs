/// <summary>
/// The game's access to Skill.Framework.Text.Persian: digits become Persian digits, other
/// characters stay as they are.
/// </summary>
public static class PersianText
{
    public static string Convert(string text)
    {
        return Skill.Framework.Text.Persian.Convert(text);
    }
}
