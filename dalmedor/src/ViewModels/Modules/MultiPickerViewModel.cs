/*
 * Builds the items for a multi-select picker. Each string becomes a CheckedItem carrying its text,
 * its index as Position and a checked flag set from the given selected indices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using dalmedor.Views.Modules;

namespace dalmedor.ViewModels.Modules
{
    public class MultiPickerViewModel : BaseViewModel
    {
        public string PickerTitle { get; set; }
        public ObservableCollection<CheckedItem> ItemsSource { get; set; }
        
        public MultiPickerViewModel(string pickerTitle, List<string> itemsSource, List<int> selectedIndices)
        {
            this.PickerTitle = pickerTitle;

            // With no items, ItemsSource is left unset and only the title is kept.
            if (itemsSource == null)
                return;
            
            var checkedItems = new List<CheckedItem>();
            for (var i = 0; i < itemsSource.Count; i++)
            {
                checkedItems.Add(new CheckedItem {Text = itemsSource[i], IsChecked = false, Position = i});
            }

            if (selectedIndices != null)
            {
                foreach (var v in selectedIndices)
                {
                    // Indices outside the list are ignored, and a repeated index just checks the
                    // same item again.
                    if (v > -1 && v < checkedItems.Count)
                        checkedItems[v].IsChecked = true;
                }
            }
            
            this.ItemsSource = new ObservableCollection<CheckedItem>();
            foreach (var c in checkedItems)
            {
                this.ItemsSource.Add(c);
            }
        }
    }
}
