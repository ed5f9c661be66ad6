/*
 * Runs a backup window that watches for removable drives through a WMI event query. When a drive
 * whose volume label matches the configured stick name is inserted, it restores the window and
 * copies every configured source directory into a new timestamped folder on that drive. Removing a
 * drive minimizes the window again. WMI events arrive on a non-UI thread, so window changes,
 * copying and logging are marshalled through the Dispatcher. Settings and the log list are shared
 * singletons: they are bound to the UI on load, and the settings are saved on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.IO;
using Microsoft.Win32;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Windows.Xps.Packaging;
using System.Windows.Forms;
using System.Windows.Navigation;

namespace AutoUSBBackUp
{
    public partial class MainWindow 
    {
       /// <summary>
       /// The watcher is built from the query text at construction; nothing is received until
       /// StartUSBWatcher attaches the handler and calls Start.
       /// </summary>
       ManagementEventWatcher usbWatcher = new ManagementEventWatcher(new WqlEventQuery(QUERY));
        /// <summary>
        /// Matches creation, deletion and modification events for logical disks of WMI drive type 2
        /// (removable), polled with a one-second interval.
        /// </summary>
        const string QUERY = "select * from __InstanceOperationEvent within 1 where TargetInstance isa 'Win32_LogicalDisk' and ( TargetInstance.DriveType=2)";

        public MainWindow()
        {
            InitializeComponent();
            // Lowers the process priority so that long copy runs compete less with other programs.
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts minimized; the window is restored only when a matching stick is detected.
            ShowWindow(false);
            StartUSBWatcher();


            
            try
            {
                // The help document is loaded from the current working directory. Any failure is
                // only shown in a message box, and startup continues.
                XpsDocument doc = new XpsDocument(Environment.CurrentDirectory + @"\AutoUSBBackUp.xps", FileAccess.Read);
                dviewer.Document = doc.GetFixedDocumentSequence();
                
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }

            PropSP.DataContext = globalsettings.Instance;
            LogListBox.ItemsSource = logging.Instance.loglist;
        }

        private void LogListBox_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            StopUSBWatcher();
            // Writes the current settings, including directory list edits made in this session,
            // back to the settings file.
            globalsettings.Save();
        }

        #region USBScanner

        void StartUSBWatcher()
        {
            logging.Log("Überwachung der USB Anschlüsse gestartet");

            usbWatcher.EventArrived += new EventArrivedEventHandler(OnWMIEvent);
            usbWatcher.Start();
        }

        void StopUSBWatcher()
        {
            usbWatcher.Stop();
        }

        /// <summary>
        /// Runs on the WMI watcher thread, so every UI or log access inside goes through
        /// Dispatcher.Invoke.
        /// </summary>
        public void OnWMIEvent(object sender, EventArrivedEventArgs e)
        {
            var data = e.NewEvent.Properties["TargetInstance"];
            if (data != null)
            {
                ManagementBaseObject mbo = data.Value as ManagementBaseObject;

                var devid = mbo.Properties["DeviceID"];
                var drivetype = mbo.Properties["DriveType"];
            }

            // Rescans all ready removable drives instead of relying on the event payload; any
            // inserted drive therefore triggers a check of all sticks currently present.
            var removableDrives = DriveInfo.GetDrives().Where(drive => drive.IsReady && drive.DriveType == DriveType.Removable);
            bool show = false;
            foreach (var drive in removableDrives)
            {
                string backUpName = globalsettings.Instance.StickName.ToUpper();
                // The label comparison ignores case by upper-casing both sides. Only creation
                // events start a backup, so modification events for a present stick do not copy
                // again.
                if (drive.VolumeLabel.ToUpper() == backUpName && e!=null && e.NewEvent!=null && e.NewEvent.ClassPath.ClassName=="__InstanceCreationEvent")
                {
                    Log("BackUp Stick erkannt");
                    this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(() => {
                        ShowWindow(true);
                    }));
                    show = true;

                    // CopyData runs synchronously on the UI thread, so this watcher callback does
                    // not return until the copy has finished.
                    this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(() => {
                        CopyData(drive);
                    }));
                }
            }
            // show can only become true during a creation event, so every deletion event minimizes
            // the window.
            if(show == false && e != null && e.NewEvent != null && e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent")
            {
                this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(() => {

                    ShowWindow(false);
                }));
            }
        }

        /// <summary>
        /// Wraps logging.Log in a Dispatcher call so that it can be used from the watcher thread,
        /// because the log list is bound to the UI.
        /// </summary>
        void Log(string msg)
        {
            this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new Action(() => {
                logging.Log(msg);
            }));

        }

        void CopyData(DriveInfo di)
        {
            // The target folder is the drive root followed by BackUpDirName and a suffix in the
            // "_ddMMyyyy_HHmmss" format, so each insertion creates a new folder.
            string dirname = di.RootDirectory?.ToString() + globalsettings.Instance.BackUpDirName + DateTime.Now.ToString("_ddMMyyyy_HHmmss");
            Log("Daten kopieren");
            
            foreach(var dir in globalsettings.Instance.DirList)
            {
                try
                {
                    // The last path segment becomes the folder name: "C:\Data\Photos" is copied to
                    // dirname\Photos. A root such as "C:\" yields an empty last segment, so its
                    // contents go straight into dirname.
                    var parts = dir.Split('\\');
                    if (parts.Length > 0)
                    {
                        Log("kopiere das Verzeichnis: " + dir);
                        Log("    nach: " + dirname + "\\" + parts.LastOrDefault());
                        Log("    ");
                        DirectoryCopy(dir, dirname + "\\" + parts.LastOrDefault(), true);
                    }
                }
                catch(Exception ex)
                {
                    // A failure while copying one source directory is logged, and the loop moves
                    // on to the next directory.
                    Log(ex.Message);
                }
            }
            Log("kopieren beendet!!!");
        }

        void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new System.IO.DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // Get the subdirectories for the specified directory.
            System.IO.DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it. 
            if (!System.IO.Directory.Exists(destDirName))
            {
                System.IO.Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            System.IO.FileInfo[] files = dir.GetFiles();
            foreach (System.IO.FileInfo file in files)
            {
                Log(file.FullName);
                string temppath = System.IO.Path.Combine(destDirName, file.Name);
                // overwrite is false, so an existing target file throws. The exception aborts the
                // rest of this source directory, and CopyData catches and logs it.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location. 
            if (copySubDirs)
            {
                foreach (System.IO.DirectoryInfo subdir in dirs)
                {
                    string temppath = System.IO.Path.Combine(destDirName, subdir.Name);
                    // Recursion descends one directory level per call and mirrors the subfolder
                    // structure under destDirName.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        void ShowWindow(bool show)
        {
            if (show)
                this.WindowState = WindowState.Normal;
            else
                this.WindowState = WindowState.Minimized;
        }

        private void AddDirBtn_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog BrowserDialog1 = new FolderBrowserDialog();
            BrowserDialog1.Description = "Beschreibung";
            // The chosen path is appended to the shared DirList, which is saved on window close.
            BrowserDialog1.SelectedPath = "C:\\";
            if (BrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                globalsettings.Instance.DirList.Add(BrowserDialog1.SelectedPath);
            }

        }

        private void DelDirBtn_Click(object sender, RoutedEventArgs e)
        {
            if(DirListBox.SelectedItem!=null)
            {
                // Removes the first entry equal to the selected string, so with duplicate paths
                // only one of them is removed per click.
                globalsettings.Instance.DirList.Remove((string) DirListBox.SelectedItem);
            }
        }

        #endregion

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the shell's default handler; marking the event handled stops the
            // window's own navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
