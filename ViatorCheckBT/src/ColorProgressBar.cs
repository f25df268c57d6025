/*
 * Draws a ProgressBar itself so the bar can take any color, and setting ProgressBarColor repaints
 * at once.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Utility
{
    /// <summary>
    /// A ProgressBar that paints its bar in ProgressBarColor (Value 0-100).
    /// </summary>
    public class ColorProgressBar : ProgressBar
    {
        private Color progressBarColor = Color.Lime;

        public ColorProgressBar()
        {
            // UserPaint routes all drawing to OnPaint, and double buffering prevents flicker on
            // each repaint.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Color ProgressBarColor
        {
            get { return progressBarColor; }
            set
            {
                progressBarColor = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The fill width scales Value within Minimum..Maximum; for example Width 38 and Value
            // 50 of 0..100 gives 38*50/100 = 19 pixels.
            Rectangle rec = new Rectangle(0, 0, this.Width * (this.Value - this.Minimum) / (this.Maximum - this.Minimum), this.Height);
            e.Graphics.Clear(this.BackColor);
            using (SolidBrush brush = new SolidBrush(progressBarColor))
            {
                e.Graphics.FillRectangle(brush, rec);
            }
            // The -1 keeps the one-pixel border inside the client area.
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, this.Width - 1, this.Height - 1);
        }
    }
}
