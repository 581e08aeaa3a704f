/*
 * Rotates BannerItem containers in an ItemsControl. Once the control is loaded it shows the first
 * item, and a DispatcherTimer moves to the next index on each tick, wrapping back to the first;
 * the timer's interval follows the Interval property. ShowItem makes the new container current,
 * selected and visible, then builds a Storyboard chosen by AnimationType that animates opacity or
 * a TranslateTransform of both items for half a second. When the storyboard completes, the old
 * item collapses and the new one starts its secondary animation. currentItem is the state that all
 * the members share: container preparation shows only that item, and a change to the items that
 * removes it clears it.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RalleLio.Silverlight.Utilities;

namespace RalleLio.Silverlight.Controls
{
    /// <summary>
    /// Shows its <see cref="BannerItem"/>s one at a time and moves on to the next one after an
    /// interval, by its <see cref="BannerAnimationType"/>.
    /// </summary>
    public class BannerRotator : ItemsControl
    {
        #region Fields

        /// <summary>
        /// The length of the move from one item to the next.
        /// </summary>
        private static readonly TimeSpan TransitionDuration = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Created once per control; its interval comes from Interval in the constructor and from
        /// IntervalPropertyChanged after that.
        /// </summary>
        private readonly DispatcherTimer rotationTimer = new DispatcherTimer();
        /// <summary>
        /// The container shown now, or null before the first ShowItem or after its item left Items.
        /// </summary>
        private BannerItem currentItem;
        /// <summary>
        /// Kept so that a new move can stop the running one before it builds its own.
        /// </summary>
        private Storyboard transition;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BannerRotator"/> class.
        /// </summary>
        public BannerRotator()
        {
            // This style is defined in themes\generic.xaml
            this.DefaultStyleKey = typeof(BannerRotator);
            // Here Interval still has its five-second default; a value set later from a style or
            // in code reaches the timer through IntervalPropertyChanged.
            this.rotationTimer.Interval = this.Interval;
            this.rotationTimer.Tick += new EventHandler(rotationTimer_Tick);
            // Rotation starts on Loaded, because ContainerFromIndex returns null until the
            // containers have been generated.
            this.Loaded += new RoutedEventHandler(BannerRotator_Loaded);
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Identifies the <see cref="AnimationType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AnimationTypeProperty = DependencyProperty.Register("AnimationType", typeof(BannerAnimationType), typeof(BannerRotator), new PropertyMetadata(BannerAnimationType.Fade));

        /// <summary>
        /// <para>Gets or sets how the next item comes in.</para>
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets how the next item comes in.")]
        public BannerAnimationType AnimationType
        {
            get { return (BannerAnimationType)this.GetValue(AnimationTypeProperty); }
            set { this.SetValue(AnimationTypeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Interval"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(TimeSpan), typeof(BannerRotator), new PropertyMetadata(TimeSpan.FromSeconds(5), IntervalPropertyChanged));

        /// <summary>
        /// <para>Gets or sets how long an item is shown before the next one comes in.</para>
        /// </summary>
        [Category("Behavior")]
        [Description("Gets or sets how long an item is shown before the next one comes in.")]
        public TimeSpan Interval
        {
            get { return (TimeSpan)this.GetValue(IntervalProperty); }
            set { this.SetValue(IntervalProperty, value); }
        }

        /// <summary>
        /// Keeps the timer's interval in step with the property on every change.
        /// </summary>
        private static void IntervalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BannerRotator banner = d as BannerRotator;
            if (banner != null)
            {
                banner.rotationTimer.Interval = (TimeSpan)e.NewValue;
            }
        }

        #endregion //Properties

        #region Overrides

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new BannerItem();
        }

        /// <summary>
        /// Items that already are BannerItems serve as their own containers; any other object gets
        /// a new BannerItem.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is BannerItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            // The cast holds because every container is a BannerItem, either made by
            // GetContainerForItemOverride or the item itself.
            BannerItem bannerItem = (BannerItem)element;
            bannerItem.ParentItemsControl = this;
            // Only the shown item is visible; the others wait behind it.
            bannerItem.Visibility = bannerItem == this.currentItem ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            BannerItem bannerItem = (BannerItem)element;
            bannerItem.ParentItemsControl = null;
            // A released container must not stay marked as selected.
            bannerItem.isSelected = false;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // When the shown item was removed, currentItem is cleared so that no later move
            // animates a container that no longer belongs to the rotator.
            if (this.currentItem != null && this.IndexOf(this.currentItem) < 0)
            {
                this.currentItem = null;
            }
        }

        #endregion //Overrides

        #region Private functions

        private void BannerRotator_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the tree; an item already shown is
            // kept and only the timer is started.
            if (this.currentItem == null)
            {
                this.ShowItem(0);
            }
            this.rotationTimer.Start();
        }

        private void rotationTimer_Tick(object sender, EventArgs e)
        {
            Licensing.LICheck(this);
            int count = this.Items.Count;
            // With one item or none, nothing rotates. With three items and the third shown, (2 +
            // 1) % 3 = 0 brings the first back.
            if (count > 1)
            {
                // After the last item comes the first.
                this.ShowItem((this.IndexOf(this.currentItem) + 1) % count);
            }
        }

        /// <summary>
        /// Compares containers by reference, since currentItem holds a container and not the data
        /// item; returns -1 when it is not found.
        /// </summary>
        private int IndexOf(BannerItem item)
        {
            for (int i = 0; i < this.Items.Count; i++)
            {
                if (this.ItemContainerGenerator.ContainerFromIndex(i) == item)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Brings the item at the index in by the animation type; the item that leaves hides its
        /// secondary content.
        /// </summary>
        private void ShowItem(int index)
        {
            BannerItem next = this.ItemContainerGenerator.ContainerFromIndex(index) as BannerItem;
            // A missing container is skipped, and so is the item already shown, so a lone item is
            // never animated against itself.
            if (next == null || next == this.currentItem)
            {
                return;
            }
            // Stopping the running storyboard removes its animated values before the new move sets
            // its own.
            if (this.transition != null)
            {
                this.transition.Stop();
            }
            BannerItem previous = this.currentItem;
            this.currentItem = next;
            // The item that leaves stops its secondary animation and hides its inner root before
            // it moves out.
            if (previous != null)
            {
                previous.isSelected = false;
                previous.StopSecondaryAnimation();
                previous.HideInnerLayoutRoot();
            }
            next.isSelected = true;
            next.Visibility = Visibility.Visible;
            // Builds the template's visual tree if it is not built yet, before HideInnerLayoutRoot
            // is called on it.
            next.ApplyTemplate();
            next.HideInnerLayoutRoot();
            // The first item shown has nothing to move out, so it appears at once and starts its
            // secondary animation without a transition.
            if (previous == null)
            {
                next.StartSecondaryAnimation();
                return;
            }

            this.transition = this.CreateTransition(previous, next);
            this.transition.Completed += delegate
            {
                // The old item is collapsed only if it has not become the shown item again by
                // then.
                if (previous != this.currentItem)
                {
                    previous.Visibility = Visibility.Collapsed;
                }
                next.StartSecondaryAnimation();
            };
            this.transition.Begin();
        }

        private Storyboard CreateTransition(BannerItem previous, BannerItem next)
        {
            Storyboard storyboard = new Storyboard();
            // Slide distances are the rotator's current size, so an item starts just outside the
            // visible area. With a width of 400, SlideLeft moves next from X 400 to 0 and previous
            // from 0 to -400.
            double width = this.ActualWidth, height = this.ActualHeight;
            switch (this.AnimationType)
            {
                case BannerAnimationType.Fade:
                    this.Animate(storyboard, next, "(UIElement.Opacity)", 0, 1);
                    this.Animate(storyboard, previous, "(UIElement.Opacity)", 1, 0);
                    break;
                // Slide moves only the next item; the old one stays in place under it until
                // Completed collapses it.
                case BannerAnimationType.Slide:
                    // The next item slides in over the one that is shown.
                    this.Animate(storyboard, next, "(UIElement.RenderTransform).(TranslateTransform.X)", width, 0);
                    break;
                case BannerAnimationType.SlideLeft:
                    this.Animate(storyboard, next, "(UIElement.RenderTransform).(TranslateTransform.X)", width, 0);
                    this.Animate(storyboard, previous, "(UIElement.RenderTransform).(TranslateTransform.X)", 0, -width);
                    break;
                case BannerAnimationType.SlideRight:
                    this.Animate(storyboard, next, "(UIElement.RenderTransform).(TranslateTransform.X)", -width, 0);
                    this.Animate(storyboard, previous, "(UIElement.RenderTransform).(TranslateTransform.X)", 0, width);
                    break;
                case BannerAnimationType.SlideTop:
                    this.Animate(storyboard, next, "(UIElement.RenderTransform).(TranslateTransform.Y)", height, 0);
                    this.Animate(storyboard, previous, "(UIElement.RenderTransform).(TranslateTransform.Y)", 0, -height);
                    break;
                case BannerAnimationType.SlideBottom:
                    this.Animate(storyboard, next, "(UIElement.RenderTransform).(TranslateTransform.Y)", -height, 0);
                    this.Animate(storyboard, previous, "(UIElement.RenderTransform).(TranslateTransform.Y)", 0, height);
                    break;
            }
            return storyboard;
        }

        private void Animate(Storyboard storyboard, BannerItem item, string path, double from, double to)
        {
            // The animation paths go through a TranslateTransform, so one is set on every animated
            // item where none is, fades included.
            if (!(item.RenderTransform is TranslateTransform))
            {
                item.RenderTransform = new TranslateTransform();
            }
            // Each animation lasts TransitionDuration and sets an explicit From, so a value left
            // over from an earlier move does not become its starting point.
            DoubleAnimation animation = new DoubleAnimation { From = from, To = to, Duration = new Duration(TransitionDuration) };
            Storyboard.SetTarget(animation, item);
            Storyboard.SetTargetProperty(animation, new PropertyPath(path));
            storyboard.Children.Add(animation);
        }

        #endregion //Private functions
    }
}
