/*
 * Splits text into runs of letters and digits and masks a whole run when its lower-cased form
 * contains any root. Separators and punctuation are left as they are.
 */
using System;
using System.Text;

namespace Client.Chat
{
    /// <summary>
    /// Фильтр мата: слова, содержащие один из корней фильтра (список через запятую, пробел или перевод строки), заменяются звёздочками.
    /// Модератор видит текст как есть.
    /// </summary>
    public class Antimat
    {
        private readonly string[] _roots;

        public Antimat(string filter)
        {
            // Roots are lower-cased once here, and empty pieces are dropped. A null or blank
            // filter therefore leaves no roots, and RemoveMat returns the text unchanged.
            _roots = (filter ?? string.Empty).ToLowerInvariant()
                .Split(new[] { ',', ';', '|', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string RemoveMat(string text, bool isModerator)
        {
            if (isModerator || string.IsNullOrEmpty(text) || _roots.Length == 0)
                return text;

            // Stars go into a copy of the same length while the original text is still read for
            // word bounds.
            var sb = new StringBuilder(text);
            var start = 0;
            // i runs one past the end so that a last word with no separator after it is still
            // checked. For example, "ab cd" checks "ab" at i=2 and "cd" at i=5.
            for (var i = 0; i <= text.Length; i++)
            {
                if (i < text.Length && char.IsLetterOrDigit(text[i]))
                    continue;
                // i > start skips the empty runs between adjacent separators.
                if (i > start && IsMat(text.Substring(start, i - start)))
                {
                    for (var j = start; j < i; j++)
                        sb[j] = '*';
                }
                start = i + 1;
            }
            return sb.ToString();
        }

        private bool IsMat(string word)
        {
            word = word.ToLowerInvariant();
            foreach (var root in _roots)
            {
                if (word.Contains(root))
                    return true;
            }
            return false;
        }
    }
}
