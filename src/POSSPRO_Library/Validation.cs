/*
 * Turns the string "0" into empty; other values, null included, pass unchanged.
 */
namespace POSSPRO_Library
{
    public static class Validation
    {
        public static string IfStringIsZeroReturnEmptyString(string value)
        {
            return value == "0" ? string.Empty : value;
        }
    }
}
