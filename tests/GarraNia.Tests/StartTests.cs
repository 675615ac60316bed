namespace GarraNia.Tests
{
    using System.Collections;
    using System.Linq;
    using System.Resources;
    using Xunit;

    public class StartTests
    {
        /// <summary>
        /// Main's InitializeComponent loads app.baml and App.xaml's StartupUri loads window1.baml: both
        /// must be compiled into the program's resources, or the start throws before the window opens.
        /// </summary>
        [Fact]
        public void TheProgramHoldsTheViewsItsStartLoads()
        {
            using (ResourceReader reader = new ResourceReader(
                typeof(GarraNia.AppClass).Assembly.GetManifestResourceStream("GarraNia.g.resources")))
            {
                string[] names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToArray();
                Assert.Contains("app.baml", names);
                Assert.Contains("window1.baml", names);
            }
        }
    }
}
