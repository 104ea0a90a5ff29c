// Stands in for the Crosstales Bad Word Filter (Crosstales.BWF): finds the words of a small list (badwords.txt) in a text.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Crosstales.BWF.Model
{
    public enum ManagerMask { BadWord }
}

namespace Crosstales.BWF
{
    public static class BWFManager
    {
        static HashSet<string> _badWords;

        /// <summary>Whole words only, ignoring case.</summary>
        public static bool Contains(string text, Model.ManagerMask mask)
        {
            if (_badWords == null)
            {
                using (Stream stream = typeof(BWFManager).Assembly.GetManifestResourceStream("BadWordFilter.badwords.txt"))
                {
                    _badWords = new HashSet<string>(Regex.Split(new StreamReader(stream).ReadToEnd(), "\\s+").Where(w => w.Length > 0));
                }
            }
            return Regex.Split(text.ToLowerInvariant(), "[^a-z0-9]+").Any(_badWords.Contains);
        }
    }
}
