/*
 * Adds an opt-in auto-scroll to a ListBox. Setting the AutoScroll dependency property to true
 * subscribes to change notifications from the list's own item collection. After each change the
 * newest (last) item is scrolled into view. Setting it back to false unsubscribes.
 */
using System.Windows.Controls;
using System.Windows;
using System.Collections.Specialized;

namespace AutoUSBBackUp
{

    public class AutoScrollListBox : ListBox
    {
        /// <summary>
        /// Defaults to false, so a list box scrolls only once AutoScroll is explicitly set, for
        /// example in XAML. Every change to the value goes through OnAutoScrollChanged.
        /// </summary>
        public static readonly DependencyProperty AutoScrollProperty =
            DependencyProperty.Register("AutoScroll", typeof(bool), typeof(AutoScrollListBox),
             new UIPropertyMetadata(false, new PropertyChangedCallback(OnAutoScrollChanged)));

        public bool AutoScroll
        {
            get { return (bool)GetValue(AutoScrollProperty); }
            set { SetValue(AutoScrollProperty, value); }
        }


        public static void OnAutoScrollChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var d = (AutoScrollListBox)s;
            // Subscribes only on a false-to-true transition and unsubscribes only on
            // true-to-false, so the handler is attached at most once per enabled period.
            if ((bool)e.NewValue && !(bool)e.OldValue)
            {
                INotifyCollectionChanged items = d.Items;
                if (items != null)
                    items.CollectionChanged += d.ic_CollectionChanged;
            }
            else if (!(bool)e.NewValue && (bool)e.OldValue)
            {
                INotifyCollectionChanged items = d.Items;
                if (items != null)
                    items.CollectionChanged -= d.ic_CollectionChanged;
            }
        }
        /// <summary>
        /// Scrolls only when more than one item exists; with zero or one item nothing happens.
        /// </summary>
        private void ic_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var items = sender as ItemCollection;
            if (items != null && items.Count > 1)
                ScrollIntoView(items[items.Count - 1]);
        }
    }
}
