using ZenmeNia.Localization;

/// <summary>
/// The game's texts by key, from the current language.
/// </summary>
public static class GameLocalization
{
    public static string Get(string key)
    {
        return TallenorLocalization.Get(key);
    }
}
