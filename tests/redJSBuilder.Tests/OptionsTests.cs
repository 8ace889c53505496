/*
 * These tests check that each setter raises PropertyChanged with its property name, and that the
 * settings survive a Save and Reload. The collection definition puts these tests and the CodePart
 * tests in one group, so they never run at the same time against the shared Options object.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.ComponentModel;
using Xunit;

namespace redJSBuilder.Tests
{
    // Options.instance() is one object for the whole program: its tests don't run in parallel.
    [CollectionDefinition("Options")]
    public class OptionsCollection { }

    [Collection("Options")]
    public class OptionsTests
    {
        [Fact]
        public void SettingAValueRaisesPropertyChangedWithItsName()
        {
            Options options = Options.instance();
            List<string> names = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => names.Add(e.PropertyName);
            options.PropertyChanged += handler;
            options.StartFile = "main.js";
            options.IncludeDrafts = true;
            options.Outputs = new StringCollection();
            options.PropertyChanged -= handler;
            // Reset puts the defaults back so that later tests do not see these values.
            options.Reset();
            Assert.Equal(new[] { "StartFile", "IncludeDrafts", "Outputs" }, names);
        }

        [Fact]
        public void SavedValuesComeBackAndResetGivesEmptyCollections()
        {
            Options options = Options.instance();
            options.Sources = "/tmp/sources";
            options.Copression = true;
            options.CheckedParts = new StringCollection { "main.js", "a.js" };
            // Save writes the values to the user settings store, so the Reload below reads them
            // back instead of the cleared values.
            options.Save();
            options.Sources = "";
            options.Copression = false;
            options.CheckedParts = new StringCollection();
            // Reload discards the three changes made after the Save.
            options.Reload();
            Assert.Equal("/tmp/sources", options.Sources);
            Assert.True(options.Copression);
            Assert.Equal(new[] { "main.js", "a.js" }, options.CheckedParts.Cast<string>());

            // After Reset every collection takes its empty XML default, so it reads as empty
            // rather than null.
            options.Reset();
            Assert.Equal("", options.Sources);
            Assert.Empty(options.Outputs);
            Assert.Empty(options.CheckedParts);
            Assert.Empty(options.ExpandedParts);
        }
    }
}
