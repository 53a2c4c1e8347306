using System;

namespace GNSS
{
	/// <summary>
	/// WGS84 ellipsoid and GPS signal constants; all fields are set by the constructor.
	/// </summary>
	public class WGS84Datum
	{
		public double dGm;            // Earth's gravitational constant (meters^3 / seconds^2)
        public double dOmegadotg;     // Earth's rotation rate (radians / second)
        public double dC;             // Speed of light (meters / second)
        public double dFr;            // Relativistic error constant (sec / meters^1/2) 
        public double dAbbercoeff;    // Aberration coefficient
        public double dGammarel;      // Speed of light relativity coefficient
        public double dRcoeff;        // Radial distance coefficient
        public double dAg;            // Semi-major axis of ellipsoid (meters)
        public double dEg2;           // Eccentricity squared
        public double dFg;            // Flattening (1/298.257223563)
        public double dLambda;        // Wavelength (meters)
        public double dL1;            // L1 frequency wavelength
        public double dL2;            // L2 frequency wavelength
        public double dL3;            // L3 frequency wavelength
        public double dL4;            // L4 frequency wavelength
        public double dL5;            // L5 frequency wavelength
        public double dOneEg2;
        private double dFs;  
	
		public WGS84Datum()
		{
            this.dGm = 0.3986005E15;               // m**3/s**2
            this.dOmegadotg = 0.72921151467E-4;    // rad/sec
            this.dAg = 6378137.0;                  // m
            this.dFg = 1 / 298.257223563;
            // e^2 = f(2 - f), roughly 0.00669438.
            this.dEg2 = dFg*(2-dFg);
            this.dOneEg2 = 1-dEg2;
			this.dC = 299792458.0;                 // m/s
            // Relativistic clock-correction factor -2 sqrt(GM)/c^2.
            this.dFr = -2*Math.Sqrt(dGm)/(dC*dC);  // sec/m**1/2
            this.dAbbercoeff = dOmegadotg/dC;
            this.dGammarel = 1.0;
            this.dRcoeff = (1+dGammarel)*dGm/(dC*dC);
            this.dFs = 1575420000.0;  // Hz

            // Set up useful stuff.
            this.dLambda = dC / dFs;              // m wavelength for WGS84
            this.dL1 = dC / dFs;                  // m
            this.dL2 = dC / 1227600000.0;
            // L3 to L5 are wavelengths of linear combinations of L1 and L2 (L1-L2, 4·L2-3·L1 and
            // 4·L1-5·L2). L3 is about 0.862 m.
            this.dL3 = dC / (-1227600000.0 + dFs);
            this.dL4 = dC / (4910400000.0 - 3*dFs);
            this.dL5 = dC / (-6138000000.0 + 4*dFs);
		}	
	}
}
