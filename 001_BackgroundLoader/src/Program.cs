/*
 * Shows the loader form, then pumps window messages by hand with a 1 ms sleep until IsRunning is
 * cleared, then disposes the form and exits.
 */
using System.Threading;
using System.Windows.Forms;

namespace BackgroundLoader
{
    static class Program
    {
        static void Main()
        {
            var f = new frmLoader();

            f.Show();

            while (IsRunning)
            {
                Application.DoEvents();

                Thread.Sleep(1);
            }

            try { f.Dispose(); } catch { }

            Application.Exit();
        }

        public static bool IsRunning = true;
    }
}
