/*
 * Adds HasValue, which is true for any object that isn't null.
 */
namespace Assets.Core.Extensions
{
    public static class GeneralObjectExtension
    {
        public static bool HasValue(this object obj)
        {
            return obj != null;
        }
    }
}
