/*
 * Draws a horizontal slider with two thumbs that select a low and a high value inside a
 * minimum-to-maximum range. compute_grabbers maps values to pixel rectangles and is shared by
 * painting, hit-testing and partial repaints. The mouse handlers keep a drag state in the
 * m_tracking fields, turn pointer positions back into values and pass them to internal_set_new_lo
 * or internal_set_new_hi. The property setters check MinimumValue <= LoValue <= HiValue <=
 * MaximumValue. The change events fire only for drags, not for property assignments.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    public partial class double_trackbar : UserControl
    {
        /// <summary>
        /// Signature for LoValueChanged and HiValueChanged; it receives the value before and after
        /// one drag step.
        /// </summary>
        public delegate void ValueChangedHandler(object sender, long oldValue, long newValue);

        public double_trackbar()
        {
            InitializeComponent();

            // http://msdn.microsoft.com/en-us/library/x9csfct8(v=VS.90).aspx
            // http://msdn.microsoft.com/en-us/library/system.windows.forms.controlstyles(v=VS.90).aspx
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.CacheText, true);
            SetStyle(ControlStyles.ContainerControl, false);
            // Opaque means the background is not painted for the control, so together with
            // UserPaint and AllPaintingInWmPaint, OnPaint is responsible for what appears.
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);

            // The default range is 0 to 10 with both thumbs at the ends; fields are assigned
            // directly, so no checks or events run here.
            m_minValue = 0;
            m_maxValue = 10;
            m_loValue = m_minValue;
            m_hiValue = m_maxValue;
            MouseDown += new MouseEventHandler(this_MouseDown);
            MouseUp += new MouseEventHandler(this_MouseUp);
            MouseCaptureChanged += new EventHandler(this_MouseCaptureChanged);
            MouseMove += new MouseEventHandler(this_MouseMove);
        }

        /// <summary>
        /// Width in pixels of each thumb; the 20 subtracted from the client width in
        /// compute_grabbers and this_MouseMove is two of these.
        /// </summary>
        const int buttonWidth = 10;
        long m_minValue;
        long m_maxValue;
        long m_loValue;
        long m_hiValue;
        /// <summary>
        /// -1 means that thumb is not being dragged; otherwise it holds the pointer's pixel offset
        /// inside the grabbed thumb, so the thumb keeps its place under the pointer while dragging.
        /// </summary>
        int m_trackingLo = -1;
        int m_trackingHi = -1;

        public long MaximumValue
        {
            get
            {
                return m_maxValue;
            }
            set
            {
                // Setting an equal value returns early and skips the repaint.
                if (value == m_maxValue)
                    return;
                if (value < m_minValue)
                    throw new ArgumentOutOfRangeException("New max cannot be less than the MinimumValue");
                m_maxValue = value;
                // Shrinking the maximum pulls both thumbs down with it: lo 4 and hi 9 with a new
                // maximum of 6 give lo 4 and hi 6. No change event is raised.
                m_loValue = Math.Min(m_loValue, m_maxValue);
                m_hiValue = Math.Min(m_hiValue, m_maxValue);
                Invalidate();
            }
        }
        public long MinimumValue
        {
            get
            {
                return m_minValue;
            }
            set
            {
                if (value == m_minValue)
                    return;
                if (value > m_maxValue)
                    throw new ArgumentOutOfRangeException("New min cannot be more than the MaximumValue");
                m_minValue = value;
                // Raising the minimum pushes both thumbs up to it; no change event is raised.
                m_loValue = Math.Max(m_loValue, m_minValue);
                m_hiValue = Math.Max(m_hiValue, m_minValue);
                Invalidate();
            }
        }
        public long LoValue
        {
            get
            {
                return m_loValue;
            }
            set
            {
                if (value == m_loValue)
                    return;
                if (value < m_minValue)
                    throw new ArgumentOutOfRangeException("New lo cannot be below the MinimumValue");
                if (value > m_hiValue)
                    throw new ArgumentOutOfRangeException("New lo cannot be above the hi value");

                // false suppresses LoValueChanged, so code that assigns LoValue gets no event for
                // its own change.
                internal_set_new_lo(value, false);
            }
        }
        public long HiValue
        {
            get
            {
                return m_hiValue;
            }
            set
            {
                if (value == m_hiValue)
                    return;
                if (value > m_maxValue)
                    throw new ArgumentOutOfRangeException("New hi cannot be above the MaximumValue");
                if (value < m_loValue)
                    throw new ArgumentOutOfRangeException("New hi cannot be below the lo value");

                // false suppresses HiValueChanged for programmatic assignments.
                internal_set_new_hi(value, false);
            }
        }

        public event ValueChangedHandler LoValueChanged;
        public event ValueChangedHandler HiValueChanged;

        protected override void OnPaint(PaintEventArgs e)
        {
            try {
                Rectangle clientRect = ClientRectangle;
                ControlPaint.DrawBorder3D(e.Graphics, clientRect, Border3DStyle.Raised);

                if (control_is_too_small_to_grab()) {
                    // If the user has resized the control too small, the lo and hi buttons will overlap. This destroys the hit-testing, and disables the programs ability to resize it. Therefore, do nothing.
                    ControlPaint.DrawButton(e.Graphics, clientRect, ButtonState.Normal);
                    return;
                }

                Rectangle loGrabber, hiGrabber;
                // The same rectangles are recomputed on each paint from the current values and
                // client width, so a resize or value change needs no cached layout.
                compute_grabbers(out loGrabber, out hiGrabber);

                // Render all the slider's pieces
                ControlPaint.DrawButton(e.Graphics, loGrabber, m_trackingLo != -1 ? ButtonState.Pushed : default(ButtonState));
                // A thumb is drawn pushed while it is being dragged; the dark fills that follow
                // cover the track left of lo and right of hi, inside the 1-pixel border.
                ControlPaint.DrawButton(e.Graphics, hiGrabber, m_trackingHi != -1 ? ButtonState.Pushed : default(ButtonState));

                // ...the left grey box
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, 1, 1, loGrabber.Left - 1, clientRect.Height - 3);
                // ...the right grey box
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, hiGrabber.Right, 1, clientRect.Width - hiGrabber.Right - 2, clientRect.Height - 3);
                // ...the space in between
                if (hiGrabber.Left - loGrabber.Right > 4) {
                    // A gap of more than 4 pixels between the thumbs is drawn as a raised bar.
                    ControlPaint.DrawButton(e.Graphics, loGrabber.Right, clientRect.Top, hiGrabber.Left - loGrabber.Right, clientRect.Height, ButtonState.Normal);
                }
                else {
                    // Narrower gaps, including thumbs that touch, get a flat fill.
                    e.Graphics.FillRectangle(SystemBrushes.Control, loGrabber.Right, clientRect.Top, hiGrabber.Left - loGrabber.Right, clientRect.Height);
                }
            }
            catch (Exception) {
                //  Swallow for now
            }
        }

        private void compute_grabbers(out Rectangle loGrabber, out Rectangle hiGrabber)
        {
            // Pixels left for value positions after reserving one thumb width on each side.
            int control_io_width = ClientRectangle.Width - 20;
            long value_range = (m_maxValue - m_minValue);

            loGrabber = new Rectangle();
            hiGrabber = new Rectangle();
            // With maximum equal to minimum there is no scale, so the thumbs are pinned to the
            // left and right edges.
            if (value_range == 0) {
                // Cannot compute proper grabbers if lo and hi are pointing at the same spot
                loGrabber = new Rectangle(0, 0, buttonWidth, ClientRectangle.Height);
                hiGrabber = new Rectangle(ClientRectangle.Right - buttonWidth, 0, buttonWidth, ClientRectangle.Height);
            }
            else {
                double scaleFactor = (double)control_io_width / (double)value_range;
                // The lo thumb sits just left of its value's pixel and the hi thumb just right of
                // it. Example: width 255 leaves 235 usable pixels, and range 0 to 10 gives 23.5
                // per unit. lo 0 yields a thumb at x 0 to 9, and hi 10 yields hiPoint 245, a thumb
                // at x 245 to 254.
                int loPoint = (int)((m_loValue - m_minValue) * scaleFactor) + buttonWidth;
                int hiPoint = (int)((m_hiValue - m_minValue) * scaleFactor) + buttonWidth;
                loGrabber = new Rectangle(loPoint - buttonWidth, 0, buttonWidth, ClientRectangle.Height);
                hiGrabber = new Rectangle(hiPoint, 0, buttonWidth, ClientRectangle.Height);
            }
        }

        private bool control_is_too_small_to_grab()
        {
            // With two 10-pixel thumbs, a client width of 23 or less counts as too small.
            return ClientRectangle.Width <= (2 * buttonWidth + 3);
        }

        private void this_MouseDown(object sender, MouseEventArgs e)
        {
            // Any click clears a previous drag state first; only a left press on a thumb starts a
            // new one, and lo is tested before hi.
            m_trackingLo = -1;
            m_trackingHi = -1;

            if (e.Button == MouseButtons.Left) {
                // Compute active rectangles
                Rectangle loGrabber, hiGrabber;
                compute_grabbers(out loGrabber, out hiGrabber);

                // Test for containment, start tracking
                if (loGrabber.Contains(e.Location)) {
                    // Remembers how far the pointer is from the lo thumb's right edge; Capture
                    // keeps mouse moves arriving after the pointer leaves the control.
                    m_trackingLo = Math.Max(0, loGrabber.Right - e.Location.X);
                    Invalidate(loGrabber);
                    Capture = true;
                }
                else if (hiGrabber.Contains(e.Location)) {
                    // For the hi thumb the offset is measured from its left edge, the edge that
                    // marks its value.
                    m_trackingHi = Math.Max(e.Location.X - hiGrabber.Left, 0);
                    Invalidate(hiGrabber);
                    Capture = true;
                }
            }
        }

        private void this_MouseUp(object sender, MouseEventArgs e)
        {
            // Releasing the button ends the drag and repaints the thumb so it no longer looks
            // pushed.
            if ((m_trackingLo != -1) || (m_trackingHi != -1)) {
                Rectangle loGrabber, hiGrabber;
                compute_grabbers(out loGrabber, out hiGrabber);

                if (m_trackingLo != -1) {
                    m_trackingLo = -1;
                    Invalidate(loGrabber);
                }
                if (m_trackingHi != -1) {
                    m_trackingHi = -1;
                    Invalidate(hiGrabber);
                }
            }
        }

        private void this_MouseCaptureChanged(object sender, EventArgs e)
        {
            // Same cleanup as this_MouseUp, for capture lost without a button release, so a thumb
            // does not stay pushed.
            if ((m_trackingLo != -1) || (m_trackingHi != -1)) {
                Rectangle loGrabber, hiGrabber;
                compute_grabbers(out loGrabber, out hiGrabber);

                if (m_trackingLo != -1) {
                    m_trackingLo = -1;
                    Invalidate(loGrabber);
                }
                if (m_trackingHi != -1) {
                    m_trackingHi = -1;
                    Invalidate(hiGrabber);
                }
            }
        }

        private void this_MouseMove(object sender, MouseEventArgs e)
        {
            // With a zero range there is no scale to invert, so drags do nothing.
            if (m_maxValue == m_minValue)
                return;
            if ((m_trackingLo != -1) || (m_trackingHi != -1)) {
                Rectangle loGrabber, hiGrabber;
                compute_grabbers(out loGrabber, out hiGrabber);

                if (m_trackingLo != -1) {
                    // Rebuilds the thumb's value pixel from the pointer and the saved offset, then
                    // converts pixels back to a value by truncation. Example: at 23.5 pixels per
                    // unit, a pointer at x 60 with offset 4 gives newX 54, and 54 / 23.5 = 2.29,
                    // so the value becomes min + 2.
                    int newX = e.X + m_trackingLo - buttonWidth;
                    int control_io_width = ClientRectangle.Width - 20;
                    long value_range = (m_maxValue - m_minValue);
                    double scaleFactor = (double)control_io_width / (double)value_range;
                    long value = ((long)(newX / scaleFactor)) + m_minValue;
                    value = Math.Max(value, m_minValue);
                    value = Math.Min(value, m_maxValue);
                    // After clamping to the range, lo is also held at or below hi, so dragging lo
                    // past hi stops at hi.
                    value = Math.Min(value, m_hiValue);
                    // Only real changes call the setter, passing the rectangle from before the
                    // change so the old spot is repainted.
                    if (value != m_loValue)
                        internal_set_new_lo(value, true, loGrabber);
                }
                else if (m_trackingHi != -1) {
                    long oldHi = m_hiValue;

                    // The hi thumb's left edge marks its value, so the offset is subtracted.
                    // Example: a pointer at x 130 with offset 3 gives newX 117, and 117 / 23.5 =
                    // 4.98, truncated to 4.
                    int newX = e.X - m_trackingHi - buttonWidth;
                    int control_io_width = ClientRectangle.Width - 20;
                    long value_range = (m_maxValue - m_minValue);
                    double scaleFactor = (double)control_io_width / (double)value_range;
                    long value = ((long)(newX / scaleFactor)) + m_minValue;
                    value = Math.Max(value, m_minValue);
                    value = Math.Min(value, m_maxValue);
                    // hi is held at or above lo.
                    value = Math.Max(value, m_loValue);
                    if (value != oldHi)
                        internal_set_new_hi(value, true, hiGrabber);
                }
            }
        }

        private void internal_set_new_lo(long newLo, bool fireEvent)
        {
            Rectangle loGrabber, hiGrabber;
            compute_grabbers(out loGrabber, out hiGrabber);
            // This overload, used by the LoValue setter, captures the thumb's rectangle before the
            // value changes.
            internal_set_new_lo(newLo, fireEvent, loGrabber);
        }
        private void internal_set_new_lo(long newLo, bool fireEvent, Rectangle oldGrabber)
        {
            long oldLo = m_loValue;
            m_loValue = newLo;
            // The event is raised after the field is updated, so handlers reading LoValue see the
            // new value.
            if (fireEvent && (LoValueChanged != null))
                LoValueChanged(this, oldLo, newLo);

            Rectangle loGrabber, hiGrabber;
            compute_grabbers(out loGrabber, out hiGrabber);
            // Repaints only the union of the old and new thumb positions, widened by 2 pixels on
            // each side, rather than the whole control.
            Rectangle repainter = Rectangle.Union(oldGrabber, loGrabber);
            repainter.Inflate(2, 0);
            Invalidate(repainter);
        }
        private void internal_set_new_hi(long newHi, bool fireEvent)
        {
            Rectangle loGrabber, hiGrabber;
            compute_grabbers(out loGrabber, out hiGrabber);
            internal_set_new_hi(newHi, fireEvent, hiGrabber);
        }
        private void internal_set_new_hi(long newHi, bool fireEvent, Rectangle oldGrabber)
        {
            long oldHi = m_hiValue;
            m_hiValue = newHi;
            // HiValueChanged is raised after the field changes, so HiValue already returns newHi
            // inside handlers.
            if (fireEvent && (HiValueChanged != null))
                HiValueChanged(this, oldHi, newHi);

            Rectangle loGrabber, hiGrabber;
            compute_grabbers(out loGrabber, out hiGrabber);
            // As for lo, old and new hi thumb areas are merged and widened by 2 pixels so both
            // spots repaint.
            Rectangle repainter = Rectangle.Union(oldGrabber, hiGrabber);
            repainter.Inflate(2, 0);
            Invalidate(repainter);
        }
    }
}
