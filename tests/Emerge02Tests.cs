/*
 * Drives the emerge02 form as a user would, pressing on its picture box and clicking its buttons
 * through Ui, then reading private fields back by name. Each test starts from a fresh form that
 * WithPoints has given one press per coordinate pair.
 */
using System;
using System.IO;
using System.Windows.Forms;
using emerge02;
using talleza;
using Xunit;

namespace tests
{
    public class Emerge02Tests
    {
        /// <summary>
        /// Corners in press order, so points[0] is (100,100) and points[2] is (200,200), the two
        /// ends of one diagonal.
        /// </summary>
        static readonly int[] Square = { 100, 100, 200, 100, 200, 200, 100, 200 };

        static Form1 WithPoints(params int[] xy)
        {
            Form1 form = new Form1();
            for (int i = 0; i < xy.Length; i += 2)
                Ui.Mouse(Ui.Field<PictureBox>(form, "picbox"), "OnMouseDown", xy[i], xy[i + 1]);
            return form;
        }

        static VPointsLite Points(Form1 form)
        {
            return Ui.Field<VPointsLite>(form, "points");
        }

        [Fact]
        public void PressesAddPointsAndTheFourthMakesTheFormIdle()
        {
            Form1 form = WithPoints(100, 100, 200, 100, 200, 200);
            Assert.Equal(3, Points(form).Count);
            Assert.Equal("3", Ui.Field<Label>(form, "l_numPoints").Text);
            Assert.Equal(Form1.State.NULL, form.CurState);
            Assert.False(Ui.Field<Button>(form, "b_emerge").Enabled);

            // The fourth press ends collection: the state goes from NULL to IDLE and the four file
            // and emerge buttons turn on.
            Ui.Mouse(Ui.Field<PictureBox>(form, "picbox"), "OnMouseDown", 100, 200);
            Assert.Equal("4", Ui.Field<Label>(form, "l_numPoints").Text);
            Assert.Equal(Form1.State.IDLE, form.CurState);
            foreach (string b in new[] { "b_new", "b_saveAs", "b_emerge", "b_emergeSingle" })
                Assert.True(Ui.Field<Button>(form, b).Enabled, b);
        }

        [Fact]
        public void EmergeSingleMovesEachCornerOutward()
        {
            Form1 form = WithPoints(Square);
            Ui.Click(form, "b_emergeSingle");
            VPointsLite points = Points(form);
            // One step moves the top-left corner 2.38 outward on each axis, from 100 to 97.62, and
            // the opposite corner the same amount the other way, to 202.38.
            Assert.Equal(97.62, points[0].X, 2);
            Assert.Equal(97.62, points[0].Y, 2);
            Assert.Equal(202.38, points[2].X, 2);
            Assert.Equal(202.38, points[2].Y, 2);
        }

        [Fact]
        public void EmergeRunsTwoPassesATickAndPauses()
        {
            Form1 form = WithPoints(Square);
            Timer timer = Ui.Field<Timer>(form, "timer");
            Ui.Click(form, "b_emerge");
            Assert.Equal("Pause", Ui.Field<Button>(form, "b_emerge").Text);
            Assert.Equal(Form1.State.EMERGING, form.CurState);
            Assert.True(timer.Enabled);

            // Calls the tick handler directly instead of waiting on the timer; 95.24 is 100 minus
            // 2 × 2.38, twice the single step above.
            Ui.Raise(timer, "OnTick", EventArgs.Empty);
            Assert.Equal(95.24, Points(form)[0].X, 2);

            // A second click on the same button pauses, stopping the timer and restoring the
            // Emerge caption.
            Ui.Click(form, "b_emerge");
            Assert.False(timer.Enabled);
            Assert.Equal("Emerge", Ui.Field<Button>(form, "b_emerge").Text);
            Assert.Equal(Form1.State.IDLE, form.CurState);
        }

        [Fact]
        public void TickSpeedSetsTheTimerInterval()
        {
            Form1 form = new Form1();
            Timer timer = Ui.Field<Timer>(form, "timer");
            Assert.Equal(100, timer.Interval);
            Ui.Field<TrackBar>(form, "trackbar_tickSpeed").Value = 250;
            Assert.Equal(250, timer.Interval);
        }

        [Fact]
        public void NewClearsThePointsAndTakesPressesAgain()
        {
            Form1 form = WithPoints(Square);
            Ui.Click(form, "b_new");
            Assert.Equal(0, Points(form).Count);
            Assert.Equal("0", Ui.Field<Label>(form, "l_numPoints").Text);
            Assert.Equal(Form1.State.NULL, form.CurState);

            Ui.Mouse(Ui.Field<PictureBox>(form, "picbox"), "OnMouseDown", 10, 20);
            Assert.Equal(1, Points(form).Count);
        }

        [Fact]
        public void SaveAsOverALongerFileThenOpenBringsThePointsBack()
        {
            string path = Path.GetTempFileName();
            // Fills the file with 100 bytes first, so the length check shows that Save As shortens
            // the file instead of writing over only its start.
            File.WriteAllBytes(path, new byte[100]);
            Form1 form = WithPoints(Square);
            Ui.Answer(path, () => Ui.Click(form, "b_saveAs"));
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                // 36 bytes: an Int32 count of 4, then an X and a Y Single for each of the four
                // points.
                Assert.Equal(4 + 8 * 4, reader.BaseStream.Length);
                Assert.Equal(4, reader.ReadInt32());
                Assert.Equal(100f, reader.ReadSingle());
                Assert.Equal(100f, reader.ReadSingle());
                Assert.Equal(200f, reader.ReadSingle());
            }

            // This form already holds a point at (5,5); a Count of 4 after Open shows that the
            // loaded points replace it.
            Form1 other = WithPoints(5, 5);
            Ui.Answer(path, () => Ui.Click(other, "b_open"));
            File.Delete(path);
            Assert.Equal(4, Points(other).Count);
            Assert.Equal(100f, Points(other)[0].X);
            Assert.Equal(200f, Points(other)[2].Y);
            Assert.Equal(Form1.State.IDLE, other.CurState);
        }
    }
}
