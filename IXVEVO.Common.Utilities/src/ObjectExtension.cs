/*
 * Copies by JSON round trip, so failures return default(T).
 */
namespace IXVEVO.Common.Utilities
{
    public static class ObjectExtension
    {
        public static T Clone<T>(this object obj)
        {
            return Json.Deserialize<T>(Json.Serialize(obj));
        }
    }
}
