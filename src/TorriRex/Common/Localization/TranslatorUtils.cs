using System.Text;

namespace Common.Localization
{
    public static class TranslatorUtils
    {
        /// <summary>
        /// Replaces each [Key] of the template by its text in the language (a key without text stays
        /// as it is), then fills the {0}, {1}... places with the arguments.
        /// </summary>
        public static string Render(Translator t, string lang, string template, object[] args)
        {
            var sb = new StringBuilder();
            var pos = 0;
            while (pos < template.Length)
            {
                var open = template.IndexOf('[', pos);
                var close = open < 0 ? -1 : template.IndexOf(']', open + 1);
                if (close < 0)
                {
                    sb.Append(template, pos, template.Length - pos);
                    break;
                }
                sb.Append(template, pos, open - pos);
                var key = template.Substring(open + 1, close - open - 1);
                sb.Append(t(lang, key) ?? template.Substring(open, close - open + 1));
                pos = close + 1;
            }
            return args != null && args.Length > 0 ? string.Format(sb.ToString(), args) : sb.ToString();
        }
    }
}
