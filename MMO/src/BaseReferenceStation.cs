using GNSS;

namespace MMO
{
    /// <summary>
    /// A reference station's raw data file and, when known, its earth-centred position; an
    /// unknown position is read from the file on import.
    /// </summary>
    public class BaseReferenceStation
    {
        private string fileName;
        private Position position;

        public BaseReferenceStation(string fileName)
            : this(fileName, Position.UnknownPosition)
        {
        }

        public BaseReferenceStation(string fileName, Position position)
        {
            this.fileName = fileName;
            this.position = position;
        }

        public string FileName
        {
            get { return fileName; }
        }

        public Position GetPosition()
        {
            return position;
        }
    }
}
