/*
 * Shows a dialog for setting an RFM object id. The Loaded handler makes the combo box list its
 * available ids in ascending numeric order, and the set button closes the window.
 */
using System.Collections;
using System.Windows;
using System.Windows.Data;
using Divelements.SandRibbon;
using VelviBex.ViewModel.Dialogs;

namespace VelviBex.View.Dialogs
{
    public partial class RfmObjectIdSetView
    {

        #region Comparer

        /// <summary>
        /// Unboxes both items as int, so every item in the combo's source must be a boxed int, and
        /// 2 sorts before 10.
        /// </summary>
        private class IdsComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                var xInt = (int) x;
                var yInt = (int) y;

                return xInt.CompareTo(yInt);
            }
        }

        #endregion
        #region Constructors

        public RfmObjectIdSetView(RfmObjectIdSetViewModel viewModel)
        {
            InitializeComponent();
            Ribbon.SetColorScheme(this, RibbonColorScheme.Custom);

            DataContext = viewModel;

            Loaded += RfmObjectIdSetView_Loaded;
        }

        private void RfmObjectIdSetView_Loaded(object sender, RoutedEventArgs e)
        {
            // Needs ItemsSource to be set by load time and its default view to be a
            // ListCollectionView, because only that view type has CustomSort.
            var lstView = (ListCollectionView) CollectionViewSource.GetDefaultView(cmbAvailableIds.ItemsSource);
            lstView.CustomSort = new IdsComparer();
        }

        #endregion

        private void btnSetId_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
