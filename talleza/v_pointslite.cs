/*
 * Defines draggable 2D points drawn as small filled circles on a WinForms control, plus a list
 * type that creates, drags, paints and saves a set of them. Both types hook the control's
 * MouseDown and Paint events when given a control. They subscribe to MouseMove and MouseUp only
 * while a drag is in progress and unsubscribe on release. A drag records the gap between the
 * cursor and the point so the point keeps its grab position. Saved data is a plain binary stream
 * of single-precision coordinate pairs.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace talleza {
	
	//=========================================== VPointLite ==============================

	[Serializable]
	public class VPointLite {

		//---------- Locals ------------ 
		const int hitDelta = 4;
		/// <summary>
		/// Stays null for the constructors that take no control, so the mouse handlers, which call
		/// display.Invalidate, only work when a control was supplied.
		/// </summary>
		private Control display = null;
		private PointF p;
		/// <summary>
		/// Radius of the drawn dot; with 3 the dot and its clip rectangle are 6 by 6 pixels centred
		/// on p.
		/// </summary>
		private float delta = 3.0f;
		public enum State  {NULL, IDLE, CREATING, MOVING};
		/// <summary>
		/// A point left in NULL is skipped by OnPaint, while the (x, y) constructors move it to
		/// IDLE so it paints.
		/// </summary>
		private State curState = State.NULL;
		private Color color;
		private Brush brush;
		/// <summary>
		/// Point minus cursor at the moment of grabbing, added back to each later cursor position.
		/// </summary>
		private PointF offset;

		//---------- Properties ------------
		public State CurState {
			set { curState = value; }
			get { return curState; }
		}


		public Color Color {
			set { 
				// Returning early on an equal colour avoids disposing and rebuilding the brush for
				// nothing.
				if(color == value) return;
				color = value; 
				brush.Dispose();
				brush = new SolidBrush(color);
			}
			get { return color; }
			
		}

		public float X {
			set { p.X = value; }
			get { return p.X; }		
		}

		public float Y {
			set { p.Y = value; }
			get { return p.Y; }		
		}
		public int iX {	  
			get { return (int)Math.Round(p.X);}	  
		}
		public int iY {	  
			get { return (int)Math.Round(p.Y);}	  
		}

		public Point Point {
			get { return new Point((int)Math.Round(p.X),(int)Math.Round(p.Y)); }
		}

		public PointF PointF {
			set { p = value; }
			get { return p; }
		}

		//---------- Constructor ------------
		public VPointLite() {
			p.X = 0.0f;
			p.Y = 0.0f;
			Init();
		}
		
		//---------- Constructor ------------
		public VPointLite(float x, float y) {
			p.X = x;
			p.Y = y;
			Init();
			// Points built from coordinates start as IDLE, so a point built this way and later
			// attached to a control paints at once.
			CurState = State.IDLE;
		}

		//---------- Constructor ------------
		public VPointLite(Control display) {
			this.display = display;
			p.X = 0.0f;
			p.Y = 0.0f;
			Init();
			Subscribe_Paint(display);
			Subscribe_MouseDown(display);
		}
		
		//---------- Constructor ------------
		public VPointLite(Control display, float x, float y) {
			this.display = display;
			p.X = x;
			p.Y = y;
			Init();
			CurState = State.IDLE;
			Subscribe_Paint(display);
			Subscribe_MouseDown(display);
		}

		//   .......... PUBLIC METHODS ............
		public void Subscribe_MouseDown(Control display) {display.MouseDown += new MouseEventHandler(OnMouseDown);}
		public void UnSubscribe_MouseDown(Control display) {display.MouseDown -= new MouseEventHandler(OnMouseDown);}
		public void Subscribe_MouseMove(Control display) {display.MouseMove += new MouseEventHandler(OnMouseMove);}
		public void UnSubscribe_MouseMove(Control display) {display.MouseMove -= new MouseEventHandler(OnMouseMove);}
		public void Subscribe_MouseUp(Control display) {display.MouseUp += new MouseEventHandler(OnMouseUp);}
		public void UnSubscribe_MouseUp(Control display) {display.MouseUp -= new MouseEventHandler(OnMouseUp);}
		public void Subscribe_Paint(Control display) {display.Paint += new PaintEventHandler(OnPaint);}
		public void UnSubscribe_Paint(Control display) {display.Paint -= new PaintEventHandler(OnPaint);}

		public void Draw(Graphics g) {
			g.FillEllipse(brush,p.X-delta,p.Y-delta,2.0f*delta,2.0f*delta);
		}
		public void Draw(Graphics g, Brush sBrush) {
			g.FillEllipse(sBrush,p.X-delta,p.Y-delta,2.0f*delta,2.0f*delta);
		}

		/// <summary>
		/// These mutate this point and return it so calls can be chained; Plus and Minus instead
		/// return a fresh IDLE point with no control attached.
		/// </summary>
		public VPointLite PlusEquals(float x, float y) { p.X+=x; p.Y+=y; return this;}
		public VPointLite MinusEquals(float x, float y) { p.X-=x; p.Y-=y; return this;}
		public VPointLite TimesEquals(float scaler) { p.X*=scaler; p.Y*=scaler; return this;}
		public VPointLite Plus(float x, float y) { return new VPointLite(p.X+x,p.Y+y); }
		public VPointLite Minus(float x, float y) { return new VPointLite(p.X-x,p.Y-y); }
		public bool Contains(float x, float y) {
			double a;
			// Compares squared distances to skip the square root: at (10,10) a click at (12,13)
			// gives 4+9=13, under 4*4=16, so it hits.
			a = (x-p.X)*(x-p.X)+(y-p.Y)*(y-p.Y);
			if(a<hitDelta*hitDelta)return true ;
			else return false;
		}
		public float DistanceTo(float x, float y) {
			return (float)Math.Sqrt((x-p.X)*(x-p.X)+(y-p.Y)*(y-p.Y));
		}
		public float DistanceSquaredTo(float x, float y) {
			return (x-p.X)*(x-p.X)+(y-p.Y)*(y-p.Y);
		}
		public float Norm() {
			return DistanceTo(0.0f,0.0f);
		}
		public void NormTo(float newLength) {
			// Scales both coordinates by newLength/length, so (3,4) with newLength 10 becomes
			// (6,8).
			TimesEquals(newLength/Norm());
		}
		public static VPointLite AddPoints(float x1, float y1, float x2, float y2){
			VPointLite p = new VPointLite();
			p.X = x1 + x2;
			p.Y = y1 + y2;
			return p;
		}
		public static VPointLite SubtractPoints(float x1, float y1, float x2, float y2){
			VPointLite p = new VPointLite();
			p.X = x1 - x2;
			p.Y = y1 - y2;
			return p;
		}
		/// <summary>
		/// Writes X then Y as 4-byte singles; Read must take them in the same order.
		/// </summary>
		public void Write(BinaryWriter bw){
			bw.Write(p.X);
			bw.Write(p.Y);
		}
		public void Read(BinaryReader br){
			p.X = br.ReadSingle();
			p.Y = br.ReadSingle();
		}

		//.......... PRIVATE METHODS .........
		private void Init() {
			color = Color.Black;
			brush = new SolidBrush(color);
			// Routed through the property, though VPointLite's setter does nothing beyond storing
			// the value.
			CurState = State.NULL;
		}
		private void MoveTo(float x, float y) {
			p.X = x;
			p.Y = y;
		}

		private void OnMouseDown(object sender, MouseEventArgs e) {
			// Same hit radius as Contains, but with a real distance rather than a squared one.
			if(DistanceTo(e.X,e.Y) < hitDelta) {
				// Example: point (50,50) clicked at (52,49) gives offset (-2,1); moving to (60,60)
				// then places the point at (58,61).
				offset.X = p.X-e.X;
				offset.Y = p.Y-e.Y;
				// Move and up handlers are attached only for the length of the drag, so ordinary
				// mouse motion costs nothing.
				Subscribe_MouseMove(display);
				Subscribe_MouseUp(display);
				CurState = State.MOVING;
			}
		}
		private void OnMouseMove(object sender, MouseEventArgs e) {
			if(curState != State.MOVING)return;
			MoveTo(e.X+offset.X,e.Y+offset.Y);
			display.Invalidate();
		}
		private void OnMouseUp(object sender, MouseEventArgs e) {
			if(curState != State.MOVING)return;
			// Removing a freshly built delegate works because delegates compare equal by target
			// and method.
			UnSubscribe_MouseMove(display);
			UnSubscribe_MouseUp(display);
			CurState = State.IDLE;

		}
		
		
		private void OnPaint(object sender, PaintEventArgs e) {
			if(curState != State.NULL) {
				Region savRegion = e.Graphics.Clip;
				// Clipping to the dot's square limits this handler's drawing to the dot's own
				// area.
				e.Graphics.SetClip(GetClipRectangle());
				Draw(e.Graphics);
				// The clip saved above is put back so later Paint handlers on the same control are
				// not limited to this dot's square.
				e.Graphics.Clip = savRegion;
				savRegion.Dispose();
			}
		}
		private RectangleF GetClipRectangle() {
			return new RectangleF(p.X-delta,p.Y-delta,2.0f*delta,2.0f*delta);  
		}


	} // end class VPointLite

	public class PointsLiteEventArgs : System.EventArgs {
		/// <summary>
		/// Only one of the two fields is meaningful per event: the state name for StateChanged, the
		/// count for NumPointsChanged.
		/// </summary>
		public string newStateString;
		public int newNumPoints;

		public PointsLiteEventArgs(){}
		public PointsLiteEventArgs(string newStateString){
			this.newStateString = newStateString;
		}
		public PointsLiteEventArgs(int newNumPoints){
			this.newNumPoints = newNumPoints;
		}
	}

	public delegate void PointsLiteEventHandler(object sender, PointsLiteEventArgs e);

	//========================================= VPointsLite ===========================

	
	public class VPointsLite : IEnumerable {

		//----------- Locals ---------------
		public enum State  {NULL, IDLE, CREATING, MOVING};
		public class PointEnumerator  {
			private int nIndex;
			private VPointsLite points;
			public PointEnumerator(VPointsLite points) {
				this.points = points;
				// Starts before the first element so the first MoveNext lands on index 0.
				nIndex = -1;
			}
			public bool MoveNext() {
				nIndex++;
				return(nIndex < points.Count);
			}
			public VPointLite Current { get { return(points[nIndex]); } } 
		}
		//Local variables
		private Control display = null;
		/// <summary>
		/// Holds VPointLite items only; every loop casts its elements to that type.
		/// </summary>
		private ArrayList list;
		/// <summary>
		/// The point currently being dragged, set on a hit in IDLE and moved by OnMouseMove.
		/// </summary>
		private VPointLite point;
		/// <summary>
		/// Cursor minus point at grab time, the opposite sign of VPointLite.offset, so moves
		/// subtract it.
		/// </summary>
		private float offsetX;
		private float offsetY;
		private Pen penJoin;
		private VPointsLite.State curState;
		/// <summary>
		/// When true, Paint links consecutive points with blue lines in list order.
		/// </summary>
		private bool bJOINED = false;
		private PointsLiteEventHandler stateChangedHandlers = null;
		public event PointsLiteEventHandler StateChanged {
			add { stateChangedHandlers += value; }
			remove { stateChangedHandlers -= value;}
		}
		private PointsLiteEventHandler numPointsChangedHandlers = null;
		public event PointsLiteEventHandler NumPointsChanged {
			add { numPointsChangedHandlers += value; }
			remove { numPointsChangedHandlers -= value;}
		}

		//--------- Properties ---------------
		public State CurState {
			set { 
				// Every assignment raises StateChanged with the state name, even if the value did
				// not change.
				curState = value; 
				if(stateChangedHandlers != null)
					stateChangedHandlers(this,new PointsLiteEventArgs(curState.ToString()));
			}
			get { return curState; }
		}
		public Graphics Graphics {
			get { 
				// Each call creates a new Graphics object from the control.
				if(display != null)return display.CreateGraphics();
				else return null;
			}
		}

		public bool boolJOINED {
			get { return bJOINED; }
			set { bJOINED = value; }
		}
		public int Count {
			get { return(list.Count); }
		}

		public VPointLite this[int idx] {
			get { 
				if(idx > -1 && idx < list.Count) return((VPointLite)list[idx]);
				else {
					// An out-of-range read shows a message box and returns a throwaway point at
					// (-999,-999) instead of throwing.
					MessageBox.Show("Index out of bounds","VPointsLite",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return(new VPointLite(-999,-999));
				}
			}
			set { 
				// Setting index Count appends; any other out-of-range index is ignored.
				if(idx > -1 && idx < list.Count)list[idx] = value;
				else if (idx == list.Count) list.Add(value);
			}
		}



	

		//----------- Constructors ---------------
		public VPointsLite(Control display){
			this.display = display;
			this.display.MouseDown += new MouseEventHandler(OnMouseDown);
			this.display.Paint += new PaintEventHandler(OnPaint);
			Init();
		}

		public VPointsLite(VPointsLite pts){
			Init();
			// The source list is taken before pts is reassigned, so the copy loop reads the
			// original points.
			ArrayList source = pts.list;
			if(pts.display != null) {
				display = pts.display;
				pts = new VPointsLite(display);
				display.MouseDown += new MouseEventHandler(OnMouseDown);
				display.MouseMove += new MouseEventHandler(OnMouseMove);
				display.MouseUp += new MouseEventHandler(OnMouseUp);
				display.Paint += new PaintEventHandler(OnPaint);
			}
			
			VPointLite p;
			foreach(VPointLite pt in source) {
				// Copies are new IDLE points with no control, so they don't hook events themselves
				// and are drawn only through this list.
				p = new VPointLite(pt.X, pt.Y);
				list.Add(p);
			}
		}
		
		//------------------- IEnumerable methods ----------------
		public IEnumerator GetEnumerator() {
			return list.GetEnumerator();
		}

		public void View(){
			int x;
			foreach(VPointLite p in list) {
				x = 10;
			}
		}


		//---------------- METHODS ------------------

		public void Add(VPointLite p) {list.Add(p);}
		public void Clear() {
			list.Clear();
			CurState = State.NULL;
		}

		public void Write(BinaryWriter bw) {
			// Layout is an Int32 count followed by one X,Y single pair per point, matching Read.
			bw.Write(list.Count);
			foreach(VPointLite p in list) p.Write(bw);
		}

		public void Read(BinaryReader br) {
			list.Clear();
			int n = br.ReadInt32();
			for(int i=0;i<n;i++) {
				VPointLite p = new VPointLite();
				p.Read(br);
				list.Add(p);
			}
			// Loaded points are made draggable by entering IDLE, since OnMouseDown ignores clicks
			// in NULL.
			CurState = State.IDLE;
		}

		public void Paint(PaintEventArgs e) {
			foreach(VPointLite p in list) p.Draw(e.Graphics);
		}

		//.................. PRIVATE METHODS ...........................

		private void Init () {
			list = new ArrayList();
			CurState = State.NULL;
			penJoin = new Pen(Color.Blue,1.0f);
		}

		private void OnMouseDown(object sender, MouseEventArgs e) {
			
			switch (CurState) {
				case State.CREATING:
				// In CREATING each click appends a point at the cursor and reports the new count.
				VPointLite p = new VPointLite(e.X,e.Y);
				Add(p);
				if(display!= null)display.Invalidate();
				if(numPointsChangedHandlers != null)
					numPointsChangedHandlers(this,new PointsLiteEventArgs(list.Count));
				break;
				case State.IDLE:
					// Hit testing returns the first point in list order, so with overlapping
					// points the earliest added wins.
					int n = Contains(e.X,e.Y);
					if(n<0)return;
					point = this[n];
					offsetX = e.X-point.X;
					offsetY = e.Y-point.Y;
					display.MouseMove += new MouseEventHandler(OnMouseMove);
					display.MouseUp	+= new MouseEventHandler(OnMouseUp);
					CurState = State.MOVING;
				break;


			}
		}
		private void OnMouseMove(object sender, MouseEventArgs e) {
			if(curState != State.MOVING)return;
			point.X = e.X-offsetX;
			point.Y = e.Y-offsetY;
			display.Invalidate();
		}
		private void OnMouseUp(object sender, MouseEventArgs e) {
			if(curState != State.MOVING)return;
			// The state returns to IDLE before the move and up handlers are detached.
			CurState = State.IDLE;
			display.MouseMove -= new MouseEventHandler(OnMouseMove);
			display.MouseUp	-= new MouseEventHandler(OnMouseUp);
		}
		private int Contains(int x, int y) {
			int n = list.Count;
			for(int i=0;i<n;i++)
				if(this[i].Contains(x,y)) return i;
			return -1;
		}

		public void Paint(Graphics g) {
			
			if(bJOINED) {
				int n = list.Count;
				for(int i=0;i<n-1;i++) {
					this[i].Draw(g);
					g.DrawLine(penJoin,this[i].Point,this[i+1].Point);
				}
				// The guard covers an empty list, where n-1 would be -1.
				if(n > 0) this[n-1].Draw(g);

			}
			else {
				for(int i =0; i < list.Count; i++) this[i].Draw(g);
			}
		}


		private void OnPaint(object sender, PaintEventArgs e) {
			Paint(e.Graphics);
		}



	}


} //talleza
