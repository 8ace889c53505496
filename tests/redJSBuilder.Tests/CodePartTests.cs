/*
 * The tests build a temporary source tree whose main.js has four directives: a found require, a
 * missing require, an include with extra spaces and a leading slash, and a draft include. The tree
 * is built with Builder.GetCodePartsTree on a Builder whose constructor is never run. Dispose
 * resets the shared options and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Xunit;

namespace redJSBuilder.Tests
{
    // CodePart reads Options.instance().IncludeDrafts: these tests share it with the Options tests.
    [Collection("Options")]
    public class CodePartTests : IDisposable
    {
        /// <summary>
        /// xUnit creates the class once for each test, so every test gets its own GUID-named
        /// folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // Builder's constructor refreshes the window; the tree is built without it.
        private readonly Builder builder = (Builder)FormatterServices.GetUninitializedObject(typeof(Builder));

        public CodePartTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "lib"));
            // The second directive has no space after the slashes, which the \s* in the pattern
            // allows. The third directive's captured path ends with a space and a CR, because .
            // matches \r.
            File.WriteAllText(Path.Combine(dir, "main.js"),
                "// @require lib/a.js\r\n//@require missing.js\r\n// @include  /lib/b.js \r\n// @include _draft.js\r\nmain();\r\n");
            File.WriteAllText(Path.Combine(dir, "lib", "a.js"), "a();");
            File.WriteAllText(Path.Combine(dir, "lib", "b.js"), "b();");
            File.WriteAllText(Path.Combine(dir, "_draft.js"), "draft();");
        }

        public void Dispose()
        {
            // Resetting here keeps a test that sets IncludeDrafts from affecting the tests that
            // run after it.
            Options.instance().Reset();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void TreeFollowsDirectivesAndMarksMissingParts()
        {
            CodePart root = builder.GetCodePartsTree(Path.Combine(dir, "main.js"), true);
            Assert.True(root.Found);
            Assert.Equal(new[] { "a.js", "missing.js", "b.js", "_draft.js" }, root.RequireCollection.Select(c => c.Name));
            Assert.Equal(new[] { true, false, true, false }, root.RequireCollection.Select(c => c.Found));
            // Only require targets are required. Include targets stay optional even when their
            // file exists.
            Assert.Equal(new[] { true, true, false, false }, root.RequireCollection.Select(c => c.IsRequired));
            // IsEnabled is always the inverse of required in the CodePart constructor.
            Assert.Equal(new[] { false, false, true, true }, root.RequireCollection.Select(c => c.IsEnabled));
            // A part that is missing, or is a draft while drafts are off, gets empty Content.
            Assert.Equal(new[] { "a();", "", "b();", "" }, root.RequireCollection.Select(c => c.Content));

            // Builder looks parts up by the directive's path as written, spaces and CR included.
            string written = root.includeMatches[0].Groups[1].ToString();
            // " /lib/b.js \r" is trimmed, has its slashes turned into backslashes and gets a
            // leading backslash, so it becomes "\lib\b.js" and matches the b.js part.
            Assert.Same(root.RequireCollection[2], root.RequireCollection.getCpByRelativePath(written));
            Assert.Null(root.RequireCollection.getCpByRelativePath("lib/c.js"));
        }

        [Fact]
        public void DraftsAreFoundOnlyWithIncludeDrafts()
        {
            Options.instance().IncludeDrafts = true;
            CodePart draft = builder.GetCodePartsTree(Path.Combine(dir, "main.js"), true).RequireCollection[3];
            Assert.True(draft.Found);
            Assert.Equal("draft();", draft.Content);
        }

        [Fact]
        public void PartMetAgainInACycleIsNotFollowed()
        {
            File.WriteAllText(Path.Combine(dir, "main.js"), "// @require lib/c.js\r\n");
            File.WriteAllText(Path.Combine(dir, "lib", "c.js"), "// @require ../main.js\r\n");
            // main.js requires c.js and c.js requires main.js again, so the second main.js is
            // still found but is not expanded.
            CodePart again = builder.GetCodePartsTree(Path.Combine(dir, "main.js"), true).RequireCollection[0].RequireCollection[0];
            Assert.Equal("main.js", again.Name);
            Assert.True(again.Found);
            Assert.Empty(again.RequireCollection);
        }

        [Fact]
        public void FolderPartHoldsItsFilesAndNoContent()
        {
            CodePart folder = builder.GetCodePartsTree(Path.Combine(dir, "lib"));
            Assert.True(folder.Found);
            Assert.True(folder.IsDirectory);
            Assert.Equal("", folder.Content);
            // The order in which a folder's files are listed is not fixed, so the names are sorted
            // before they are compared.
            Assert.Equal(new[] { "a.js", "b.js" }, folder.RequireCollection.Select(c => c.Name).OrderBy(n => n));
        }
    }
}
