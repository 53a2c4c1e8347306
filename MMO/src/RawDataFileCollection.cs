/*
 * Holds a map's raw data files as a list of RawDataFile and stores them as XML through
 * XmlSerializer. Save writes a plain List<RawDataFile> copy, the same type Load reads back. Load
 * and Save both remember the path and report any failure by returning false instead of throwing.
 * The rover and reference views and the start and end times are recomputed from the list on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MMO
{
    /// <summary>
    /// The raw data files of a map, kept in its ".raw" file as an XML list of RawDataFile.
    /// </summary>
    public class RawDataFileCollection : List<RawDataFile>
    {
        private string rawFilePath = "";

        [XmlIgnore]
        public string RawFilePath
        {
            get { return rawFilePath; }
        }

        public bool Load(string path)
        {
            // The path is kept and the list is emptied before reading, so a failed Load leaves an
            // empty collection pointing at that path.
            rawFilePath = path;
            Clear();
            try
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    AddRange((List<RawDataFile>)new XmlSerializer(typeof(List<RawDataFile>)).Deserialize(reader));
                }
                return true;
            }
            catch
            {
                // Any error, from a missing file to malformed XML, gives false, and its cause is
                // not kept.
                return false;
            }
        }

        public bool Save(string path)
        {
            // The path is remembered even when writing then fails.
            rawFilePath = path;
            try
            {
                using (StreamWriter writer = new StreamWriter(path))
                {
                    new XmlSerializer(typeof(List<RawDataFile>)).Serialize(writer, new List<RawDataFile>(this));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<RawDataFile> RoverFiles
        {
            // Each call builds a new list; files of any other type appear in neither view.
            get { return FindAll(delegate(RawDataFile rd) { return rd.FileType == RawDataFile.DataType.Rover; }); }
        }

        public List<RawDataFile> ReferenceFiles
        {
            get { return FindAll(delegate(RawDataFile rd) { return rd.FileType == RawDataFile.DataType.Reference; }); }
        }

        public int GetRoverFileCount()
        {
            return RoverFiles.Count;
        }

        public int GetReferenceFileCount()
        {
            return ReferenceFiles.Count;
        }

        /// <summary>
        /// The earliest start of all files.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // An empty collection gives DateTime.MaxValue here and DateTime.MinValue from
                // EndTime, so StartTime > EndTime shows that there are no files.
                DateTime start = DateTime.MaxValue;
                foreach (RawDataFile rd in this)
                {
                    if (rd.StartTime < start)
                        start = rd.StartTime;
                }
                return start;
            }
        }

        /// <summary>
        /// The latest end of all files.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                DateTime end = DateTime.MinValue;
                foreach (RawDataFile rd in this)
                {
                    if (rd.EndTime > end)
                        end = rd.EndTime;
                }
                return end;
            }
        }
    }
}
