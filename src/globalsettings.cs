/*
 * Holds the application settings (stick label, source directories, backup folder name) as one
 * static instance that loads itself from settings.xml when first used. Read copies the
 * deserialized values into that instance. Save serializes the same instance back, overwriting the
 * file. XmlSerializer handles the public read/write properties; the private filename field is not
 * part of the XML.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace AutoUSBBackUp
{
    public class globalsettings
    {

        /// <summary>
        /// A relative name, so the file is resolved against the process's current working
        /// directory.
        /// </summary>
        string filename = "settings.xml";

        public static readonly globalsettings Instance = new globalsettings();

        private globalsettings()
        {
            Read();
        }

        /// <summary>
        /// Default label used when no settings file exists or reading it fails.
        /// </summary>
        string _stickName = "TIMERFID";
        public string StickName
        {
            get
            {
                return _stickName;
            }
            set
            {
                _stickName = value;
            }
        }

        ObservableCollection<string> _dirList = new ObservableCollection<string>();

        public ObservableCollection<string> DirList
        {
            get
            {
                return _dirList;
            }
            set
            {
                _dirList = value;
            }
        }

        string _backUpDirName;

        public string BackUpDirName
        {
            get
            {
                return _backUpDirName;
            }
            set
            {
                _backUpDirName = value;
            }
        }


        /// <summary>
        /// FileMode.Create truncates any existing file, so each save fully replaces the previous
        /// settings.
        /// </summary>
        public static void Save()
        {
            XmlSerializer mySerializer = new XmlSerializer(typeof(globalsettings));
            FileStream myWriter = new FileStream(Instance.filename, FileMode.Create);
            mySerializer.Serialize(myWriter, Instance);
            myWriter.Close();
        }

        public void Read()
        {
            try
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(globalsettings));
                using (FileStream myFileStream = new FileStream(this.filename, FileMode.Open))
                {
                    globalsettings myObject = mySerializer.Deserialize(myFileStream) as globalsettings;
                    // Replaces the collection object rather than its contents, so code holding the
                    // previous DirList reference sees a different list afterwards.
                    this.DirList = myObject.DirList;
                    this.BackUpDirName = myObject.BackUpDirName;
                    this.StickName = myObject.StickName;
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
