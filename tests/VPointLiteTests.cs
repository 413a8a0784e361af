/*
 * Runs each VPointLite check against two assemblies, one reached through the lite2 alias, building
 * instances by reflection and calling them through dynamic so one test body fits both types.
 */
extern alias lite2;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace tests
{
    /// <summary>Each test runs on both editions: 003's talleza and 002's talleza.VPointLite.</summary>
    public class VPointLiteTests
    {
        static Type Edition(string edition)
        {
            return edition == "002" ? typeof(lite2::talleza.VPointLite) : typeof(talleza.VPointLite);
        }

        static dynamic New(string edition, params object[] args)
        {
            return Activator.CreateInstance(Edition(edition), args);
        }

        [Theory, InlineData("003"), InlineData("002")]
        public void DraggedDotKeepsItsGrabOffsetAndStaysDrawn(string edition)
        {
            PictureBox display = new PictureBox { Size = new Size(200, 200) };
            dynamic dot = New(edition, display, 100f, 100f);

            // The press lands 2 right of and 1 above the dot at (100,100); keeping that offset,
            // the move to (112,109) puts the dot at (110,110).
            Ui.Mouse(display, "OnMouseDown", 102, 99);
            Ui.Mouse(display, "OnMouseMove", 112, 109);
            Ui.Mouse(display, "OnMouseUp", 112, 109);
            Assert.Equal(new PointF(110, 110), dot.PointF);
            Assert.Equal("IDLE", dot.CurState.ToString());
            Assert.Equal(Color.Black.ToArgb(), Ui.Paint(display).GetPixel(110, 110).ToArgb());

            // This press is exactly 4 from the dot's centre, the distance that Contains rejects
            // below, so no drag starts and the dot stays put.
            Ui.Mouse(display, "OnMouseDown", 114, 110);
            Ui.Mouse(display, "OnMouseMove", 150, 150);
            Assert.Equal(new PointF(110, 110), dot.PointF);
            Assert.Equal("IDLE", dot.CurState.ToString());
        }

        [Theory, InlineData("003"), InlineData("002")]
        public void ArithmeticAndGeometry(string edition)
        {
            // SubtractPoints is static, hence the null target; (5,7) minus (2,3) gives (3,4),
            // which is 5 from the origin.
            dynamic d = Edition(edition).GetMethod("SubtractPoints").Invoke(null, new object[] { 5f, 7f, 2f, 3f });
            Assert.Equal(new PointF(3, 4), d.PointF);
            Assert.Equal(5f, d.DistanceTo(0f, 0f));

            dynamic p = New(edition, 1f, 2f);
            // (1,2) plus (2,3) is (3,5), doubled to (6,10); the in-place forms return the same
            // instance, while Plus and Minus return new points and leave p at (6,10).
            Assert.Same(p, p.PlusEquals(2f, 3f).TimesEquals(2f));
            Assert.Equal(new PointF(6, 10), p.PointF);
            Assert.Equal(new PointF(7, 11), p.Plus(1f, 1f).PointF);
            Assert.Equal(new PointF(5, 9), p.Minus(1f, 1f).PointF);
            Assert.Equal(new PointF(6, 10), p.PointF);

            // Scales (3,4), of length 5, to length 10, giving (6,8).
            d.NormTo(10f);
            Assert.Equal(6f, d.X, 4);
            Assert.Equal(8f, d.Y, 4);

            // (6,11.9) is 3.9 from (6,8) and counts as inside; (6,12) is 4 away and does not.
            Assert.True(d.Contains(6f, 11.9f));
            Assert.False(d.Contains(6f, 12f));
        }

        [Theory, InlineData("003"), InlineData("002")]
        public void WriteThenReadGivesBackTheCoordinates(string edition)
        {
            MemoryStream stream = new MemoryStream();
            New(edition, 1.5f, -2.25f).Write(new BinaryWriter(stream));
            stream.Position = 0;
            BinaryReader reader = new BinaryReader(stream);
            Assert.Equal(1.5f, reader.ReadSingle());
            Assert.Equal(-2.25f, reader.ReadSingle());

            stream.Position = 0;
            dynamic p = New(edition);
            p.Read(reader);
            Assert.Equal(new PointF(1.5f, -2.25f), p.PointF);
        }
    }
}
