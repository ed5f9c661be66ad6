/*
 * Keeps an in-memory log of timestamped messages in a shared observable list, capped at 2000
 * entries by dropping the oldest.
 */
using System;
using System.Collections.ObjectModel;

namespace AutoUSBBackUp
{
    public class logging
    {

        public static readonly logging Instance = new logging();
        public ObservableCollection<string> loglist = new ObservableCollection<string>();

        private logging()
        {
        }

        public static void Log(string msg)
        {
            Instance.loglist.Add(DateTime.Now.ToString() + "    " + msg);
            // Each call adds one entry, so removing a single item keeps the count at 2000 or
            // below.
            if(Instance.loglist.Count>2000)
            {
                Instance.loglist.RemoveAt(0);
            }
        }
    }
}
