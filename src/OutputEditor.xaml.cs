/*
 * Edits the list of folders a build writes its output to. The constructor copies options.Outputs
 * into the list box and into the separate collection sc, add and remove change both in step, and
 * only OK gives sc back to options, so closing any other way keeps the saved folders. Closing
 * clears the main window's flag for this editor.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace redJSBuilder
{
    public partial class OutputEditor
    {
        private Options options;
        private StringCollection sc;
        public OutputEditor()
        {
            InitializeComponent();
            options = Options.instance();
            sc = new StringCollection();
            foreach (string m in options.Outputs)
            {
                listBox.Items.Add(m);
                sc.Add(m);
            }
        }

        void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog FBD = new FolderBrowserDialog();
            // A cancelled dialog or empty path adds nothing. The same folder can be added twice.
            if (FBD.ShowDialog() != System.Windows.Forms.DialogResult.OK || FBD.SelectedPath.Length == 0) return;
            listBox.Items.Add(FBD.SelectedPath);
            sc.Add(FBD.SelectedPath);
        }

        void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            options.Outputs = sc;
            Close();
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            buttonRemove.IsEnabled = listBox.SelectedItems.Count > 0; //проверка на пустоту списка
        }

        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.SelectedItems.Count > 0) //проверка на пустоту списка
            {
                // The selection is copied first, because removing items from listBox changes
                // SelectedItems while it would be looped over.
                string[] items = new string[listBox.SelectedItems.Count]; //создаём массив элементов из listBox
                listBox.SelectedItems.CopyTo(items, 0); //закидываем список элементов из listBox в массив items
                foreach (string item in items)
                {
                    listBox.Items.Remove(item); //удаляем элементы из листбокса
                    sc.Remove(item);
                }
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow.outputEditorOpened = false;
        }
    }
}
