/*
 * Dialog for editing a list of teletext page numbers held as plain ints. SetPageList loads the
 * numbers from page-number objects. Add parses the typed text as hexadecimal, range-checks it,
 * rejects duplicates and keeps the list sorted. Remove deletes the grid's selected ints after a
 * confirmation shown only in GUI mode. OK and Cancel close the window with DialogResult true or
 * false, and the caller reads currentPageList afterwards.
 */
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using CommonControls.resources;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
    public partial class CustomTeletextPage : IXVELIO.WPF.Windows.RWindow.RWindow, INotifyPropertyChanged
    {
        private ObservableCollection<int> _currentPageList;
        public ObservableCollection<int> currentPageList
        {
            get { return this._currentPageList; }
            set
            {
                if (object.Equals((object)this._currentPageList, (object)value))
                    return;
                this._currentPageList = value;
                // The add path replaces the whole collection with a sorted copy, so this
                // notification is what lets bindings pick up the new instance.
                this.OnPropertyChanged("currentPageList");
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public CustomTeletextPage()
        {
            InitializeComponent();
        }

        public void SetPageList(ObservableCollection<Code.MainPlayer.Data.Subtitles.TeletextPageNumber> newPageList)
        {
            // A fresh collection replaces any previous one; only each entry's PageNumber is kept.
            currentPageList = new ObservableCollection<int>();

            foreach (TeletextPageNumber teletextPageNumber in newPageList)
            {
                currentPageList.Add(teletextPageNumber.PageNumber);
            }
        }

        /// <summary>
        /// Event handler for OK button being pressed
        /// </summary>
        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Event handler for Cancel button being pressed
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void RemoveSelected()
        {
            // Outside GUI mode no prompt is shown and removal proceeds at once; in GUI mode only a
            // Yes answer removes anything.
            if (!AXPlayerController.Instance(null, false, null).isGUIMode() || MessageBox.Show(Strings.RemovePages, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                //work out what's selected
                if (gridTeletextPages.SelectedItems != null)
                {
                    System.Collections.Generic.List<int> selectPages = new System.Collections.Generic.List<int>();

                    for (int i = 0; i < gridTeletextPages.SelectedItems.Count; i++)
                    {

                        // Only int items are collected; any other selected item type is ignored.
                        if (gridTeletextPages.SelectedItems[i].GetType() == typeof(int))
                        {
                            int selected = (int)gridTeletextPages.SelectedItems[i];
                            selectPages.Add(selected);
                        }
                    }

                    // Removal runs after the pass over SelectedItems, so the bound list is not
                    // changed while that selection is being read.
                    for (int i = 0; i < selectPages.Count; i++)
                    {
                        // Add rejects duplicates, so SingleOrDefault finds at most one match for
                        // pages entered through this dialog.
                        currentPageList.Remove(currentPageList.SingleOrDefault(x => x == selectPages[i]));
                    }
                }
            }
        }

        /// <summary>
        /// Context menu item for removing pages
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelected();
        }

        /// <summary>
        /// Button for removing pages
        /// </summary>
        private void buttonRemoveClick(object sender, RoutedEventArgs e)
        {
            RemoveSelected();
        }

        /// <summary>
        /// Adds a new page number to the list
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hex input: "100" gives 256 and "8FF" gives 2303. Empty, non-hex or too-large
                // text throws, and the catch below reports it as an invalid page number.
                int newText = int.Parse(tbPageNumber.Text, NumberStyles.HexNumber);

                // Accepted range is 256 to 2303 inclusive, i.e. hex 100 to 8FF.
                if (newText < 256 || newText > 2303)
                {
                    if (AXPlayerController.Instance(null, false, null).isGUIMode())
                    {
                        MessageBox.Show(Strings.PageNumberOutOfRange, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Stop);
                    }
                }
                else
                {
                    if (!currentPageList.Contains(newText))
                    {
                        currentPageList.Add(newText);
                        // Re-sorts into a new collection through the setter; for example, adding
                        // 300 to [256, 512] yields [256, 300, 512].
                        currentPageList = new ObservableCollection<int>(currentPageList.OrderBy(a => a));
                    }
                    else
                    {
                        if (AXPlayerController.Instance(null, false, null).isGUIMode())
                        {
                            MessageBox.Show(Strings.PageAlreadyExists, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                    }
                }
            }
            catch (Exception)
            {
                if (AXPlayerController.Instance(null, false, null).isGUIMode())
                {
                    MessageBox.Show(Strings.InvalidPageNumber, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }
        }
    }
}
