/*
 * The business streams a response can name, with Unknown as the zero value.
 */
namespace ValviRel.Mobile.Models.Response;

public enum BusinessStream
{
    Unknown,
    Security,
    Cleaning
}
