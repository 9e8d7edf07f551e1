/*
 * Shows a summary of vector elements removed during an import, with one row per element type
 * number. Each row gives the type's element name and how many elements were removed. The
 * constructor clears any override cursor before the window appears, and the button only closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Divelements.SandRibbon;
using VelviBex.IL;

// ReSharper disable once CheckNamespace
namespace VelviBex.View.Dialogs
{
    public partial class RemovedDuringImportView
    {
        #region Nested types

        /// <summary>
        /// One row of the summary; ElementName comes from the first element in its type group.
        /// </summary>
        private class GroupedRemovedElements
        {
            public string ElementName { get; set; }
            public int TypeNumber { get; set; }
            public int Count { get; set; }
        }

        #endregion

        #region Constructors

        public RemovedDuringImportView(IEnumerable<RemovedVectorElements> removedElements)
        {
            Mouse.OverrideCursor = null;

            InitializeComponent();

            Ribbon.SetColorScheme(this, RibbonColorScheme.Custom);
            // Elements with types 5, 5 and 2 give rows (2, count 1) and (5, count 2); the query is
            // lazy, so the binding evaluates it.
            DataContext = removedElements.OrderBy(el => el.TypeNumber)
                .GroupBy(el => el.TypeNumber).
                Select(g => new GroupedRemovedElements
                                { ElementName = g.First().ElementName, TypeNumber = g.Key, Count = g.Count() });
             Focus();
        }

        #endregion

        #region Other methods

         private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
         {
             Close();             
         }

        #endregion
    }
}
