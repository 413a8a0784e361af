/*
 * Points held by a VPointsLite bound to the picture box are moved by a pairwise rule, either on a
 * timer or one pass at a time. Assigning CurState sets which buttons are enabled and the status
 * text, and the collection's count-changed event moves the form to IDLE once four points exist.
 * Timer ticks and the single-step button both call PointsEmerge on the shared points object and
 * then invalidate the picture box to repaint it. Open and Save As pass the collection to its own
 * Read and Write through binary streams.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using talleza;

namespace emerge02
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel0;
		private System.Windows.Forms.Panel panel1;

		/// <summary>
		/// After a single step curState stays EMERGE_SINGLE, where timer ticks do nothing, until
		/// another state is assigned.
		/// </summary>
		public enum State { NULL, EMERGING, IDLE, ITERATING, EMERGE_SINGLE }
		/// <summary>
		/// Setting the state also sets which buttons are enabled and the status text. EMERGE_SINGLE
		/// runs one pass and leaves the buttons as they are.
		/// </summary>
		public State CurState 
		{
			set
			{
				curState = value;
				switch( curState )
				{
					case State.NULL:
						b_new.Enabled = false;
						b_open.Enabled = true;
						b_saveAs.Enabled = false;
						b_emerge.Enabled = false;
						b_emergeSingle.Enabled = false;
						sb.Panels[0].Text = "   State Null";
						sb.Panels[1].Text = "  MouseDown to add a point.   Any enabled button ";
						break;
					case State.EMERGING:
						b_new.Enabled = false;
						b_open.Enabled = false;
						b_saveAs.Enabled = false;
						b_emergeSingle.Enabled = false;
						sb.Panels[0].Text = "   State Emerging";
						sb.Panels[1].Text = "  MouseDown to add a point. ";
						break;
					case State.EMERGE_SINGLE:
						EmergeSingle();
						break;
					case State.ITERATING:
						b_emerge.Enabled = false;
						b_new.Enabled = false;
						b_open.Enabled = false;
						b_saveAs.Enabled = false;
						sb.Panels[0].Text = "   State Iterating";
						break;
					case State.IDLE:
						b_emerge.Enabled = true;
						b_new.Enabled = true;
						b_open.Enabled = true;
						b_saveAs.Enabled = true;
						b_emergeSingle.Enabled = true;
						sb.Panels[0].Text = "   State Idle";
						break;
				}
			}
			get
			{
				return curState;
			}
		}

		public float C
		{
			get
			{
				return c;
			}
			set
			{
				c = value;
			}
		}

		public int TickSpeed
		{
			get
			{
				return tickSpeed;
			}
			set
			{
				tickSpeed = value;
			}
		}

		private System.Windows.Forms.PictureBox picbox;
		private System.IO.FileStream output,input;
		private System.Windows.Forms.Button b_emerge;

		private string dlgEmergeFileFilter = "Emerge Files| *.emg; | Mrg Files( *.EMG)| *.emg";

		/// <summary>
		/// PointsEmerge scales each pairwise difference vector by C divided by the distance between
		/// the pair, so each contribution has the same length whatever the spacing when DistanceTo
		/// measures that vector.
		/// </summary>
		private float c = 8.125F;
		/// <summary>
		/// The constructor copies this into the trackbar, but the TickSpeed property changes only
		/// this field and not the timer interval.
		/// </summary>
		private int tickSpeed = 100;
		private State curState = State.NULL;

		private System.Windows.Forms.StatusBar sb;
		private System.Windows.Forms.GroupBox gb_numPoints;
		private System.Windows.Forms.Label l_numPoints;
		private System.Windows.Forms.GroupBox gb_tickSpeed;
		private VPointLite pointNow;
		private VPointLite pointPrev;
		private VPointsLite points;
		/// <summary>
		/// Open sets this to the same object as points, so New clearing it clears that one
		/// collection a second time.
		/// </summary>
		private VPointsLite pointsOrg;

		private string fileName = "c:\\documents and Settings\\jane doe\\My Documents\\a11";
		private System.Windows.Forms.TrackBar trackbar_tickSpeed;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Button b_emergeSingle;
	
		private Brush brushRed;
		private System.Windows.Forms.Button b_new;
		private System.Windows.Forms.Button b_open;
		private System.Windows.Forms.Button b_saveAs;
		private System.Windows.Forms.StatusBarPanel sb_panelState;
		private System.Windows.Forms.StatusBarPanel sb_panelHint;
		private System.ComponentModel.IContainer components;

		public Form1()
		{
			InitializeComponent();

			// The field is set directly first. The property is assigned below to apply the NULL
			// button and status setup.
			curState = State.NULL;
			points = new VPointsLite( picbox );
			// Count changes reach OnNumPointsChanged, which updates the label and may switch the
			// form to IDLE.
			points.NumPointsChanged += new PointsLiteEventHandler( OnNumPointsChanged );
			points.CurState = VPointsLite.State.CREATING;
			brushRed = new SolidBrush(Color.Red);

			b_new.Enabled = false;
			b_open.Enabled = true;
			b_saveAs.Enabled = false;
			// The timer interval is only set by the trackbar handler, so assigning the value here
			// gives the timer its first interval. With a range of 20 to 500 it is in milliseconds.
			trackbar_tickSpeed.Value = tickSpeed;
			CurState =State.NULL;
			this.b_emerge.Enabled = false;
			this.b_emergeSingle.Enabled = false;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.sb = new System.Windows.Forms.StatusBar();
			this.sb_panelState = new System.Windows.Forms.StatusBarPanel();
			this.panel0 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.picbox = new System.Windows.Forms.PictureBox();
			this.b_emerge = new System.Windows.Forms.Button();
			this.gb_numPoints = new System.Windows.Forms.GroupBox();
			this.l_numPoints = new System.Windows.Forms.Label();
			this.gb_tickSpeed = new System.Windows.Forms.GroupBox();
			this.trackbar_tickSpeed = new System.Windows.Forms.TrackBar();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.b_emergeSingle = new System.Windows.Forms.Button();
			this.b_new = new System.Windows.Forms.Button();
			this.b_open = new System.Windows.Forms.Button();
			this.b_saveAs = new System.Windows.Forms.Button();
			this.sb_panelHint = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.sb_panelState)).BeginInit();
			this.panel0.SuspendLayout();
			this.panel1.SuspendLayout();
			this.gb_numPoints.SuspendLayout();
			this.gb_tickSpeed.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackbar_tickSpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sb_panelHint)).BeginInit();
			this.SuspendLayout();
			// 
			// sb
			// 
			this.sb.Location = new System.Drawing.Point(0, 624);
			this.sb.Name = "sb";
			this.sb.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																				  this.sb_panelState,
																				  this.sb_panelHint});
			this.sb.ShowPanels = true;
			this.sb.Size = new System.Drawing.Size(912, 32);
			this.sb.SizingGrip = false;
			this.sb.TabIndex = 1;
			this.sb.Text = "statusBar1";
			// 
			// sb_panelState
			// 
			this.sb_panelState.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sb_panelState.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
			this.sb_panelState.Text = "Null";
			this.sb_panelState.Width = 42;
			// 
			// panel0
			// 
			this.panel0.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel0.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.panel1});
			this.panel0.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel0.Location = new System.Drawing.Point(208, 0);
			this.panel0.Name = "panel0";
			this.panel0.Size = new System.Drawing.Size(704, 624);
			this.panel0.TabIndex = 2;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.picbox});
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(688, 608);
			this.panel1.TabIndex = 0;
			// 
			// picbox
			// 
			this.picbox.BackColor = System.Drawing.SystemColors.Control;
			this.picbox.Location = new System.Drawing.Point(8, 8);
			this.picbox.Name = "picbox";
			this.picbox.Size = new System.Drawing.Size(664, 584);
			this.picbox.TabIndex = 0;
			this.picbox.TabStop = false;
			// 
			// b_emerge
			// 
			this.b_emerge.Location = new System.Drawing.Point(16, 552);
			this.b_emerge.Name = "b_emerge";
			this.b_emerge.Size = new System.Drawing.Size(184, 32);
			this.b_emerge.TabIndex = 3;
			this.b_emerge.Text = "Emerge";
			this.b_emerge.Click += new System.EventHandler(this.b_emerge_Click);
			// 
			// gb_numPoints
			// 
			this.gb_numPoints.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.l_numPoints});
			this.gb_numPoints.Location = new System.Drawing.Point(8, 24);
			this.gb_numPoints.Name = "gb_numPoints";
			this.gb_numPoints.Size = new System.Drawing.Size(192, 56);
			this.gb_numPoints.TabIndex = 4;
			this.gb_numPoints.TabStop = false;
			this.gb_numPoints.Text = "Number of Points";
			// 
			// l_numPoints
			// 
			this.l_numPoints.Location = new System.Drawing.Point(40, 24);
			this.l_numPoints.Name = "l_numPoints";
			this.l_numPoints.Size = new System.Drawing.Size(112, 24);
			this.l_numPoints.TabIndex = 0;
			this.l_numPoints.Text = "0";
			this.l_numPoints.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// gb_tickSpeed
			// 
			this.gb_tickSpeed.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.trackbar_tickSpeed});
			this.gb_tickSpeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gb_tickSpeed.Location = new System.Drawing.Point(16, 96);
			this.gb_tickSpeed.Name = "gb_tickSpeed";
			this.gb_tickSpeed.Size = new System.Drawing.Size(184, 104);
			this.gb_tickSpeed.TabIndex = 8;
			this.gb_tickSpeed.TabStop = false;
			this.gb_tickSpeed.Text = "Tick Speed";
			// 
			// trackbar_tickSpeed
			// 
			this.trackbar_tickSpeed.Location = new System.Drawing.Point(8, 32);
			this.trackbar_tickSpeed.Maximum = 500;
			this.trackbar_tickSpeed.Minimum = 20;
			this.trackbar_tickSpeed.Name = "trackbar_tickSpeed";
			this.trackbar_tickSpeed.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.trackbar_tickSpeed.Size = new System.Drawing.Size(168, 56);
			this.trackbar_tickSpeed.TabIndex = 0;
			this.trackbar_tickSpeed.TickFrequency = 100;
			this.trackbar_tickSpeed.TickStyle = System.Windows.Forms.TickStyle.Both;
			this.trackbar_tickSpeed.Value = 20;
			this.trackbar_tickSpeed.ValueChanged += new System.EventHandler(this.trackbar_tickSpeed_ValueChanged);
			// 
			// timer
			// 
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// b_emergeSingle
			// 
			this.b_emergeSingle.Location = new System.Drawing.Point(16, 592);
			this.b_emergeSingle.Name = "b_emergeSingle";
			this.b_emergeSingle.Size = new System.Drawing.Size(184, 32);
			this.b_emergeSingle.TabIndex = 9;
			this.b_emergeSingle.Text = "Emerge Single";
			this.b_emergeSingle.Click += new System.EventHandler(this.b_emergeSingle_Click);
			// 
			// b_new
			// 
			this.b_new.Location = new System.Drawing.Point(16, 392);
			this.b_new.Name = "b_new";
			this.b_new.Size = new System.Drawing.Size(184, 32);
			this.b_new.TabIndex = 10;
			this.b_new.Text = "New";
			this.b_new.Click += new System.EventHandler(this.b_new_Click);
			// 
			// b_open
			// 
			this.b_open.Location = new System.Drawing.Point(16, 432);
			this.b_open.Name = "b_open";
			this.b_open.Size = new System.Drawing.Size(184, 32);
			this.b_open.TabIndex = 11;
			this.b_open.Text = "Open";
			this.b_open.Click += new System.EventHandler(this.b_open_Click);
			// 
			// b_saveAs
			// 
			this.b_saveAs.Location = new System.Drawing.Point(16, 472);
			this.b_saveAs.Name = "b_saveAs";
			this.b_saveAs.Size = new System.Drawing.Size(184, 32);
			this.b_saveAs.TabIndex = 12;
			this.b_saveAs.Text = "Save As";
			this.b_saveAs.Click += new System.EventHandler(this.b_saveAs_Click);
			// 
			// sb_panelHint
			// 
			this.sb_panelHint.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sb_panelHint.Width = 10;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 17);
			this.ClientSize = new System.Drawing.Size(912, 656);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.b_saveAs,
																		  this.b_open,
																		  this.b_new,
																		  this.b_emergeSingle,
																		  this.gb_tickSpeed,
																		  this.gb_numPoints,
																		  this.b_emerge,
																		  this.panel0,
																		  this.sb});
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TestFixture( Emerge )";
			((System.ComponentModel.ISupportInitialize)(this.sb_panelState)).EndInit();
			this.panel0.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.gb_numPoints.ResumeLayout(false);
			this.gb_tickSpeed.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trackbar_tickSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sb_panelHint)).EndInit();
			this.ResumeLayout(false);

		}


		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}
		/// <summary>
		/// Runs from the CurState setter, so every EMERGE_SINGLE assignment runs a pass, even when
		/// the state already is EMERGE_SINGLE.
		/// </summary>
		private void EmergeSingle()
		{
			PointsEmerge(points);
			picbox.Invalidate();
		}
		/// <summary>
		/// One pass computes a displacement for every point from the current positions, then
		/// applies them together. Points form a ring by index: for point j, next is j+1 and prev is
		/// j-1, both wrapped modulo the count, so with 4 points, point 0 has neighbours 1 and 3.
		/// </summary>
		private void PointsEmerge( VPointsLite pts )
		{
			int numPts = pts.Count;
			VPointLite disp;
			VPointLite[] bulkDisp = new VPointLite[pts.Count];
			// prev and next start as the ring neighbours of point 0 and advance with j. For 5
			// points the pairs run (4,1), (0,2), (1,3), (2,4), (3,0).
			int prev = numPts-1;
			int j=0;
			int next=1;
			bool flag = true;
			while( flag )
			{
				// A fresh zero displacement per point keeps one point's sum from carrying into the
				// next.
				disp = new VPointLite();
				// Neighbours and non-neighbours use opposite subtraction orders, so the two groups
				// act in opposite directions on point j.
				for( int i=0; i<numPts; ++i )
				{
					if( i!=j )
					{
						// With two or three points every other point is a neighbour, so only this
						// branch runs. With two points prev and next are the same index and that
						// point is counted once.
						if( i==prev || i == next )
						{
							double dist = pts[i].DistanceTo(pts[j].X,pts[j].Y);
							VPointLite vr1 = VPointLite.SubtractPoints(pts[j].X,pts[j].Y,pts[i].X,pts[i].Y);
							// The difference vector is scaled by C/dist. With C = 8.125 and dist =
							// 10 the factor is 0.8125.
							vr1.TimesEquals((float)(C/dist));
							disp.PlusEquals( vr1.X	, vr1.Y );
						}
						else
						{
							double dist = pts[i].DistanceTo(pts[j].X,pts[j].Y);
							VPointLite vr2 = VPointLite.SubtractPoints(pts[i].X,pts[i].Y,pts[j].X,pts[j].Y);
							vr2.TimesEquals((float)(C/dist));
							disp.PlusEquals( vr2.X, vr2.Y );
						}
					}	// node 'i'  not self.
				}	// for i
				// Displacements are stored, not applied, so later points in this pass still see
				// unmoved positions.
				bulkDisp[j] = disp;
				j++;
				prev++;
				prev %= numPts;
				next++;
				next %= numPts;
				// The loop runs exactly once per point. Only after the last one are all stored
				// displacements added.
				if( j==pts.Count )
				{
					for( int i=0; i<pts.Count; ++i )
					{
						// Adding all stored displacements here, after every point has been
						// measured, makes the result independent of point order.
						pts[ i ].PlusEquals( bulkDisp[ i ].X, bulkDisp[ i ].Y );
					}
					flag = false;
				}
		    }	// while flag
		}	//	Points Emerge

		private void b_emerge_Click(object sender, System.EventArgs e)
		{
			// The same button toggles between running on the timer and pausing to IDLE.
			if( CurState != State.EMERGING )
			{
				b_emerge.Text = "Pause";
				// The state is set before the timer starts so that the first tick already sees
				// EMERGING. timer_Tick moves points only in that state.
				CurState = State.EMERGING;
				timer.Start();
			}
			else		// was Emerging
			{
				timer.Stop();
				b_emerge.Text = "Emerge";
				// Switching to IDLE re-enables New, Open, Save As and Emerge Single.
				CurState = State.IDLE;
			}
		}

		private void b_emergeSingle_Click(object sender, System.EventArgs e)
		{
			CurState = State.EMERGE_SINGLE;
		}

		private void timer_Tick(object sender, System.EventArgs e)
		{
			switch( curState )
			{
				case State.EMERGING:
					// Each tick runs two passes before one repaint.
					PointsEmerge( points );
					PointsEmerge( points );
					picbox.Invalidate();
					break;
				case State.IDLE:
					break;
				case State.ITERATING:
					break;
			}
		}

		private void OnNumPointsChanged(object sender, PointsLiteEventArgs e)
		{
			// The label follows every count change, but the form's state changes only at the check
			// below.
			l_numPoints.Text = e.newNumPoints.ToString();
			// Only the moment the count reaches exactly 4 moves the form to IDLE and enables the
			// layout buttons.
			if( e.newNumPoints == 4 )
			{
				CurState = State.IDLE;
			}

		}
		private void trackbar_tickSpeed_ValueChanged(object sender, System.EventArgs e)
		{
			// Because the timer interval is the trackbar value itself, 20 to 500 gives between 50
			// and 2 ticks per second.
			timer.Interval = trackbar_tickSpeed.Value;
		}

		private void b_new_Click(object sender, System.EventArgs e)
		{
			points.Clear();
			if(pointsOrg!=null)	
				pointsOrg.Clear();
			this.l_numPoints.Text = "0";
			this.picbox.Invalidate();
			points.CurState = VPointsLite.State.CREATING;
			// With NULL, both emerge buttons stay disabled until the count next reaches four.
			CurState = State.NULL;
		}

		private void b_open_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg_Open = new OpenFileDialog();

			dlg_Open.Filter = dlgEmergeFileFilter;

			if( dlg_Open.ShowDialog() != DialogResult.OK )
				return;
			
			string fileName = dlg_Open.FileName;
			// The reader wraps this stream, so closing the stream in the finally block releases
			// the file even when Read throws.
			input = new FileStream(fileName,FileMode.Open,FileAccess.Read);
			BinaryReader reader=new BinaryReader(input);

			try
			{
				points.Read(reader);
			}
			finally
			{
				input.Close();
			}
			
			points.CurState = VPointsLite.State.CREATING;
			
			// pointsOrg refers to the same object as points, not to a copy.
			pointsOrg = points;
			// After loading, the form goes to IDLE whatever the loaded count is, unlike the
			// four-point rule used when adding points by hand.
			this.CurState = State.IDLE;
			this.l_numPoints.Text = points.Count.ToString();
			this.picbox.Invalidate();
		}

		private void b_saveAs_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg_Save = new SaveFileDialog();

			dlg_Save.Filter = this.dlgEmergeFileFilter;
			
			DialogResult result = dlg_Save.ShowDialog();
			
			dlg_Save.CheckFileExists = false;
			
			if( result == DialogResult.Cancel )
				return;

			string fileName = dlg_Save.FileName;
			// FileMode.Create makes a new file or empties an existing one, so old contents never
			// trail the new data.
			output = new FileStream(fileName ,FileMode.Create,FileAccess.Write);

			BinaryWriter writer=new BinaryWriter(output);
			// Writing starts at the beginning of the file.
			writer.Seek(0,SeekOrigin.Begin);

			points.Write(writer);

			output.Close();
		}

		private void b_restore_Click(object sender, System.EventArgs e)
		{
			// points takes whatever pointsOrg refers to. After Open, that is the object points
			// already holds.
			points = pointsOrg;
			picbox.Invalidate();
		}
	}
}
