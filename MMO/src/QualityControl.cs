namespace MMO
{
    /// <summary>
    /// Thresholds that sort the processed vectors into good and bad ones. The RMS values are in
    /// the map's short distance unit, as the vectors store them.
    /// </summary>
    public class QualityControl
    {
        private double maxHRMS = 0.5;
        private double maxVRMS = 1.0;
        private double maxPDOP = 6.0;

        public double MaxHRMS
        {
            get { return maxHRMS; }
            set { maxHRMS = value; }
        }

        public double MaxVRMS
        {
            get { return maxVRMS; }
            set { maxVRMS = value; }
        }

        public double MaxPDOP
        {
            get { return maxPDOP; }
            set { maxPDOP = value; }
        }

        /// <summary>
        /// True when no value is above its threshold.
        /// </summary>
        public bool Check(double hrms, double vrms, double pdop)
        {
            return hrms <= maxHRMS && vrms <= maxVRMS && pdop <= maxPDOP;
        }
    }
}
