using System.Collections.ObjectModel;

namespace redJSBuilder
{
    public class CodePartCollection : ObservableCollection<CodePart>
    {
        /// <summary>
        /// p is a directive's path as written, e.g. " /lib/a.js ". It is normalised as
        /// Builder.getPath does and matched against the end of each part's Path.
        /// </summary>
        public CodePart getCpByRelativePath(string p)
        {
            p = Options.ds + p.Trim().Replace('/', '\\').Trim('\\');
            foreach (CodePart cp in this)
            {
                if (cp.Path.EndsWith(p))
                {
                    return cp;
                }
            }
            return null;
        }
    }
}
