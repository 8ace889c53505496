using Microsoft.Ajax.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace redJSBuilder
{
    class Builder : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        
        private Options options;
        private CodePartCollection codeParts;
        public CodePartCollection CodeParts
        {
            get
            {
                return codeParts;
            }
            set
            {
                codeParts = value;
                NotifyPropertyChanged("CodeParts");
            }
        }
        private static long lastBuildingTime;
        private static Builder builderInstance;
        private static bool error = false;
        public static StringCollection lastOutputs = new StringCollection();

        private Builder() //singlton
        {
            options = Options.instance();
            options.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.options_PropertyChanged_Builder);
            lastBuildingTime = UnixTimeNow();
            refresh();

        }
        private void options_PropertyChanged_Builder(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these three options change the tree. Settings such as outputs or compression
            // are read at build time instead.
            if (!e.PropertyName.Equals("Sources") &&
                !e.PropertyName.Equals("StartFile") && 
                !e.PropertyName.Equals("IncludeDrafts"))
            {
                return;
            }
            refresh();            
        }
        public static Builder instance()
        {
            if (builderInstance == null)
            {
                builderInstance = new Builder();
            }
            return builderInstance;
        }

        public void refresh()
        {
            string sfpath = getPath(options.StartFile);
            // Until Sources is chosen, sfpath is "\", the root of the drive: no tree is read then.
            CodePart cp = options.Sources.Length > 0 ? GetCodePartsTree(sfpath, true) : null;
            CodePartCollection cpc = new CodePartCollection();
            // Only a found root is shown. Otherwise the collection stays empty and build
            // reports that there are no components.
            if (cp != null && cp.Found)
            {
                cpc.Add(cp);
            }
            MainWindow.treeIn(cpc); //Вложенность
            MainWindow.expandedPartsToCollection(cpc);
            CodeParts = cpc;
        }

        public Int64 UnixTimeNow()
        {
            // The result is milliseconds since the Unix epoch, based on UTC.
            var timeSpan = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
            return (Int64)timeSpan.TotalMilliseconds;
        }
        /// <summary>
        /// Example: "/lib/a.js" becomes "lib\a.js", then it is joined to path with Options.ds. An
        /// empty path falls back to the Sources root.
        /// </summary>
        public string getPath(string name, string path = "")
        {
            name = name.Replace('/', '\\');
            name = name.Trim('\\');
            if (path.Equals("")) path = options.Sources;
            return path + Options.ds + name;
        }
        /// <summary>
        /// Require targets pass true and include targets pass the default false, as do directory
        /// entries. Directory.GetFiles lists files only, so subfolders are not added. chain holds
        /// the full paths of the parts that lead here: a part met again on it (a cycle) is not
        /// followed, so it has no children and requireMatches stays null.
        /// </summary>
        public CodePart GetCodePartsTree(string path, bool required = false, List<string> chain = null)
        {
            CodePart cp = new CodePart(path, required);
            string fullPath = cp.Found ? Path.GetFullPath(path) : path;
            if (chain == null) chain = new List<string>();
            if (chain.Contains(fullPath)) return cp;
            chain.Add(fullPath);
            if (cp.IsDirectory)
            {
                string[] files = Directory.GetFiles(cp.Path);
                foreach (string s in files)
                {
                    CodePart cpTmp = GetCodePartsTree(s, false, chain);
                    cp.RequireCollection.Add(cpTmp);
                }
            }
            else
            {
                cp.requireMatches = CodePart.require.Matches(cp.Content);
                cp.includeMatches = CodePart.include.Matches(cp.Content);
                
                foreach (System.Text.RegularExpressions.Match m in cp.requireMatches)
                {
                    string p = m.Groups[1].ToString().Trim();
                    string tmp = getPath(p, cp.Directory);
                    if (tmp != "")
                    {
                        CodePart cpTmp = GetCodePartsTree(tmp, true, chain);
                        cp.RequireCollection.Add(cpTmp);
                    }
                }
                foreach (System.Text.RegularExpressions.Match m in cp.includeMatches)
                {
                    string p = m.Groups[1].ToString().Trim();
                    string tmp = getPath(p, cp.Directory);
                    if (tmp != "")
                    {
                        CodePart cpTmp = GetCodePartsTree(tmp, false, chain);
                        cp.RequireCollection.Add(cpTmp);
                    } 
                }
            }
            chain.Remove(fullPath);
            return cp;
        }
        /// <summary>
        /// Directories concatenate only their checked children, in the order Directory.GetFiles
        /// returned them. Files replace each directive with the expanded target. Any missing
        /// required part sets error, and build then writes nothing. A part met again inside
        /// itself is already being built and gives nothing.
        /// </summary>
        private string get(CodePart cp)
        {
            if (!cp.IsDirectory && cp.requireMatches == null) return "";
            string rawDataText = cp.Content;
            if (cp.IsDirectory)
            {
                foreach (CodePart c in cp.RequireCollection)
                {
                    if (c.IsRequired)
                    {
                        rawDataText += get(c);
                    }
                }
            }
            else
            {
                foreach (System.Text.RegularExpressions.Match m in cp.requireMatches)
                {
                    string p = m.Groups[1].ToString();
                    CodePart c = cp.RequireCollection.getCpByRelativePath(p);
                    if (!c.Found)
                    {
                        NotificationAreaIcon.notifyIcon.ShowBalloonTip(1000, "Building", "Required part not found: " + p, System.Windows.Forms.ToolTipIcon.Error);
                        error = true;
                    }
                    else rawDataText = rawDataText.Replace(m.Groups[0].ToString(), get(c));
                }
                foreach (System.Text.RegularExpressions.Match m in cp.includeMatches)
                {
                    string p = m.Groups[1].ToString();
                    CodePart c = cp.RequireCollection.getCpByRelativePath(p);
                    // This reports an error only when the part is not found and is still checked.
                    // An unchecked include is replaced by an empty string.
                    if (!(c.Found || !c.IsRequired))
                    {
                        NotificationAreaIcon.notifyIcon.ShowBalloonTip(1000, "Building", "Required part not found: " + p, System.Windows.Forms.ToolTipIcon.Error);
                        error = true;
                    }
                    else
                    {
                        string content = "";
                        if (c.IsRequired)
                        {
                            content = get(c);
                        }
                        rawDataText = rawDataText.Replace(m.Groups[0].ToString(), content);
                    }
                }
            }
            return rawDataText;
        }
        /// <summary>
        /// Calls within 100 ms of the last build, or of the Builder's creation, are ignored. The
        /// stamp is taken after writing, so the window counts from when the previous build
        /// finished.
        /// </summary>
        public void build()
        {
            if (UnixTimeNow() - lastBuildingTime > 100)
            {
                // error is static and set by get() and by a failed write, so it must be cleared
                // here or one failed build would block every later one.
                error = false;
                lastOutputs = new StringCollection();
                if (codeParts.Count > 0)
                {
                    string rawDataText = get(CodeParts[0]);

                    if (!error)
                    {
                        if (options.Copression) //minify
                        {
                            Minifier minifier = new Minifier();
                            CodeSettings ccsettings = new CodeSettings();
                            ccsettings.LocalRenaming = LocalRenaming.CrunchAll;
                            rawDataText = minifier.MinifyJavaScript(rawDataText, ccsettings);
                        }
                        if (options.CopyrightFile.Length > 0)
                        {
                            string copyfile = options.Sources + Options.ds + options.CopyrightFile;
                            if (System.IO.File.Exists(copyfile))
                            {
                                rawDataText = CodePart.fileReader(copyfile) + rawDataText;
                            }
                        }
                        string filename = Path.GetFileName(options.StartFile);
                        if (options.UniqueOutputName)
                        {
                            string ext = System.IO.Path.GetExtension(options.StartFile);
                            // Puts the millisecond stamp before the extension, e.g. main.js
                            // becomes main_1500000000000.js.
                            filename = filename.Replace(ext, "_" + UnixTimeNow() + ext); 
                        }
                        foreach (string op in options.Outputs)
                        {
                            string outpath = op + Options.ds + filename;
                            try
                            {
                                // The path is recorded before the write, as the write's own
                                // change events may come before it ends. A failing folder is
                                // taken out again and reported, and the other folders are
                                // still written.
                                lastOutputs.Add(outpath);
                                using (StreamWriter outputFile = new StreamWriter(outpath))
                                {
                                    outputFile.Write(rawDataText);
                                }
                            }
                            catch (Exception ex)
                            {
                                lastOutputs.Remove(outpath);
                                NotificationAreaIcon.notifyIcon.ShowBalloonTip(1000, "Building", "Output not written: " + ex.Message, System.Windows.Forms.ToolTipIcon.Error);
                                error = true;
                            }
                        }
                        if (!error) NotificationAreaIcon.notifyIcon.ShowBalloonTip(1000, "Building", "Builded successfully!", System.Windows.Forms.ToolTipIcon.Info);

                    }
                }
                else
                {
                    NotificationAreaIcon.notifyIcon.ShowBalloonTip(1000, "Building", "No compenents to build!", System.Windows.Forms.ToolTipIcon.Error);
                }
                // The stamp is also updated when there is nothing to build, which restarts the 100
                // ms window.
                lastBuildingTime = UnixTimeNow();
            }
        }
        public void setCheck(CodePartCollection cpc, bool n)
        {
            foreach (CodePart cp in cpc)
            {
                // Disabled parts keep their check state, but the recursion still reaches their
                // children.
                if (cp.IsEnabled) cp.IsRequired = n;
                setCheck(cp.RequireCollection, n);
            }
        }
        public void setExpand(CodePartCollection cpc, bool n)
        {
            foreach (CodePart cp in cpc)
            {
                cp.IsNodeExpanded = n;
                setExpand(cp.RequireCollection, n);
            }
        }
    }
}
