/*
 * Treats a null sequence or an empty one as empty, and stops enumerating at the first item.
 */
namespace ValviRel.Mobile.Extensions;

using System.Collections;

public static class IEnumerableExtensions
{
    public static bool IsNullOrEmpty(this IEnumerable source)
    {
        if (source != null)
        {
            foreach (var _ in source)
            {
                return false;
            }
        }

        return true;
    }
}
