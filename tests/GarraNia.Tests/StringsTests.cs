/*
 * Scans every .cs file under src for GetString("TXT_...") calls with a literal key. Each distinct
 * key must resolve in the GarraNia.Strings resources, so code that reads a missing key fails here.
 */
namespace GarraNia.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Text.RegularExpressions;
    using Xunit;

    public class StringsTests
    {
        [Fact]
        public void EveryKeyTheCodeReads_IsInStrings()
        {
            DirectoryInfo root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the test output folder until it finds a folder holding src/GarraNia,
            // which is treated as the source root.
            while (root != null && !Directory.Exists(Path.Combine(root.FullName, "src", "GarraNia")))
                root = root.Parent;
            Assert.NotNull(root);

            Regex getString = new Regex("GetString\\(\"(TXT_[A-Z0-9_]*)\"");
            string[] keys = Directory.GetFiles(Path.Combine(root.FullName, "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(f => getString.Matches(File.ReadAllText(f)).Cast<Match>())
                .Select(m => m.Groups[1].Value)
                .Distinct()
                .ToArray();
            // An empty key list would make the check below pass without testing anything, for
            // example when the regex or the path stops matching.
            Assert.NotEmpty(keys);

            ResourceManager resources = new ResourceManager("GarraNia.Strings", typeof(GarraNia.AppClass).Assembly);
            string[] missing = keys.Where(k => resources.GetString(k, CultureInfo.InvariantCulture) == null).ToArray();
            Assert.Empty(missing);
        }
    }
}
