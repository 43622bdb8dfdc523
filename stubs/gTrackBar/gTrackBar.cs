// Stand-in for the gTrackBar slider control (gTrackBar.gTrackBar), with the members AudioControl uses.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace gTrackBar
{
    /// <summary>
    /// A horizontal slider: a track (played part in SliderColorLow, the rest in SliderColorHigh),
    /// optional ticks and border, and a thumb coloured by state (up, hover, down). Clicking or
    /// dragging with the left mouse button moves the thumb to the mouse; the arrow, page, Home and
    /// End keys step by ChangeSmall / ChangeLarge. Value maps linearly onto the control's width.
    /// Properties without a drawing role here (value box, label, up/down buttons...) are kept only.
    /// </summary>
    public class gTrackBar : UserControl
    {
        public enum eBrushStyle { Solid, Linear }

        public enum eShape { Rectangle, Ellipse }

        public enum eTickType { None, Middle }

        public enum eValueBox { None }

        public delegate void ValueChangedEventHandler(object sender, EventArgs e);

        public event ValueChangedEventHandler ValueChanged;

        private int value;
        private int minValue;
        private int maxValue = 100;
        private bool dragging;
        private bool hovering;

        public gTrackBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            Size = new Size(150, 20);
        }

        public int Value
        {
            get { return value; }
            set
            {
                int v = Math.Max(minValue, Math.Min(maxValue, value));
                if (v != this.value)
                {
                    this.value = v;
                    Invalidate();
                    OnValueChanged(EventArgs.Empty);
                }
            }
        }

        public int MinValue
        {
            get { return minValue; }
            set { minValue = value; Value = this.value; Invalidate(); }
        }

        public int MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; Value = this.value; Invalidate(); }
        }

        public int ChangeSmall { get; set; } = 1;
        public int ChangeLarge { get; set; } = 10;
        /// <summary>
        /// The slider keeps the Orientation it is given, but OnPaint, the mouse handling and the
        /// value mapping always work along the width, so a Vertical setting still gives a
        /// horizontal slider in this stub, unlike gTrackBar, which draws and drags vertically when
        /// Orientation is Vertical.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        public Color SliderColorLow { get; set; } = Color.DodgerBlue;
        public Color SliderColorHigh { get; set; } = Color.Gray;
        public int SliderWidthLow { get; set; } = 2;
        public int SliderWidthHigh { get; set; } = 1;
        public LineCap SliderCapStart { get; set; } = LineCap.Flat;
        public LineCap SliderCapEnd { get; set; } = LineCap.Flat;
        public Size SliderSize { get; set; } = new Size(10, 10);
        public eShape SliderShape { get; set; } = eShape.Ellipse;
        public Image SliderImage { get; set; }
        public PointF SliderFocalPt { get; set; }
        public PointF SliderHighlightPt { get; set; }

        public eBrushStyle BrushStyle { get; set; } = eBrushStyle.Linear;
        public LinearGradientMode BrushDirection { get; set; } = LinearGradientMode.Vertical;
        public Color ColorUp { get; set; } = Color.DodgerBlue;
        public Color ColorUpBorder { get; set; } = Color.CornflowerBlue;
        public Color ColorUpHiLt { get; set; } = Color.Gainsboro;
        public Color ColorHover { get; set; } = Color.DodgerBlue;
        public Color ColorHoverBorder { get; set; } = Color.CornflowerBlue;
        public Color ColorHoverHiLt { get; set; } = Color.White;
        public Color ColorDown { get; set; } = Color.DodgerBlue;
        public Color ColorDownBorder { get; set; } = Color.CornflowerBlue;
        public Color ColorDownHiLt { get; set; } = Color.DarkGray;

        public bool BorderShow { get; set; }
        public Color BorderColor { get; set; } = Color.Black;
        public bool ShowFocus { get; set; }

        public eTickType TickType { get; set; }
        public int TickInterval { get; set; } = 10;
        public Color TickColor { get; set; } = Color.DarkGray;
        public int TickWidth { get; set; } = 5;

        public Color AButColorA { get; set; }
        public Color AButColorB { get; set; }
        public Color AButColorBorder { get; set; }
        public Color ArrowColorUp { get; set; }
        public Color ArrowColorHover { get; set; }
        public Color ArrowColorDown { get; set; }
        public bool UpDownShow { get; set; }
        public bool UpDownAutoWidth { get; set; }
        public int UpDownWidth { get; set; }
        public bool FloatValue { get; set; }
        public Font FloatValueFont { get; set; }
        public Color FloatValueFontColor { get; set; }
        public string Label { get; set; }
        public bool LabelShow { get; set; }
        public StringAlignment LabelAlighnment { get; set; }
        public Color LabelColor { get; set; }
        public Font LabelFont { get; set; }
        public Padding LabelPadding { get; set; }
        public eValueBox ValueBox { get; set; }
        public Color ValueBoxBackColor { get; set; }
        public Color ValueBoxBorder { get; set; }
        public Font ValueBoxFont { get; set; }
        public Color ValueBoxFontColor { get; set; }
        public eShape ValueBoxShape { get; set; }
        public Size ValueBoxSize { get; set; }

        protected virtual void OnValueChanged(EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        /// <summary>The x of a value: its share of the range times the width.</summary>
        private float XOf(int v)
        {
            int range = maxValue - minValue;
            return range <= 0 ? 0f : (float)(v - minValue) / range * Width;
        }

        private void SetValueFromX(int x)
        {
            if (Width > 0)
            {
                Value = minValue + (int)Math.Round((double)x / Width * (maxValue - minValue));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float half = SliderSize.Width / 2f;
            float mid = Height / 2f;
            float x = Math.Max(half, Math.Min(Width - half, XOf(value)));

            using (var high = new Pen(Enabled ? SliderColorHigh : SystemColors.ControlDark, Math.Max(1, SliderWidthHigh)) { StartCap = SliderCapStart, EndCap = SliderCapEnd })
            using (var low = new Pen(Enabled ? SliderColorLow : SystemColors.ControlDark, Math.Max(1, SliderWidthLow)) { StartCap = SliderCapStart, EndCap = SliderCapEnd })
            {
                g.DrawLine(high, x, mid, Width - half, mid);
                g.DrawLine(low, half, mid, x, mid);
            }

            int range = maxValue - minValue;
            if (TickType != eTickType.None && TickInterval > 0 && range > 0 && range / TickInterval <= Width)
            {
                using (var tick = new Pen(TickColor))
                {
                    for (int v = minValue; v <= maxValue; v += TickInterval)
                    {
                        float tx = Math.Max(half, Math.Min(Width - half, XOf(v)));
                        g.DrawLine(tick, tx, mid - TickWidth / 2f, tx, mid + TickWidth / 2f);
                    }
                }
            }

            var thumb = new RectangleF(x - half, mid - SliderSize.Height / 2f, Math.Max(1, SliderSize.Width), Math.Max(1, SliderSize.Height));
            if (SliderImage != null)
            {
                g.DrawImage(SliderImage, thumb);
            }
            else
            {
                Color face = dragging ? ColorDown : hovering ? ColorHover : ColorUp;
                Color hilite = dragging ? ColorDownHiLt : hovering ? ColorHoverHiLt : ColorUpHiLt;
                Color border = dragging ? ColorDownBorder : hovering ? ColorHoverBorder : ColorUpBorder;
                if (!Enabled)
                {
                    face = hilite = border = SystemColors.ControlDark;
                }
                using (Brush brush = BrushStyle == eBrushStyle.Linear ? new LinearGradientBrush(thumb, hilite, face, BrushDirection) : (Brush)new SolidBrush(face))
                using (var pen = new Pen(border))
                {
                    if (SliderShape == eShape.Ellipse)
                    {
                        g.FillEllipse(brush, thumb);
                        g.DrawEllipse(pen, thumb);
                    }
                    else
                    {
                        g.FillRectangle(brush, thumb);
                        g.DrawRectangle(pen, thumb.X, thumb.Y, thumb.Width, thumb.Height);
                    }
                }
            }

            if (BorderShow)
            {
                using (var pen = new Pen(BorderColor))
                {
                    g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
            }
            if (ShowFocus && Focused)
            {
                ControlPaint.DrawFocusRectangle(g, ClientRectangle);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = true;
                Focus();
                SetValueFromX(e.X);
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragging)
            {
                SetValueFromX(e.X);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (dragging && e.Button == MouseButtons.Left)
            {
                SetValueFromX(e.X);
                dragging = false;
                Invalidate();
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hovering = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hovering = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left: case Keys.Down: Value = value - ChangeSmall; break;
                case Keys.Right: case Keys.Up: Value = value + ChangeSmall; break;
                case Keys.PageDown: Value = value - ChangeLarge; break;
                case Keys.PageUp: Value = value + ChangeLarge; break;
                case Keys.Home: Value = minValue; break;
                case Keys.End: Value = maxValue; break;
            }
            base.OnKeyDown(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }
    }
}
