// Stand-in for the PanCardView package (CoverFlowView): holds a view made from ItemTemplate for each
// item of ItemsSource, with the item as its BindingContext; no panning, sliding or drawing.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using PanCardView.Processors;
using Xamarin.Forms;

namespace PanCardView
{
    /// <summary>
    /// Builds one card per item into a horizontal StackLayout, with none of the package's panning
    /// or animation, and rebuilds every card when ItemsSource, ItemTemplate or the collection
    /// changes; with either property unset the content is an empty row.
    /// </summary>
    public class CoverFlowView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty
            = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CoverFlowView), propertyChanged: OnItemsChanged);

        public static readonly BindableProperty ItemTemplateProperty
            = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CoverFlowView), propertyChanged: OnItemsChanged);

        /// <summary>
        /// This property and the shift, cycling and index properties are only stored: this stub
        /// runs no slideshow and never moves the selection by itself.
        /// </summary>
        public static readonly BindableProperty SlideShowDurationProperty
            = BindableProperty.Create(nameof(SlideShowDuration), typeof(int), typeof(CoverFlowView), 0);

        public static readonly BindableProperty PositionShiftValueProperty
            = BindableProperty.Create(nameof(PositionShiftValue), typeof(double), typeof(CoverFlowView), 0d);

        public static readonly BindableProperty IsCyclicalProperty
            = BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CoverFlowView), false);

        public static readonly BindableProperty SelectedIndexProperty
            = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CoverFlowView), 0, BindingMode.TwoWay);

        public CoverFlowView(CoverFlowProcessor processor)
        {
            Processor = processor;
        }

        public CoverFlowProcessor Processor { get; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        // Milliseconds between automatic slides (0: none).
        public int SlideShowDuration
        {
            get { return (int)GetValue(SlideShowDurationProperty); }
            set { SetValue(SlideShowDurationProperty, value); }
        }

        public double PositionShiftValue
        {
            get { return (double)GetValue(PositionShiftValueProperty); }
            set { SetValue(PositionShiftValueProperty, value); }
        }

        public bool IsCyclical
        {
            get { return (bool)GetValue(IsCyclicalProperty); }
            set { SetValue(IsCyclicalProperty, value); }
        }

        // The card in front (a swipe would change it).
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object SelectedItem
        {
            get { return ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex); }
        }

        static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CoverFlowView)bindable;
            // A collection that changes later rebuilds the cards too.
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= view.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += view.OnCollectionChanged;
            view.Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        void Rebuild()
        {
            var items = new StackLayout { Orientation = StackOrientation.Horizontal };
            if (ItemsSource != null && ItemTemplate != null)
            {
                foreach (var item in ItemsSource)
                {
                    var card = (View)ItemTemplate.CreateContent();
                    card.BindingContext = item;
                    items.Children.Add(card);
                }
            }
            Content = items;
        }
    }
}
