// ReSharper disable once CheckNamespace
namespace Unity.Localization
{
    /// <summary>
    /// String extensions that treat the string as a key and look it up through the Lang singleton,
    /// creating it on first use.
    /// </summary>
    public static class LangUtils
    {
        public static string Lang(this string s)
        {
            return Unity.Localization.Lang.Instance[s];
        }

        public static string Lang<TArg0>(this string s, TArg0 arg0)
        {
            return Unity.Localization.Lang.Instance.Format(s, arg0);
        }

        public static string Lang<TArg0, TArg1>(this string s, TArg0 arg0, TArg1 arg1)
        {
            return Unity.Localization.Lang.Instance.Format(s, arg0, arg1);
        }

        public static string Lang<TArg0, TArg1, TArg2>(this string s, TArg0 arg0, TArg1 arg1, TArg2 arg2)
        {
            return Unity.Localization.Lang.Instance.Format(s, arg0, arg1, arg2);
        }

        /// <summary>
        /// With zero to three arguments the overloads above are chosen; this form handles four or
        /// more arguments or an explicit object array.
        /// </summary>
        public static string Lang(this string s, params object[] args)
        {
            return Unity.Localization.Lang.Instance.Format(s, args);
        }
    }
}
