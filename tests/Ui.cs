using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Windows Forms controls are built on one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Reaches private fields and raises protected On... methods, as the window system would.
    /// </summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        public static void Raise(object o, string on, EventArgs e)
        {
            o.GetType().GetMethod(on, Any, null, new[] { e.GetType() }, null).Invoke(o, new object[] { e });
        }

        public static void Mouse(Control c, string on, int x, int y)
        {
            Raise(c, on, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        public static void Click(object form, string button)
        {
            Raise(Field<Button>(form, button), "OnClick", EventArgs.Empty);
        }

        /// <summary>Raises the control's Paint on a white bitmap of its size.</summary>
        public static Bitmap Paint(Control c)
        {
            Bitmap bmp = new Bitmap(c.Width, c.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                Raise(c, "OnPaint", new PaintEventArgs(g, new Rectangle(0, 0, c.Width, c.Height)));
            }
            return bmp;
        }
    }
}
