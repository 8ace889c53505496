/*
 * Main window of the builder: it binds its controls to the shared Options and Builder instances,
 * watches the sources folder with a FileSystemWatcher, and stays alive when closed by hiding
 * itself unless the Exit menu item was used. File system events refresh the builder's code parts
 * and, when the rebuild option is set, start a build; files written by the last build are ignored.
 * Checked and expanded tree nodes are stored in Options by part name. treeIn and
 * expandedPartsToCollection copy them into the tree. treeOut and expandedPartsFromCollection copy
 * them back when the window finally closes, just before the settings are saved.
 */
using System;                          // Exception
using System.ComponentModel;           // CancelEventArgs
using System.Windows;                  // Window
using System.Windows.Data;             // Binding, IValueConverter
using System.Windows.Controls;         // TabControl
using System.Windows.Controls.Primitives; // ToggleButton
using System.Windows.Input;            // MouseButtonEventArgs
using System.IO;                       // Directory
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using System.Reflection;               // Assembly
using System.Collections.Specialized;  // StringCollection

namespace redJSBuilder
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static so the static tree helpers treeIn and expandedPartsToCollection can read the
        /// stored part names; it is assigned in the constructor, so those helpers need a
        /// constructed window first.
        /// </summary>
        static Options options;
        Builder builder;
        public static Binding startFileBinding;
        public static Binding sourcesBinding;
        public static Binding outputsBinding;
        public static Binding compressionBinding;
        public static Binding uniqueOutputNameBinding;
        public static Binding rebuildOnFileSystemChangeBinding;
        public static Binding codePartsBinding;
        public static Binding copyrightFileBinding;
        public static Binding includeDraftsBinding;
        FileSystemWatcher fsw;
        /// <summary>
        /// When true before construction, the window hides itself as soon as it is built.
        /// </summary>
        public static bool tray = false;
        static OutputEditor outputEditor;
        /// <summary>
        /// Set when the output editor is opened, so the Outputs button reuses that editor instead
        /// of creating another.
        /// </summary>
        public static bool outputEditorOpened = false;
        
        /// <summary>
        /// Last state seen by OnStateChanged, which Open restores after showing the window again.
        /// </summary>
        System.Windows.WindowState lastWindowState;
        /// <summary>
        /// Stays false until Exit is chosen; while it is false, OnClosing turns a close into a
        /// hide.
        /// </summary>
        bool shouldClose;
        public MainWindow()
        {
            // Any failure while building the window or reading the settings or readme is shown in
            // a message box instead of ending the app, and the rest of the setup after the failing
            // step is skipped.
            try {

                InitializeComponent();

                options = Options.instance();
                builder = Builder.instance();
                startFileBinding = new Binding("StartFile");
                startFileBinding.Source = options;
                startFileBinding.Mode = BindingMode.TwoWay;
                // Writes every keystroke to Options.StartFile instead of waiting for the box to
                // lose focus.
                startFileBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                textBoxStartFile.SetBinding(TextBox.TextProperty, startFileBinding);
                sourcesBinding = new Binding("Sources");
                sourcesBinding.Source = options;
                // Read-only from the box's side; the Sources button writes Options.Sources itself.
                sourcesBinding.Mode = BindingMode.OneWay;
                textBoxSources.SetBinding(TextBox.TextProperty, sourcesBinding);
                outputsBinding = new Binding("Outputs");
                outputsBinding.Source = options;
                outputsBinding.Mode = BindingMode.OneWay;
                // Shows the output list on one line, e.g. two paths joined with "; ".
                outputsBinding.Converter = new StringCollectionConverter();
                textBoxOutputs.SetBinding(TextBox.TextProperty, outputsBinding);
                compressionBinding = new Binding("Copression");
                compressionBinding.Source = options;
                compressionBinding.Mode = BindingMode.TwoWay;
                checkBoxCompression.SetBinding(ToggleButton.IsCheckedProperty, compressionBinding);
                uniqueOutputNameBinding = new Binding("UniqueOutputName");
                uniqueOutputNameBinding.Source = options;
                uniqueOutputNameBinding.Mode = BindingMode.TwoWay;
                checkBoxUniqueOutput.SetBinding(ToggleButton.IsCheckedProperty, uniqueOutputNameBinding);
                rebuildOnFileSystemChangeBinding = new Binding("RebuildOnFileSystemChange");
                rebuildOnFileSystemChangeBinding.Source = options;
                rebuildOnFileSystemChangeBinding.Mode = BindingMode.TwoWay;
                checkBoxWatchFileSystem.SetBinding(ToggleButton.IsCheckedProperty, rebuildOnFileSystemChangeBinding);
                codePartsBinding = new Binding("CodeParts");
                // The tree is fed from the builder's code parts, not from Options.
                codePartsBinding.Source = builder;
                codePartsBinding.Mode = BindingMode.OneWay;
                treeView.SetBinding(ItemsControl.ItemsSourceProperty, codePartsBinding);
                copyrightFileBinding = new Binding("CopyrightFile");
                copyrightFileBinding.Source = options;
                copyrightFileBinding.Mode = BindingMode.TwoWay;
                copyrightFileBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                textBoxCopyrightFile.SetBinding(TextBox.TextProperty, copyrightFileBinding);
                includeDraftsBinding = new Binding("IncludeDrafts");
                includeDraftsBinding.Source = options;
                includeDraftsBinding.Mode = BindingMode.TwoWay;
                checkBoxIncludeDrafts.SetBinding(ToggleButton.IsCheckedProperty, includeDraftsBinding);

                // Needs options.Sources, so it must run after options is assigned.
                setWatcher();

                if ( tray ) {
                    this.Hide();                
                }

                this.Title = AssemblyTitle;
                labelProductName.Content = string.Format( "Project: {0}", AssemblyProduct );
                labelVersion.Content = string.Format( "Version: {0}", AssemblyVersion );
                labelCopyright.Content = AssemblyCopyright;

                // The help box shows readme.md from the start-up folder.
                textBoxHelp.Text =
                    CodePart.fileReader( options.StartUpPath+ Options.ds +"readme.md" );

                // Sets the tree panel's visibility for the tab that is selected at start.
                refreshPanel();
            } catch ( Exception ex ) {
                MessageBox.Show( "Oops! Some error occured.\n" + ex.Message );
            }
        }

        void setWatcher()
        {
            // Disposes the previous watcher so that switching folders does not leave two watchers
            // raising events.
            if ( fsw != null ) fsw.Dispose();
            // When the folder does not exist, no new watcher is created and no file events arrive.
            if ( Directory.Exists( options.Sources ) )
            {
                fsw = new FileSystemWatcher( options.Sources );
                // Files in nested folders count as source changes too.
                fsw.IncludeSubdirectories = true;
                fsw.Created += new FileSystemEventHandler( OnSourcesCreated );
                fsw.Deleted += new FileSystemEventHandler( OnSourcesDeleted );
                fsw.Changed += new FileSystemEventHandler( OnSourcesChanged );
                fsw.Renamed += new RenamedEventHandler( OnSourcesRenamed );
                fsw.EnableRaisingEvents = true;
            }
        }
        /// <summary>
        /// True only when the path is in Builder.lastOutputs. Events for these paths raise no
        /// balloon and no build, so a build that writes its outputs into the watched folder does
        /// not start itself again.
        /// </summary>
        bool isOutputFile( string path )
        {
            if ( 0 > Builder.lastOutputs.IndexOf( path ) ) {
                return false;
            } else {
                return true;
            }
        }
        /// <summary>
        /// The four handlers share one shape: they refresh the part tree on every event, then, for
        /// files other than outputs, show a one-second balloon and build if rebuilding is enabled.
        /// </summary>
        void OnSourcesCreated( object source, FileSystemEventArgs e )
        {
            builder.refresh();
            if ( !isOutputFile( e.FullPath ) )
            {
                NotificationAreaIcon.notifyIcon.ShowBalloonTip( 1000, "File system", e.Name + " added.", System.Windows.Forms.ToolTipIcon.Info );
                if ( options.RebuildOnFileSystemChange ) builder.build();
            }
        }
        void OnSourcesDeleted( object source, FileSystemEventArgs e )
        {
            builder.refresh();
            if ( !isOutputFile( e.FullPath ) )
            {
                NotificationAreaIcon.notifyIcon.ShowBalloonTip( 1000, "File system", e.Name + " removed.", System.Windows.Forms.ToolTipIcon.Info );
                if ( options.RebuildOnFileSystemChange ) builder.build();
            }
        }
        void OnSourcesRenamed( object source, RenamedEventArgs e )
        {
            builder.refresh();
            if ( !isOutputFile( e.FullPath ) )
            {
                // The balloon shows the old name, not the new one.
                NotificationAreaIcon.notifyIcon.ShowBalloonTip( 1000, "File system", e.OldName + " renamed.", System.Windows.Forms.ToolTipIcon.Info );
                if ( options.RebuildOnFileSystemChange ) builder.build();
            }
        }
        void OnSourcesChanged( object source, FileSystemEventArgs e )
        {
            builder.refresh();
            if ( !isOutputFile( e.FullPath ) )
            {
                // Names without a dot, such as most folder names, get no balloon but can still
                // trigger a rebuild.
                if ( e.Name.IndexOf( '.' ) != -1 ) {
                    NotificationAreaIcon.notifyIcon.ShowBalloonTip( 1000, "File system", e.Name + " changed.", System.Windows.Forms.ToolTipIcon.Info );
                }
                if ( options.RebuildOnFileSystemChange ) builder.build();
            }
        }

        /// <summary>
        /// Walks the whole tree and marks a part required when its name is in CheckedParts. It only
        /// ever sets true, and every part sharing a stored name is marked.
        /// </summary>
        public static void treeIn( CodePartCollection cpc )
        {
            foreach ( CodePart cp in cpc )
            {
                if ( options.CheckedParts.IndexOf( cp.Name ) != -1 ) {
                    cp.IsRequired = true;
                }
                treeIn( cp.RequireCollection );
            }
        }
        /// <summary>
        /// Only the top call clears CheckedParts; recursive calls pass false so every level appends
        /// to the same list. Each required part adds its name, so a name used twice in the tree is
        /// stored twice.
        /// </summary>
        public void treeOut( CodePartCollection cpc, bool refresh = true )
        {
            if ( refresh ) {
                options.CheckedParts = new StringCollection();
            }
            foreach ( CodePart cp in cpc )
            {
                if ( cp.IsRequired ) {
                    options.CheckedParts.Add( cp.Name );
                }
                treeOut( cp.RequireCollection, false );
            }
        }

        /// <summary>
        /// Recurses only into expanded parts, so a child under a collapsed parent is left unchanged
        /// even if its name is stored.
        /// </summary>
        public static void expandedPartsToCollection( CodePartCollection cpc )
        {
            foreach ( CodePart cp in cpc )
            {
                if ( options.ExpandedParts.IndexOf( cp.Name ) != -1 ) {
                    cp.IsNodeExpanded = true;
                    expandedPartsToCollection( cp.RequireCollection );
                }
            }
        }
        /// <summary>
        /// Mirrors expandedPartsToCollection: names under a collapsed node are not saved, which
        /// matches how they are restored.
        /// </summary>
        void expandedPartsFromCollection( CodePartCollection cpc, bool flag = true ) {
            if ( flag ) options.ExpandedParts = new StringCollection();
            foreach ( CodePart cp in cpc )
            {
                if ( cp.IsNodeExpanded ) {
                    options.ExpandedParts.Add( cp.Name );
                    expandedPartsFromCollection( cp.RequireCollection, false );
                }
            }
        }

        /// <summary>
        /// Runs only when the close is not cancelled, which OnClosing allows only after Exit; the
        /// tree state is copied into Options before Save so it is written along with the other
        /// settings.
        /// </summary>
        void Window_Closed( object sender, System.EventArgs e )
        {
            // Save to settings
            treeOut( builder.CodeParts, true );
            expandedPartsFromCollection( builder.CodeParts, true );
            options.Save();
        }

        void buttonSources_Click( object sender, System.Windows.RoutedEventArgs e )
        {
            FolderBrowserDialog fb = new FolderBrowserDialog();
            fb.ShowDialog();
            // On a new dialog, cancelling leaves SelectedPath empty, so the current folder is
            // kept.
            if ( fb.SelectedPath.Length > 0 ) {
                options.Sources = fb.SelectedPath;
                textBoxSources.Text = fb.SelectedPath;
                // Points the watcher at the newly chosen folder.
                setWatcher();
            }
        }

        void buttonOutputs_Click( object sender, System.Windows.RoutedEventArgs e )
        {
            if ( !outputEditorOpened ) {
                outputEditorOpened = true;
                outputEditor = new OutputEditor();
                outputEditor.Show();
            } else {
                outputEditor.Focus();
            }
        }

        void buttonBuild_Click( object sender, System.Windows.RoutedEventArgs e )
        {
            builder.build();
        }

        /// <summary>
        /// Records every state change, including Minimized, so that Open brings back whatever state
        /// the window was last in.
        /// </summary>
        protected override void OnStateChanged( EventArgs e )
        {
            lastWindowState = WindowState;
        }
        protected override void OnClosing( CancelEventArgs e )
        {
            // Without Exit, closing cancels itself and hides the window, so the app keeps running
            // and the settings are not saved yet.
            if ( !shouldClose )
            {
                e.Cancel = true;
                Hide();
            }
        }

        void OnNotificationAreaIconDoubleClick( object sender, MouseButtonEventArgs e )
        {
            // Only a left-button double-click reopens the window.
            if ( e.ChangedButton == MouseButton.Left )
            {
                Open();
            }
        }
        void OnMenuItemOpenClick( object sender, System.EventArgs e )
        {
            Open();
        }
        void Open()
        {
            Show();
            // Show alone keeps the current state; this restores the recorded one, e.g. Maximized
            // if the window was last maximized.
            WindowState = lastWindowState;
        }
        void OnMenuItemExitClick( object sender, System.EventArgs e )
        {
            // Lets OnClosing pass, so Close really ends the window and Window_Closed saves the
            // settings.
            shouldClose = true;
            Close();
        }

        public string AssemblyTitle
        {
            get
            {
                // Falls back to the assembly's file name without extension when there is no title
                // attribute or its title is empty, e.g. a CodeBase ending in app.exe gives "app".
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( AssemblyTitleAttribute ), false );
                if ( attributes.Length > 0 )
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if ( titleAttribute.Title != "" ) {
                        return titleAttribute.Title;
                    }
                }
                return System.IO.Path.GetFileNameWithoutExtension( Assembly.GetExecutingAssembly().CodeBase );
            }
        }
        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }
        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( AssemblyProductAttribute ), false );
                // Returns an empty string when the attribute is missing; AssemblyCopyright does
                // the same.
                if ( attributes.Length == 0 )
                {
                    return "";
                }
                return ( (AssemblyProductAttribute)attributes[0] ).Product;
            }
        }
        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof( AssemblyCopyrightAttribute ), false );
                if ( attributes.Length == 0 )
                {
                    return "";
                }
                return ( (AssemblyCopyrightAttribute)attributes[0] ).Copyright; 
            }
        }

        void refreshPanel()
        {
            // The tree panel shows only on the first tab; Hidden still keeps its layout space.
            if ( tabControl1.SelectedIndex == 0 ) treeViewPanel.Visibility = System.Windows.Visibility.Visible; else treeViewPanel.Visibility = System.Windows.Visibility.Hidden; 
        }
        void tabControl1_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            refreshPanel();
        }

        /// <summary>
        /// CheckAll and UncheckAll act on the whole tree through the builder; ExpandAll and
        /// CollapceAll do the same for node expansion.
        /// </summary>
        void CheckAll( object sender, RoutedEventArgs e )
        {
            builder.setCheck( builder.CodeParts, true );
        }

        void UncheckAll( object sender, RoutedEventArgs e )
        {
            builder.setCheck( builder.CodeParts, false );
        }
        void ExpandAll( object sender, RoutedEventArgs e ) {
            builder.setExpand( builder.CodeParts, true );
        }
        void CollapceAll( object sender, RoutedEventArgs e ) {
            builder.setExpand( builder.CodeParts, false );
        }
    }
}
