using Calranex.Integration.Types;

namespace Calranex.Integration.UI.Common.ViewModel
{
    /// <summary>
    /// An item of a list shown with a check box.
    /// </summary>
    /// <typeparam name="T">Type of the item.</typeparam>
    public class CheckedListItem<T> : NotifyPropertyChanged
    {
        private T _item;
        private bool _isChecked;

        /// <summary>
        /// The fields are set directly, so no notification is raised for the initial values.
        /// </summary>
        public CheckedListItem(T item, bool isChecked)
        {
            _item = item;
            _isChecked = isChecked;
        }

        public T Item
        {
            get { return _item; }
            set
            {
                _item = value;
                OnPropertyChanged("Item");
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Raises a notification even when the value is unchanged.
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
