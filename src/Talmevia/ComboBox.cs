using UnityEngine;

namespace Talmevia
{
    namespace uGUI
    {
        /// <summary>
        /// A drop-down list: Items are its entries, ItemsToDisplay how many the open list shows at
        /// once, SelectedIndex the chosen entry. Choosing an entry calls its OnSelect; a disabled
        /// entry or an index outside the list is not chosen.
        /// </summary>
        public class ComboBox : MonoBehaviour
        {
            [SerializeField]
            ComboBoxItem[] _items = new ComboBoxItem[0];

            public int ItemsToDisplay;

            int _selectedIndex;

            public ComboBoxItem[] Items
            {
                get { return _items; }
                set { _items = value ?? new ComboBoxItem[0]; }
            }

            public int SelectedIndex
            {
                get { return _selectedIndex; }
                set
                {
                    if (value < 0 || value >= _items.Length || _items[value].IsDisabled)
                    {
                        return;
                    }
                    _selectedIndex = value;
                    if (_items[value].OnSelect != null)
                    {
                        _items[value].OnSelect();
                    }
                }
            }
        }
    }
}
