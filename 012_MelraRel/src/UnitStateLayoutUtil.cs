/*
 * Gives a window one of five preset widths and starting heights, sets its alignment to top left,
 * then centers it on screen and lets its height follow its content. A null window is ignored.
 */
using System.Windows;

namespace MelraRel
{
    public static class UnitStateLayoutUtil
    {
        public enum eLayoutType
        {
            oneColumn,
            oneColumnShortHeight,
            twoColumn,
            twoColumnShort,
            twoColumnLong,
        }
        /// <summary>
        /// One-column layouts are 400 wide and two-column layouts are 600 wide, with heights of
        /// 400, 300 or 550 depending on the type; twoColumnShort, for example, gives 600 by 300. A
        /// value outside the enum changes no size but still receives the centering and sizing
        /// below.
        /// </summary>
        public static void setCommonWindow(eLayoutType type, Window window)
        {
            if (window == null)
            {
                return;
            }
            switch ( type )
            {
                case eLayoutType.oneColumn:
                    window.Width = 400;
                    window.Height = 400;
                    window.HorizontalAlignment = HorizontalAlignment.Left;
                    window.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case eLayoutType.oneColumnShortHeight:
                    window.Width = 400;
                    window.Height = 300;
                    window.HorizontalAlignment = HorizontalAlignment.Left;
                    window.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case eLayoutType.twoColumn:
                    window.Width = 600;
                    window.Height = 400;
                    window.HorizontalAlignment = HorizontalAlignment.Left;
                    window.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case eLayoutType.twoColumnShort:
                    window.Width = 600;
                    window.Height = 300;
                    window.HorizontalAlignment = HorizontalAlignment.Left;
                    window.VerticalAlignment = VerticalAlignment.Top;
                    break;
                case eLayoutType.twoColumnLong:
                    window.Width = 600;
                    window.Height = 550;
                    window.HorizontalAlignment = HorizontalAlignment.Left;
                    window.VerticalAlignment = VerticalAlignment.Top;
                    break;
            }
            // These two settings apply to every layout. With SizeToContent.Height the window fits
            // its height to its content, so the heights above are replaced while the widths stay
            // fixed. WindowStartupLocation takes effect only when a window is first shown, so
            // calling this on a window already on screen does not move it.
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.SizeToContent = SizeToContent.Height;
        }
    }
}
