/*
 * Options keeps one shared settings object that instance() creates on the first call, so CodePart,
 * CodePartCollection and the tests all read the same values. Each property reads and writes the
 * settings store under a key equal to its own name, and its attribute gives a default as a string
 * that is converted to the property's type. StartUpPath is the only value not stored; it comes
 * from the WinForms application each time.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace redJSBuilder
{
    /// <summary>
    /// The user settings. Setting a value raises PropertyChanged with its name; Save() keeps them
    /// for the next start. The collections default to empty, never null.
    /// </summary>
    class Options : ApplicationSettingsBase
    {
        /// <summary>
        /// CodePartCollection puts this backslash in front of a normalised path, so a path matches
        /// only whole folder names: "\lib\a.js" matches "C:\src\lib\a.js" but not
        /// "C:\src\xlib\a.js".
        /// </summary>
        public static string ds = "\\";
        private static Options optionsInstance;
        /// <summary>
        /// This is an empty string array in XML form, so a first run or a Reset gives each
        /// collection setting an empty StringCollection instead of null.
        /// </summary>
        private const string emptyStrings = "<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />";

        private Options() // one instance, see instance()
        {
        }
        /// <summary>
        /// Creation is lazy, and every caller after the first gets the same object and the same
        /// unsaved changes.
        /// </summary>
        public static Options instance()
        {
            if (optionsInstance == null)
            {
                optionsInstance = new Options();
            }
            return optionsInstance;
        }

        public string StartUpPath
        {
            get { return System.Windows.Forms.Application.StartupPath; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string Sources
        {
            // The key must match the property name exactly, because the settings store looks the
            // property up by that name.
            get { return (string)this["Sources"]; }
            set { this["Sources"] = value; }
        }
        [UserScopedSetting, DefaultSettingValue("")]
        public string StartFile
        {
            get { return (string)this["StartFile"]; }
            set { this["StartFile"] = value; }
        }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CopyrightFile
        {
            get { return (string)this["CopyrightFile"]; }
            set { this["CopyrightFile"] = value; }
        }
        /// <summary>
        /// The default "False" is text and is converted to bool when the value is first read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool Copression
        {
            get { return (bool)this["Copression"]; }
            set { this["Copression"] = value; }
        }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UniqueOutputName
        {
            get { return (bool)this["UniqueOutputName"]; }
            set { this["UniqueOutputName"] = value; }
        }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool RebuildOnFileSystemChange
        {
            get { return (bool)this["RebuildOnFileSystemChange"]; }
            set { this["RebuildOnFileSystemChange"] = value; }
        }
        /// <summary>
        /// CodePart reads this in its constructor, so a change affects only parts built afterwards.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IncludeDrafts
        {
            get { return (bool)this["IncludeDrafts"]; }
            set { this["IncludeDrafts"] = value; }
        }
        /// <summary>
        /// Outputs, CheckedParts and ExpandedParts are whole collections: replacing one goes
        /// through the setter and raises a change event, while adding to the existing collection
        /// does not.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue(emptyStrings)]
        public StringCollection Outputs
        {
            get { return (StringCollection)this["Outputs"]; }
            set { this["Outputs"] = value; }
        }
        [UserScopedSetting, DefaultSettingValue(emptyStrings)]
        public StringCollection CheckedParts
        {
            get { return (StringCollection)this["CheckedParts"]; }
            set { this["CheckedParts"] = value; }
        }
        [UserScopedSetting, DefaultSettingValue(emptyStrings)]
        public StringCollection ExpandedParts
        {
            get { return (StringCollection)this["ExpandedParts"]; }
            set { this["ExpandedParts"] = value; }
        }
    }
}
