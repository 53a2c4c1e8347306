using System;
using System.Collections.Generic;

namespace MapData
{
    /// <summary>
    /// Measures the length, perimeter and area of a series of points. Plane coordinates are in
    /// metres; lat/lon coordinates are in radians and are measured on the WGS 84 ellipsoid:
    /// lengths along geodesics (Vincenty's inverse formula) and areas on the ellipsoid's
    /// cylindrical equal-area projection, exact for sides along meridians and parallels and
    /// within far less than a millimetre squared for field-sized polygons.
    /// </summary>
    public class Areameter
    {
        const double A = 6378137.0;
        const double F = 1 / 298.257223563;
        const double B = A * (1 - F);
        const double E2 = F * (2 - F);

        private List<double> ys = new List<double>();
        private List<double> xs = new List<double>();
        private bool isLatLon;

        /// <summary>
        /// Adds a point: northing or latitude first, then easting or longitude.
        /// </summary>
        public void Step(double y, double x, bool isLatLon)
        {
            ys.Add(y);
            xs.Add(x);
            this.isLatLon = isLatLon;
        }

        public void Reset()
        {
            ys.Clear();
            xs.Clear();
        }

        /// <summary>
        /// The length in metres of the path through the points.
        /// </summary>
        public double GetLength()
        {
            double length = 0.0;
            for (int i = 1; i < xs.Count; i++)
                length += Distance(i - 1, i);
            return length;
        }

        /// <summary>
        /// The length in metres of the path closed back to its first point.
        /// </summary>
        public double GetPerimeter()
        {
            return xs.Count < 2 ? 0.0 : GetLength() + Distance(xs.Count - 1, 0);
        }

        /// <summary>
        /// The area in square metres enclosed by the points, positive when they turn
        /// anticlockwise (seen with north up) and negative when clockwise.
        /// </summary>
        public double GetArea()
        {
            double area = 0.0;
            for (int i = 0; i < xs.Count; i++)
            {
                int j = (i + 1) % xs.Count;
                if (isLatLon)
                    area += (xs[j] - xs[i]) * (AuthalicIntegral(ys[i]) + AuthalicIntegral(ys[j])) / 2;
                else
                    area += (xs[j] - xs[i]) * (ys[i] + ys[j]) / 2;
            }
            return -area;
        }

        double Distance(int i, int j)
        {
            if (isLatLon)
                return Geodesic(ys[i], xs[i], ys[j], xs[j]);
            return Math.Sqrt((xs[j] - xs[i]) * (xs[j] - xs[i]) + (ys[j] - ys[i]) * (ys[j] - ys[i]));
        }

        /// <summary>
        /// The area of the ellipsoid between the equator and the latitude, per radian of
        /// longitude.
        /// </summary>
        static double AuthalicIntegral(double latitude)
        {
            double e = Math.Sqrt(E2);
            double s = Math.Sin(latitude);
            return B * B / 2 * (s / (1 - E2 * s * s) + Math.Log((1 + e * s) / (1 - e * s)) / (2 * e));
        }

        /// <summary>
        /// The geodesic distance in metres between two points given in radians (Vincenty).
        /// </summary>
        static double Geodesic(double lat1, double lon1, double lat2, double lon2)
        {
            double l = lon2 - lon1;
            double u1 = Math.Atan((1 - F) * Math.Tan(lat1));
            double u2 = Math.Atan((1 - F) * Math.Tan(lat2));
            double sinU1 = Math.Sin(u1), cosU1 = Math.Cos(u1);
            double sinU2 = Math.Sin(u2), cosU2 = Math.Cos(u2);

            double lambda = l, previous;
            double sinSigma, cosSigma, sigma, cosSqAlpha, cos2SigmaM;
            int iterations = 100;
            do
            {
                double sinLambda = Math.Sin(lambda), cosLambda = Math.Cos(lambda);
                double t = cosU1 * sinU2 - sinU1 * cosU2 * cosLambda;
                sinSigma = Math.Sqrt(cosU2 * sinLambda * cosU2 * sinLambda + t * t);
                if (sinSigma == 0.0)
                    return 0.0;
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = 1 - sinAlpha * sinAlpha;
                cos2SigmaM = cosSqAlpha != 0.0 ? cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha : 0.0;
                double c = F / 16 * cosSqAlpha * (4 + F * (4 - 3 * cosSqAlpha));
                previous = lambda;
                lambda = l + (1 - c) * F * sinAlpha * (sigma + c * sinSigma * (cos2SigmaM + c * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
            }
            while (Math.Abs(lambda - previous) > 1e-12 && --iterations > 0);

            double uSq = cosSqAlpha * (A * A - B * B) / (B * B);
            double a = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double b = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            double deltaSigma = b * sinSigma * (cos2SigmaM + b / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
                - b / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
            return B * a * (sigma - deltaSigma);
        }
    }
}
