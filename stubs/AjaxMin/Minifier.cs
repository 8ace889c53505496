// Stand-in for the Microsoft Ajax Minifier package (AjaxMin), which the NuGet registry here does
// not serve. It holds only the members that Builder.build calls and hands the minification on to
// the NUglify package.
using System;

namespace Microsoft.Ajax.Utilities
{
    public enum LocalRenaming
    {
        CrunchAll
    }

    public class CodeSettings
    {
        public LocalRenaming LocalRenaming { get; set; }
    }

    public class Minifier
    {
        public string MinifyJavaScript(string source, CodeSettings codeSettings)
        {
            NUglify.JavaScript.CodeSettings settings = new NUglify.JavaScript.CodeSettings();
            settings.LocalRenaming = (NUglify.JavaScript.LocalRenaming)Enum.Parse(typeof(NUglify.JavaScript.LocalRenaming), codeSettings.LocalRenaming.ToString());
            return NUglify.Uglify.Js(source, settings).Code;
        }
    }
}
