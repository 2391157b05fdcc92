/*
 * Text input capitalisation modes, where Words and Sentences are marked obsolete as iOS only.
 */
namespace ValviRel.Mobile.Enums;

public enum AutoCapitalisation
{
    Default,
    None,
    [Obsolete("iOS only")]
    Words,
    [Obsolete("iOS only")]
    Sentences,
    AllCharacters
}
