using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// A numbered file name in a folder, "Base_0001.jpg", that moves on to the next number for each
    /// new file (grabbed stills). Numbers that a file in the folder already has are skipped; with
    /// Fills_In_Sequence_Gaps a free number below the current one is taken first.
    /// </summary>
    public class AutoIncrementFilename
    {
        private static readonly Regex NumberedName = new Regex(@"^(?<base>.*)_(?<number>\d+)$");

        private string m_Base = string.Empty;
        private int m_Number = 1;

        /// <summary>
        /// The folder of the files.
        /// </summary>
        public string Path { get; set; } = string.Empty;

        /// <summary>
        /// The extension with its dot (".jpg").
        /// </summary>
        public string Extension { get; set; } = string.Empty;

        public bool Fills_In_Sequence_Gaps { get; set; }

        /// <summary>
        /// The name without its number.
        /// </summary>
        public string Base_Filename
        {
            get { return m_Base; }
        }

        /// <summary>
        /// The numbered name without extension. Setting a name that ends in "_number" takes that
        /// number; any other name starts at the first free number.
        /// </summary>
        public string Filename
        {
            get { return string.Format(CultureInfo.InvariantCulture, "{0}_{1:0000}", m_Base, m_Number); }
            set
            {
                string name = value ?? string.Empty;
                Match match = NumberedName.Match(name);
                int number;
                if (match.Success && int.TryParse(match.Groups["number"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                {
                    m_Base = match.Groups["base"].Value;
                    m_Number = Math.Max(1, number);
                }
                else
                {
                    m_Base = name;
                    m_Number = 1;
                    SkipTakenNumbers();
                }
            }
        }

        public string Filename_with_Path
        {
            get { return System.IO.Path.Combine(Path ?? string.Empty, Filename + Extension); }
        }

        /// <summary>
        /// Moves on to the next number that no file in the folder has; with restart the search
        /// starts again from the first number.
        /// </summary>
        public void IncreaseFileNumber(bool restart)
        {
            if (restart)
            {
                m_Number = 1;
            }
            else if (Fills_In_Sequence_Gaps)
            {
                int free = 1;
                while (free < m_Number && File.Exists(NameFor(free)))
                    free++;
                m_Number = free < m_Number ? free : m_Number + 1;
            }
            else
            {
                m_Number++;
            }
            SkipTakenNumbers();
        }

        private void SkipTakenNumbers()
        {
            while (File.Exists(NameFor(m_Number)))
                m_Number++;
        }

        private string NameFor(int number)
        {
            return System.IO.Path.Combine(Path ?? string.Empty,
                string.Format(CultureInfo.InvariantCulture, "{0}_{1:0000}{2}", m_Base, number, Extension));
        }
    }
}
