/*
 * Checks a VPointsLite collection drawn on a 120×120 picture box: dragging in IDLE, lines between
 * points when joined, copying, removing handlers and indexer writes. OnPicture adds one dot per
 * coordinate pair, and the tests reach the box through the private display field.
 */
using System.Drawing;
using System.Windows.Forms;
using talleza;
using Xunit;

namespace tests
{
    public class VPointsLiteTests
    {
        static VPointsLite OnPicture(params float[] xy)
        {
            VPointsLite points = new VPointsLite(new PictureBox { Size = new Size(120, 120) });
            for (int i = 0; i < xy.Length; i += 2)
                points.Add(new VPointLite(xy[i], xy[i + 1]));
            return points;
        }

        [Fact]
        public void IdlePressOnADotDragsItAndAPressOffDotsDoesNot()
        {
            VPointsLite points = OnPicture(50, 50, 90, 90);
            Control display = Ui.Field<Control>(points, "display");
            points.CurState = VPointsLite.State.IDLE;

            // A press 2 right and 1 below the dot at (50,50) starts MOVING; the move to (72,81)
            // keeps that offset and leaves the dot at (70,80).
            Ui.Mouse(display, "OnMouseDown", 52, 51);
            Assert.Equal(VPointsLite.State.MOVING, points.CurState);
            Ui.Mouse(display, "OnMouseMove", 72, 81);
            Ui.Mouse(display, "OnMouseUp", 72, 81);
            Assert.Equal(new PointF(70, 80), points[0].PointF);
            Assert.Equal(VPointsLite.State.IDLE, points.CurState);

            // (10,10) is far from both dots, so the state stays IDLE and the move that follows
            // shifts neither.
            Ui.Mouse(display, "OnMouseDown", 10, 10);
            Ui.Mouse(display, "OnMouseMove", 30, 30);
            Assert.Equal(VPointsLite.State.IDLE, points.CurState);
            Assert.Equal(new PointF(70, 80), points[0].PointF);
            Assert.Equal(new PointF(90, 90), points[1].PointF);
        }

        [Fact]
        public void JoinedPointsAreLinkedByLines()
        {
            VPointsLite points = OnPicture(10, 10, 90, 10);
            Control display = Ui.Field<Control>(points, "display");
            // (50,10) is halfway between the two dots; it is white until boolJOINED makes painting
            // draw the blue line.
            Assert.Equal(Color.White.ToArgb(), Ui.Paint(display).GetPixel(50, 10).ToArgb());
            points.boolJOINED = true;
            Assert.Equal(Color.Blue.ToArgb(), Ui.Paint(display).GetPixel(50, 10).ToArgb());
        }

        [Fact]
        public void CopyHasNewDotsAtTheSameCoordinates()
        {
            VPointsLite source = OnPicture(1, 2, 3, 4);
            VPointsLite copy = new VPointsLite(source);
            Assert.Equal(2, copy.Count);
            Assert.NotSame(source[1], copy[1]);
            Assert.Equal(new PointF(3, 4), copy[1].PointF);
        }

        [Fact]
        public void RemovedHandlersAreNoLongerCalled()
        {
            VPointsLite points = OnPicture();
            int calls = 0;
            PointsLiteEventHandler count = delegate { calls++; };
            points.StateChanged += count;
            points.NumPointsChanged += count;
            points.StateChanged -= count;
            points.NumPointsChanged -= count;
            // In CREATING the press adds a point, so the count rises while the handlers that were
            // removed are never called.
            points.CurState = VPointsLite.State.CREATING;
            Ui.Mouse(Ui.Field<Control>(points, "display"), "OnMouseDown", 1, 2);
            Assert.Equal(1, points.Count);
            Assert.Equal(0, calls);
        }

        [Fact]
        public void IndexerSetterAtCountAppends()
        {
            VPointsLite points = OnPicture(1, 2);
            // Count is 1, so index 1 is the end of the list and this assignment appends.
            points[1] = new VPointLite(5, 6);
            // Index 3 is past the end: no exception is expected, and Count stays 2.
            points[3] = new VPointLite(7, 8);
            Assert.Equal(2, points.Count);
            Assert.Equal(new PointF(5, 6), points[1].PointF);
        }
    }
}
