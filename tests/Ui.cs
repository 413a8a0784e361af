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

        /// <summary>
        /// Runs the action while a timer answers each dialog that it opens: the file name box gets
        /// the path, and Save, Open or OK is pressed.
        /// </summary>
        public static void Answer(string path, Action action)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                if (Application.OpenForms.Count == 0) return;
                Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                foreach (Control c in dialog.Controls)
                {
                    if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown) c.Text = path;
                    // Pressed from the queue, so that the timer ticks again in the next dialog.
                    if (c is Button && (c.Text == "Save" || c.Text == "Open" || c.Text == "OK"))
                        dialog.BeginInvoke((MethodInvoker)((Button)c).PerformClick);
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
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
