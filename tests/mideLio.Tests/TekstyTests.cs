using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using mideLio.Languages;
using Xunit;

namespace mideLio.Tests
{
    public class TekstyTests
    {
        /// <summary>
        /// NonPublic is included so that internal resource properties are checked too.
        /// </summary>
        static PropertyInfo[] Teksty(System.Type klasa)
        {
            return klasa.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).ToArray();
        }

        [Fact]
        public void KazdyTekstJestPoPolskuIPoAngielsku()
        {
            // Resources is looked up by name in Lang's assembly.
            System.Type zasoby = typeof(Lang).Assembly.GetType("mideLio.Properties.Resources");
            CultureInfo byla = Thread.CurrentThread.CurrentUICulture;
            // Under pl-PL the properties return the Polish texts.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl-PL");
            try
            {
                foreach (PropertyInfo p in Teksty(typeof(Lang)).Concat(Teksty(zasoby)))
                    Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = byla;
            }

            // The English satellite itself, with no fallback to the Polish texts.
            ResourceSet en = Lang.ResourceManager.GetResourceSet(new CultureInfo("en"), true, false);
            // With tryParents false, a missing English satellite gives null instead of falling
            // back to Polish.
            Assert.NotNull(en);
            foreach (PropertyInfo p in Teksty(typeof(Lang)))
                Assert.False(string.IsNullOrEmpty(en.GetString(p.Name)), p.Name);
            // A spot check that the value really is English and not a copy of the Polish text.
            Assert.Equal("Next", en.GetString("btnDalej"));
        }
    }
}
