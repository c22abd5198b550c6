/*
 * Provides one helper that always reports no medium trust.
 */
namespace Community.CsharpSqlite
{
    static class HelperMethods
    {
        /// <summary>
        /// Returns a constant; nothing about the runtime is checked.
        /// </summary>
        public static bool IsRunningMediumTrust() { return false;  }
    }
}
