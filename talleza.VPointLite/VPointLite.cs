using System;
using System.IO;

using System.Windows.Forms;
using System.Drawing;

namespace talleza
{
    /// <summary>
    /// A dot marker on a control that can be dragged with the left or any mouse button, combined
    /// with basic point arithmetic and binary save/load of its position.
    /// </summary>
    [Serializable()]
    public class VPointLite
    {
        /// Types
        public enum State
        {
            /// <summary>
            /// NULL is the only state in which OnPaint skips drawing the dot.
            /// </summary>
            NULL,
            IDLE,
            CREATING,
            MOVING
        }

        /// Members
        private Control display = null;
        
        private PointF p;  // global membr
        
        private const int hitDelta = 4;

        private Color color;
        private Brush brush;
        private float delta = 3f;
        private State curState = State.NULL;

        PointF offset = new PointF();

        /// Properties
        public State CurState
        {
            get
            {
                return curState;
            }
            set
            {
                curState = value;
            }
        }
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // Setting the same color again keeps the current brush; a new color disposes the
                // old brush before replacing it, so the class owns exactly one brush at a time.
                if (color != value)
                {
                    color = value;
                    brush.Dispose();
                    brush = new SolidBrush(color);
                }
            }
        }
        public float X
        {
            get
            {
                return p.X;
            }
            set
            {
                p.X = value;
            }
        }
        public float Y
        {
            get
            {
                return p.Y;
            }
            set
            {
                p.Y = value;
            }
        }
        public int iX 
        { 
            get 
            { 
                // Math.Round on a double rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
                return (int)Math.Round(p.X, 0); 
            } 
        }
        public int iY 
        { 
            get 
            { 
                return (int)Math.Round(p.Y, 0); 
            } 
        }
        public Point Point
        {
            get
            {
                return new Point((int)Math.Round(p.X, 0), (int)Math.Round(p.Y, 0));
            }
        }
        public PointF PointF
        {
            get
            {
                return p;
            }
            set
            {
                p = value;
            }
        }



        /// Constructors
        public VPointLite() {
            p.X = 0;
            p.Y = 0;
            // Init leaves the state NULL, so a point built without coordinates is not painted
            // until its state is changed.
            Init();
        }
        public VPointLite(float x, float y) {
            p.X = x;
            p.Y = y;
            Init();
            // Set after Init, because Init resets the state to NULL.
            this.CurState = State.IDLE;
        }
        public VPointLite(Control display)
        {
            this.display = display;
            p.X = 0;
            p.Y = 0;
            Init();
            // Only the constructors taking a control hook Paint and MouseDown; MouseMove and
            // MouseUp are added only while a drag is in progress.
            Subscribe_Paint(display);
            Subscribe_MouseDown(display);
        }
        public VPointLite(Control display, float x, float y)
        {
            this.display = display;
            p.X = x;
            p.Y = y;
            Init();
            this.CurState = State.IDLE;
            Subscribe_Paint(display);
            Subscribe_MouseDown(display);
        }
        /// <summary>
        /// Subscribes MouseDown, used when the object is IDLE
        /// </summary>
        /// <param name="display"></param>
        public void Subscribe_MouseDown(Control display)
        {
            display.MouseDown += new MouseEventHandler(OnMouseDown);
        }
        /// <summary>
        /// Unsubscribes MouseDown, used when object NULL
        /// </summary>
        /// <param name="display"></param>
        public void UnSubscribe_MouseDown(Control display)
        {
            // Removing with a fresh delegate works because delegates compare equal when they share
            // target and method.
            display.MouseDown -= new MouseEventHandler(OnMouseDown);
        }
        /// <summary>
        /// Subscribes MouseMove, used when the object is MOVING
        /// </summary>
        /// <param name="display"></param>
        public void Subscribe_MouseMove(Control display)
        {
            display.MouseMove += new MouseEventHandler(OnMouseMove);
        }
        /// <summary>
        /// Unsubscribes MouseMove, used when not MOVING
        /// </summary>
        /// <param name="display"></param>
        public void UnSubscribe_MouseMove(Control display)
        {
            display.MouseMove -= new MouseEventHandler(OnMouseMove);
        }

        
        
        /// <summary>
        /// Subscribes MouseUp, used when the object is MOVING
        /// </summary>
        /// <param name="display"></param>
        public void Subscribe_MouseUp(Control display)
        {
            display.MouseUp += new MouseEventHandler(OnMouseUp);
        }
        public void UnSubscribe_MouseUp(Control display)
        {
            display.MouseUp -= new MouseEventHandler(OnMouseUp);
        }

        
        /// <summary>
        /// Subscribes Paint of the given control, and therfor
        /// it will all always be painted
        /// </summary>
        /// <param name="display"></param>
        public void Subscribe_Paint(Control display)
        {
            display.Paint += new PaintEventHandler(OnPaint);
        }
        /// <summary>
        /// Unsubscribes Paint of the given control, and therfor
        /// it will no longer be painted
        /// </summary>
        /// <param name="display"></param>
        public void UnSubscribe_Paint(Control display)
        {
            display.Paint -= new PaintEventHandler(OnPaint);            
        }



        /// <summary>
        /// this draws
        /// </summary>
        /// <param name="g"></param>
        public void Draw(Graphics g) {
            // The dot is a circle of radius delta centred on the point; with delta 3 it fills a 6
            // by 6 box from (X-3, Y-3).
            g.FillEllipse(brush, p.X - delta, p.Y - delta, 2 * delta, 2 * delta);
        }
        /// <summary>
        /// this draws
        /// </summary>
        /// <param name="g"></param>
        /// <param name="sBrush"></param>
        public void Draw(Graphics g, Brush sBrush)
        {
            g.FillEllipse(sBrush, p.X - delta, p.Y - delta, 2 * delta, 2 * delta);
        }



        /// Members
        public VPointLite PlusEquals(float x, float y) {
            p.X = p.X + x;
            p.Y = p.Y + y;
            // Changes this point in place and returns it so calls can be chained.
            return this;
        }
        public VPointLite MinusEquals(float x, float y) {
            p.X = p.X - x;
            p.Y = p.Y - y;
            return this;
        }
        public VPointLite TimesEquals(float scaler) {
            p.X = p.X * scaler;
            p.Y = p.Y * scaler;
            return this;
        }
        public VPointLite Plus(float x, float y) {
            // Returns a new point with no control attached, so it draws nothing and ignores the
            // mouse.
            return new VPointLite(p.X + x, p.Y + y);
        }
        public VPointLite Minus(float x, float y) {
            return new VPointLite(p.X - x, p.Y - y);
        }


        /// <summary>
        /// used to check whether the given point falls within
        /// x +/- delta, y +/- delta
        /// </summary>
        /// <param name="x">pivot x</param>
        /// <param name="y">pivot y</param>
        /// <returns>true if encloses, false if doesn't</returns>
        public bool Contains(float x, float y)
        {
            double dist2 = (x - this.p.X) * (x - this.p.X)
                          + (y - this.p.Y) * (y - this.p.Y);
            // Accepts points closer than hitDelta (4) units, comparing squares
            // to avoid a square root.
            if (dist2 < hitDelta * hitDelta) return true;

            return false;
        }
       
        /// <summary>
        /// distance from this to the given point
        /// </summary>
        /// <param name="x">pivot x</param>
        /// <param name="y">pivot y</param>
        /// <returns>distance</returns>
        public float DistanceTo(float x, float y)
        {
            return (float)Math.Sqrt((x - this.p.X) * (x - this.p.X) 
                                  + (y - this.p.Y) * (y - this.p.Y));
        }
        
        /// <summary>
        /// distance squared from this to the given point
        /// </summary>
        /// <param name="x">pivot x</param>
        /// <param name="y">pivot y</param>
        /// <returns>distance</returns>
        public float DistanceSquaredTo(float x, float y)
        {
            return (x - this.p.X) * (x - this.p.X)
                 + (y - this.p.Y) * (y - this.p.Y);
        }

        
        public float Norm()
        {
            return this.DistanceTo(0F, 0F);
        }

        public void NormTo(float newLength)
        {
            // A point at the origin has norm 0, so the float division gives infinite or NaN
            // coordinates.
            this.TimesEquals( newLength/this.Norm());
        }



        public static VPointLite AddPoints(float x1, float y1, float x2, float y2)
        {
            VPointLite res = new VPointLite();
            res.X = x1 + x2;
            res.Y = y1 + y2;
            return res;
        }

        public static VPointLite SubtractPoints(float x1, float y1, float x2, float y2)
        {
            VPointLite res = new VPointLite();
            res.X = x1 - x2;
            res.Y = y1 - y2;
            return res;
        }










        /// Serialization
        /// ---------
        public void Write(BinaryWriter bw)
        {
            // Writes X then Y as two 4-byte floats; Read must take them back in the same order.
            bw.Write(this.p.X);
            bw.Write(this.p.Y);
        }
        public void Read(BinaryReader br)
        {
            this.p.X = br.ReadSingle();
            this.p.Y = br.ReadSingle();
        }

        
        #region Local Members
        
        private void Init()
        {
            this.color = Color.Black;
            this.brush = new SolidBrush(this.color);
            this.CurState = State.NULL;
        }

        private void MoveTo(float x, float y)
        {
            p.X = x;
            p.Y = y;
        }
        #endregion






        #region Events
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // A press counts as a grab only strictly inside the radius hitDelta from the point.
            if (this.DistanceTo(e.X, e.Y) < hitDelta)
            {
                // The offset keeps the grab position relative to the centre, so the dot does not
                // jump to the cursor. Example: point (100, 50) pressed at (102, 49) gives offset
                // (-2, 1); moving to (110, 60) places the point at (108, 61).
                offset.X = this.p.X - e.X;
                offset.Y = this.p.Y - e.Y;


                // Move and up handlers are attached only for the duration of a drag, so idle mouse
                // motion costs nothing.
                this.Subscribe_MouseMove(this.display);
                this.Subscribe_MouseUp(this.display);

                this.CurState = State.MOVING;
            }
        }
    
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            switch (this.curState)
            {
                case State.MOVING:
                    this.MoveTo(e.X + offset.X, e.Y + offset.Y);
                    // The whole control is invalidated so the dot is erased at its old place and
                    // painted at the new one.
                    display.Invalidate();
                    break;
            }
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            switch (this.curState)
            {
                case State.MOVING:
                    // Both drag handlers are detached here, matching the pair attached in
                    // OnMouseDown.
                    this.UnSubscribe_MouseMove(this.display);
                    this.UnSubscribe_MouseUp(this.display);
                    this.CurState = State.IDLE;
                    break;

            }


        }

        /// <summary>
        /// Completely draws and displays, all elements used are invalidated & redrawn, 
        /// therefore in this particular case, the above three events
        /// handle only seleced items (vec4), and all others draw on hit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            //hide whole point, by not being state.NULL
            if (this.curState != State.NULL)
            {
                // The previous clip is saved and restored so later Paint handlers on the same
                // control draw unaffected.
                Region save = e.Graphics.Clip;
                // Clipping to the dot's box limits this drawing to the area the dot covers.
                e.Graphics.SetClip(GetClipRectangle());

                Draw(e.Graphics);

                e.Graphics.Clip = save;
                save.Dispose();
            }
        }
        
        private RectangleF GetClipRectangle()
        {
            // Same box as the ellipse in Draw; both must use the same delta to stay aligned.
            return new RectangleF(p.X - delta, p.Y - delta, 2f * delta, 2f * delta);
        }

        #endregion
    
    }
}
