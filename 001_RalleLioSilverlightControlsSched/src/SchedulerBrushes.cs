using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace RalleLio.Silverlight.Controls.Scheduler
{
    /// <summary>
    /// Defines the default Scheduler Brushes to be used.
    /// </summary>
    public class SchedulerBrushes
    {
        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBlueBrush1 = new SolidColorBrush(Color.FromArgb(255, 165, 191, 225));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderBrushBlue1 = new SolidColorBrush(Color.FromArgb(255, 141, 174, 217));
        /// <summary>
        /// Brush with green color.
        /// </summary>
        public static SolidColorBrush SchedulerGreenBrush1 = new SolidColorBrush(Color.FromArgb(255, 177, 205, 165));

        /// <summary>
        /// Brush with green color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderGreenBrush1 = new SolidColorBrush(Color.FromArgb(255, 156, 191, 139));

        /// <summary>
        /// Brush with pink color.
        /// </summary>
        public static SolidColorBrush SchedulerPinkBrush1 = new SolidColorBrush(Color.FromArgb(255, 219, 172, 188));

        /// <summary>
        /// Brush with pink color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderPinkBrush1 = new SolidColorBrush(Color.FromArgb(255, 209, 149, 170));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBlueBrush2 = new SolidColorBrush(Color.FromArgb(255, 206, 219, 239));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderBlueBrush2 = new SolidColorBrush(Color.FromArgb(255, 165, 191, 225));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBlueBrush3 = new SolidColorBrush(Color.FromArgb(255, 164, 205, 205));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderBlueBrush3 = new SolidColorBrush(Color.FromArgb(255, 140, 191, 192));
        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBlueBrush4 = new SolidColorBrush(Color.FromArgb(255, 155, 155, 220));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderBlueBrush4 = new SolidColorBrush(Color.FromArgb(255, 140, 140, 215));

        /// <summary>
        /// Brush with green color.
        /// </summary>
        public static SolidColorBrush SchedulerGreenBrush2 = new SolidColorBrush(Color.FromArgb(255, 165, 206, 178));

        /// <summary>
        /// Brush with green color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderGreenBrush2 = new SolidColorBrush(Color.FromArgb(255, 141, 193, 157));

        /// <summary>
        /// Brush with red color.
        /// </summary>
        public static SolidColorBrush SchedulerRedBrush1 = new SolidColorBrush(Color.FromArgb(255, 221, 172, 172));

        /// <summary>
        /// Brush with red color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderRedBrush1 = new SolidColorBrush(Color.FromArgb(255, 211, 150, 150));

        /// <summary>
        /// Brush with yellow color.
        /// </summary>
        public static SolidColorBrush SchedulerGreenBrush3 = new SolidColorBrush(Color.FromArgb(255, 201, 201, 162));

        /// <summary>
        /// Brush with yellow color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderGreenBrush3 = new SolidColorBrush(Color.FromArgb(255, 186, 186, 137));

        /// <summary>
        /// Brush with pink color.
        /// </summary>
        public static SolidColorBrush SchedulerPinkBrush2 = new SolidColorBrush(Color.FromArgb(255, 191, 175, 225));

        /// <summary>
        /// Brush with pink color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderPinkBrush2 = new SolidColorBrush(Color.FromArgb(255, 174, 153, 216));

        /// <summary>
        /// Brush with red color.
        /// </summary>
        public static SolidColorBrush SchedulerRedBrush2 = new SolidColorBrush(Color.FromArgb(255, 207, 193, 165));

        /// <summary>
        /// Brush with red color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderRedBrush2 = new SolidColorBrush(Color.FromArgb(255, 196, 176, 141));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBlueBrush5 = new SolidColorBrush(Color.FromArgb(255, 164, 205, 191));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderBlueBrush5 = new SolidColorBrush(Color.FromArgb(255, 139, 191, 174));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBlueBrush6 = new SolidColorBrush(Color.FromArgb(255, 168, 197, 212));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderBlueBrush6 = new SolidColorBrush(Color.FromArgb(255, 144, 182, 200));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBlueBrush7 = new SolidColorBrush(Color.FromArgb(255, 172, 188, 219));

        /// <summary>
        /// Brush with blue color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderBlueBrush7 = new SolidColorBrush(Color.FromArgb(255, 150, 169, 209));

        /// <summary>
        /// Brush with yellow color.
        /// </summary>
        public static SolidColorBrush SchedulerYellowBrush1 = new SolidColorBrush(Color.FromArgb(255, 255, 230, 159));

        /// <summary>
        /// Brush with yellow color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderYellowBrush1 = new SolidColorBrush(Color.FromArgb(255, 255, 223, 134));

        /// <summary>
        /// Brush with yellow color.
        /// </summary>
        public static SolidColorBrush SchedulerYellowBrush2 = new SolidColorBrush(Color.FromArgb(255, 255, 242, 0));

        /// <summary>
        /// Brush with yellow color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderYellowBrush2 = new SolidColorBrush(Color.FromArgb(255, 255, 223, 134));

        /// <summary>
        /// Brush with yellow color.
        /// </summary>
        public static SolidColorBrush SchedulerYellowBrush3 = new SolidColorBrush(Color.FromArgb(255, 239, 228, 176));

        /// <summary>
        /// Brush with yellow color.
        /// </summary>
        public static SolidColorBrush SchedulerBorderYellowBrush3 = new SolidColorBrush(Color.FromArgb(255, 255, 223, 134));

        /// <summary>
        /// Brush with orange color.
        /// </summary>
        public static SolidColorBrush SchedulerOrangeBrush1 = new SolidColorBrush(Color.FromArgb(255, 255, 201, 14));

        /// <summary>
        /// Brush with orange color.
        /// </summary>
        public static SolidColorBrush SchedulerBordeOrange1Brush = new SolidColorBrush(Color.FromArgb(255, 255, 223, 134));

    }
}
