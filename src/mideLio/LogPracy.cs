/*
 * Static file logger that appends each message as a timestamped, type-prefixed line to a per-day
 * text file under logDir. It writes only while czyWlaczony is true, and debug messages also need
 * trybDebug. Every write calls TworzKatalog first, which recomputes the file name from today's
 * date, so logging moves to a new file after midnight; it also creates the directory and the file
 * when they are missing. All I/O errors are swallowed, so logging never throws to callers and
 * failed lines are lost.
 */
using System;
using System.Linq;
using System.IO;

namespace mideLio
{
    public static class LogPracy
    {
        static string src;
        static string nazwa = "mideLio";

        public static string logDir = @"C:\" + nazwa + "Log";
        public static bool czyWlaczony = false;
        public static bool trybDebug = false;

        protected enum TypKomunikatu
        {
            OK,
            Error,
            Debug
        };

        /// <summary>
        /// A path of two characters or fewer, such as "" or "C:", falls back to the default
        /// C:\mideLioLog. A null _dir throws.
        /// </summary>
        public static void setEnv(string _dir, bool _czyWl)
        {
            if (_dir.Length > 2)
                logDir = _dir;
            else
                logDir = @"C:\" + nazwa + "Log";

            czyWlaczony = _czyWl;
        }

        static void TworzKatalog()
        {
            try
            {
                // Month and day are not zero-padded, so 5 March 2024 gives mideLio_2024_3_5.txt,
                // and names do not sort by date.
                src = logDir + @"\" + nazwa + @"_" + DateTime.Today.Year + @"_" + DateTime.Today.Month + @"_" + DateTime.Today.Day + @".txt";
                if (!Directory.Exists(logDir))
                    Directory.CreateDirectory(logDir);

                if (!File.Exists(src))
                {
                    // Creates an empty file. The appending FileStream in zapisz would also create
                    // one.
                    using (FileStream fs = File.Create(src))
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void zapiszError(string message)
        {
            zapisz(TypKomunikatu.Error, message);
        }

        public static void zapiszOk(string message)
        {
            zapisz(TypKomunikatu.OK, message);
        }

        public static void zapiszDebug(string message)
        {
            if (trybDebug) zapisz(TypKomunikatu.Debug, message);
        }

        static void zapisz(TypKomunikatu typ, string message)
        {
            string prefix = "";

            // Each prefix is seven characters long, so messages line up after the timestamp.
            if (typ == TypKomunikatu.OK)
                prefix = " OK    ";
            else if (typ == TypKomunikatu.Error)
                prefix = " ERROR ";
            else if (typ == TypKomunikatu.Debug)
                prefix = " DEB   ";

            
            if (czyWlaczony)
            {
                try
                {

                    // If TworzKatalog fails before setting src, src keeps its earlier value or
                    // null. The FileStream then throws into the empty catch.
                    TworzKatalog();
                    using (FileStream fs1 = new FileStream(src, FileMode.Append, FileAccess.Write))
                    using (StreamWriter sw = new StreamWriter(fs1))
                    {
                        sw.WriteLine(DateTime.Now.ToString() + prefix + message);
                        sw.Flush();
                    }
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
