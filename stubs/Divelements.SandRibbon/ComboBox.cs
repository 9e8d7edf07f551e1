// Stand-in for the commercial Divelements SandRibbon library: the ribbon combo box and its items.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Divelements.SandRibbon
{
    /// <summary>
    /// A read-only editable combo box: Text shows what the code writes into it, and setting Text selects nothing.
    /// Items holds GalleryButtons.
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
        public ComboBox()
        {
            IsEditable = true;
            IsReadOnly = true;
            IsTextSearchEnabled = false;
            Items = new GalleryItemCollection(base.Items);
        }

        public new GalleryItemCollection Items { get; }
    }

    /// <summary>
    /// The items of a ribbon combo box, typed as GalleryButtons.
    /// </summary>
    public class GalleryItemCollection : IEnumerable<GalleryButton>
    {
        private readonly ItemCollection iItems;

        public GalleryItemCollection(ItemCollection items)
        {
            iItems = items;
        }

        public int Count
        {
            get { return iItems.Count; }
        }

        public GalleryButton this[int index]
        {
            get { return (GalleryButton)iItems[index]; }
        }

        public void Add(GalleryButton item)
        {
            iItems.Add(item);
        }

        public void RemoveAt(int index)
        {
            iItems.RemoveAt(index);
        }

        public void Clear()
        {
            iItems.Clear();
        }

        public IEnumerator<GalleryButton> GetEnumerator()
        {
            return iItems.Cast<GalleryButton>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// An entry of a ribbon combo box showing Text (also the text the combo box shows when it is picked).
    /// </summary>
    public class GalleryButton : System.Windows.Controls.ComboBoxItem
    {
        public string Text
        {
            get { return TextSearch.GetText(this); }
            set
            {
                TextSearch.SetText(this, value);
                Content = value;
            }
        }
    }

    /// <summary>
    /// A combo box entry made from its text.
    /// </summary>
    public class ComboBoxItem : GalleryButton
    {
        public ComboBoxItem(string text)
        {
            Text = text;
        }
    }
}
