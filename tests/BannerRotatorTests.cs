/*
 * Checks the banner rotator in two ways. The first test runs the example page through the launcher
 * process, types tick commands and reads the text it prints. The other tests use Show to build a
 * rotator in-process: 300 by 150, with a 3-second interval, the given animation type and the items
 * added in order. They then move time with Plugin.Advance and read each item's selection,
 * visibility, opacity and offset, and the opacity of the secondary grid that Inner returns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RalleLio.Silverlight.Controls;
using Silverlight.Host;
using Xunit;

namespace RalleLio.Tests
{
    using BannerRotator = RalleLio.Silverlight.Controls.BannerRotator;

    public class BannerRotatorTests
    {
        static BannerRotator Show(BannerAnimationType type, params BannerItem[] items)
        {
            // The 3-second interval here is what makes each Advance of three seconds in the tests
            // land on exactly one rotation.
            var banner = new BannerRotator { Width = 300, Height = 150, Interval = TimeSpan.FromSeconds(3), AnimationType = type };
            foreach (BannerItem item in items)
            {
                banner.Items.Add(item);
            }
            return PageHost.Show(banner);
        }

        /// <summary>The secondary content's grid (InnerLayoutRoot), which fades in over the item's content.</summary>
        static UIElement Inner(BannerItem item)
        {
            // Index 1 assumes the item's layout grid holds its content first and the secondary
            // grid second. Reordering those children breaks every use of Inner.
            return item.Layout.Children[1];
        }

        [Fact]
        public void TheExampleRotatesToTheNextItemAfterTheIntervalAndBackToTheFirst()
        {
            int exitCode;
            string output = LauncherProcess.Run("examples/BannerRotator.xaml", out exitCode, "tick 3000", "tick 3000", "tick 3000");
            Assert.Equal(0, exitCode);
            // Splitting on the echoed command gives the startup output plus one chunk per tick.
            // Three ticks give 4 chunks, which matches the four expected names, with Spring shown
            // again after Autumn wraps around.
            string[] steps = output.Split(new[] { "> tick 3000" }, StringSplitOptions.None);
            Assert.Equal(4, steps.Length);
            string[] shown = { "Spring", "Summer", "Autumn", "Spring" };
            for (int i = 0; i < 4; i++)
            {
                Assert.Contains("BannerItem '" + shown[i] + "' IsSelected=True\n", steps[i]);
                // A split yields one more piece than there are markers, so subtracting one counts
                // them. The rotator has three items, so each step must show exactly two
                // unselected, collapsed items.
                Assert.Equal(2, steps[i].Split(new[] { "IsSelected=False collapsed" }, StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void EachAnimationTypeEndsWithTheNewItemInPlaceAndTheOldOneHidden()
        {
            foreach (BannerAnimationType type in Enum.GetValues(typeof(BannerAnimationType)))
            {
                BannerItem first = new BannerItem { Content = "1" }, second = new BannerItem { Content = "2" };
                BannerRotator banner = Show(type, first, second);
                Assert.Same(banner, second.Banner);
                Assert.True(first.IsSelected);
                // Before any time passes, only the first item is selected and the second is still
                // collapsed.
                Assert.Equal(Visibility.Collapsed, second.Visibility);

                Plugin.Advance(TimeSpan.FromSeconds(3));
                Assert.True(second.IsSelected);
                Assert.False(first.IsSelected);
                Assert.Equal(Visibility.Visible, second.Visibility);
                Assert.Equal(Visibility.Collapsed, first.Visibility);
                Assert.Equal(1, second.Opacity);
                var offset = second.RenderTransform as TranslateTransform;
                // A slide may leave a TranslateTransform on the item. The check accepts either no
                // transform or one back at zero, and it passes the animation type as the failure
                // message.
                Assert.True(offset == null || (offset.X == 0 && offset.Y == 0), type.ToString());
            }
        }

        [Fact]
        public void SecondaryContentFadesInOnTheItemsTimerOrAtOnceAndHidesWhenTheItemLeaves()
        {
            BannerItem plain = new BannerItem { Content = "1", SecondaryContent = "a" };
            BannerItem fading = new BannerItem { Content = "2", SecondaryContent = "b", IsSecondaryAnimationEnabled = true, SecondaryAnimationDelay = 40 };
            int plainDone = 0, fadingDone = 0;
            plain.SecondaryContentAnimationCompleted += (s, e) => plainDone++;
            fading.SecondaryContentAnimationCompleted += (s, e) => fadingDone++;
            Show(BannerAnimationType.Fade, plain, fading);
            // The plain item has no secondary animation enabled, so its completed event has
            // already fired once when shown and its secondary grid is fully opaque.
            Assert.Equal(1, plainDone);
            Assert.Equal(1, Inner(plain).Opacity);

            Plugin.Advance(TimeSpan.FromSeconds(3));
            Assert.Equal(0, Inner(plain).Opacity);
            Assert.Equal(0, fadingDone);
            // The switch happens at 3 s. By 400 ms later the fading item's secondary grid must be
            // part-way visible, and after 1 s in total the fade must have completed exactly once.
            Plugin.Advance(TimeSpan.FromMilliseconds(400));
            Assert.InRange(Inner(fading).Opacity, 0.01, 0.99);
            Plugin.Advance(TimeSpan.FromMilliseconds(600));
            Assert.Equal(1, fadingDone);
            Assert.Equal(1, Inner(fading).Opacity);
        }
    }
}
