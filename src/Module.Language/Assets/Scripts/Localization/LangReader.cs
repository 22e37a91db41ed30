using System.Collections.Generic;
using Common.Nexus;

namespace Common.Localization
{
    /// <summary>Reads a language file: "[Section]" lines open a section, "Key=Text" lines give the text of "Section.Key"
    /// ("\n" in a text is a line break); blank lines and lines starting with '#' or ';' are skipped.</summary>
    public class LangReader
    {
        private readonly ILogger _log;
        private readonly string _text;

        public LangReader(LogMaker.Factory loggerFactory, string text)
        {
            _log = LogMaker.GetClassLogger(loggerFactory, typeof(LangReader));
            _text = text ?? string.Empty;
        }

        public IEnumerable<KeyValuePair<string, string>> Read()
        {
            string section = null;
            var lines = _text.Split('\n');
            for (int i = 0; i < lines.Length; ++i)
            {
                var line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#' || line[0] == ';')
                    continue;
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                var eq = line.IndexOf('=');
                if (eq <= 0)
                {
                    _log.Warn("language file line {0} is not \"Key=Text\": {1}", i + 1, line);
                    continue;
                }
                var key = line.Substring(0, eq).Trim();
                if (!string.IsNullOrEmpty(section))
                    key = section + "." + key;
                yield return new KeyValuePair<string, string>(key, line.Substring(eq + 1).Trim().Replace("\\n", "\n"));
            }
        }
    }
}
