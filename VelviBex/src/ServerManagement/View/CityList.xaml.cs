using System.Windows;
using VelviBex.ServerManagement.Classes;

namespace VelviBex.ServerManagement.View
{
    /// <summary>
    /// Lets the user pick one of the cities; ManageServer copies its coordinates.
    /// </summary>
    public partial class CityList : Window
    {
        private CityCollection cities;

        public CityList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cities shown in the list.
        /// </summary>
        public CityCollection Cities
        {
            get
            {
                return cities;
            }
            set
            {
                cities = value;
                cityListBox.ItemsSource = (value == null ? null : value.City);
            }
        }

        /// <summary>
        /// City selected in the list; null when none is.
        /// </summary>
        public CityInfo City
        {
            get
            {
                return cityListBox.SelectedItem as CityInfo;
            }
            set
            {
                cityListBox.SelectedItem = value;
                if (value != null)
                    cityListBox.ScrollIntoView(value);
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // A double click on the list confirms too, but only with a city selected.
            if (City != null)
                DialogResult = true;
        }
    }
}
