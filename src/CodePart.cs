using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;

namespace redJSBuilder
{
    /// <summary>
    /// A file or folder of the sources. Directives are line comments: "// @require path" and
    /// "// @include path"; group 1 is the path, relative to the file's folder.
    /// </summary>
    public class CodePart : INotifyPropertyChanged
    {
        public static Regex require = new Regex(@"//\s*@require\s+(.+)");
        public static Regex include = new Regex(@"//\s*@include\s+(.+)");

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public string Path { get; private set; }
        public string Name { get; private set; }
        public string Directory { get; private set; }
        public bool IsDirectory { get; private set; }
        public bool Found { get; private set; }
        public string Content { get; private set; }
        public bool IsEnabled { get; private set; }
        public CodePartCollection RequireCollection { get; private set; }
        public MatchCollection requireMatches;
        public MatchCollection includeMatches;

        private bool isRequired;
        public bool IsRequired
        {
            get { return isRequired; }
            set
            {
                isRequired = value;
                NotifyPropertyChanged("IsRequired");
            }
        }
        private bool isNodeExpanded;
        public bool IsNodeExpanded
        {
            get { return isNodeExpanded; }
            set
            {
                isNodeExpanded = value;
                NotifyPropertyChanged("IsNodeExpanded");
            }
        }

        /// <summary>
        /// required is true for require targets and the start file: such a part is checked and
        /// can't be unchecked. A draft, a part whose name starts with "_", counts as not found
        /// while the option Include drafts is off.
        /// </summary>
        public CodePart(string path, bool required)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(path);
            Directory = System.IO.Path.GetDirectoryName(path);
            IsRequired = required;
            IsEnabled = !required;
            RequireCollection = new CodePartCollection();
            bool draft = Name.StartsWith("_") && !Options.instance().IncludeDrafts;
            bool folder = System.IO.Directory.Exists(path);
            Found = !draft && (folder || File.Exists(path));
            IsDirectory = Found && folder;
            Content = Found && !IsDirectory ? fileReader(path) : "";
        }

        public static string fileReader(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
