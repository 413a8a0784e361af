using System;
using System.Drawing;
using System.Windows.Forms;
using talleza;

namespace talleza.example
{
    /// <summary>
    /// Shows a form with two VPointLite dots bound to it; drag either one with the mouse.
    /// </summary>
    public class Program
    {
        [STAThread]
        static void Main()
        {
            Form form = new Form();
            form.Text = "VPointLite example";
            form.ClientSize = new Size(300, 250);
            new VPointLite(form, 100, 100);
            VPointLite red = new VPointLite(form, 200, 150);
            red.Color = Color.Red;
            Application.Run(form);
        }
    }
}
