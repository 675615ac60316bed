/*
 * Lets only one instance of the update tool run at a time, using a named system mutex.
 */
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace WpfApplication1
{
    public class App : Application
    {
        private Mutex myMutex;

        protected override void OnStartup(StartupEventArgs theArgs)
        {
            bool bMutexFlag;

            // bMutexFlag is false when another process already owns this name, and the field keeps
            // the mutex held while the application runs.
            myMutex = new Mutex(true, "Firmware Upgrade Tool", out bMutexFlag);

            if (!bMutexFlag)
            {
                MessageBox.Show("Only one instance of the Software Update tool is allowed to run", "Software Update Tool");
                Application.Current.Shutdown();
            }
        }
    }
}
