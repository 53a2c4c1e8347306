/*
 * Keeps one point both as ECEF X, Y, Z and as geodetic latitude, longitude and height on the WGS84
 * ellipsoid, together with sigmas and correlation coefficients in both ECEF and east-north-up
 * form. Each public setter writes one form, zeroes the uncertainties and recomputes the other form
 * through the private conversions, which also refresh the radii dR and dRho used by AddLGH.
 * Uncertainties must be set after the position, because a position setter clears them and the
 * covariance rotations use the current latitude and longitude.
 */
using System;

namespace GNSS
{
	public class WGS84Position
	{
		#region Class Matrix
		/// <summary>
		/// Minimal 3x3 matrix: element access, a transpose into a new matrix and a product that
		/// leaves both operands unchanged.
		/// </summary>
		private class Matrix
		{
			private const int Dimension = 3;
			private double[,] values = new double[Dimension,Dimension];

			public Matrix()
			{
			}

			public double this[int row, int col]
			{
				get{return values[row,col];}
				set{values[row,col] = value;}
			}

			public Matrix t()
			{
				Matrix result = new Matrix();
				for(int row=0; row < Dimension; row++)
				{
					for(int col=0; col < Dimension; col++)
					{
						result[row,col] = this[col,row];
					}
				}

				return result;	
			}

			public static Matrix operator*(Matrix A, Matrix B)
			{
				Matrix result = new Matrix();
				for(int i=0; i<Dimension; i++)
				{
					for(int j=0; j<Dimension; j++)
					{
						result[i,j] = 0;
						for(int k=0; k<Dimension; k++)
							result[i,j] += A[i,k]*B[k,j];
					}
				}

				return result;
			}
		}

		#endregion
        #region Member Variables

		private const double EPS = 1E-20;

		/// <summary>
		/// Shared by all instances for the semi-major axis dAg, eccentricity squared dEg2 and 1 -
		/// dEg2.
		/// </summary>
		private static WGS84Datum WGS84 = new WGS84Datum();

		/// <summary>
		/// The two coordinate triples stay consistent only through the methods below; writing these
		/// public fields directly updates neither the other triple nor dR and dRho.
		/// </summary>
		public double dX;	   // ECEF X-coordinate (meters)
        public double dY;	   // ECEF Y-coordinate (meters)
        public double dZ;      // ECEF Z-coordinate (meters)

        public double dL;      // Latitude (Radians)
        public double dG;	   // Longitude (Radians)
        public double dH;	   // Height Above Ellipsoid (meters)
        public double dR;	   // Radius from Earth's axis (meters)
        public double dRho;	   // Radius from Earth's center (meters)

        public double dSdX;	   // ECEF X-sigma (meters)
        public double dSdY;    // ECEF Y-sigma (meters)
        public double dSdZ;	   // ECEF Z-sigma (meters)
        /// <summary>
        /// The code uses these and dREN, dREH, dRNH as correlation coefficients: each covariance is
        /// the coefficient times both sigmas.
        /// </summary>
        public double dRXY;	   // ECEF X to Y covariance
        public double dRXZ;	   // ECEF X to Z covariance
        public double dRYZ;	   // ECEF Y to Z covariance

        public double dSdE;	   // East-sigma (meters)
        public double dSdN;	   // North-sigma (meters)
        public double dSdH;	   // Height-sigma (meters)
        public double dREN;	   // East-North covariance
        public double dREH;	   // East-Height covariance
        public double dRNH;	   // North-Height covariance

        private double dSinL;    // Sin(Latitude)
        private double dCosL;    // Cos(Latitude)
        private double dSinG;    // Sin(Longitude)
        private double dCosG;    // Cos(Longitude)
		#endregion
        #region constructor
		/// <summary>
		/// Latitude, longitude and height of zero convert to X = 6378137, Y = 0, Z = 0.
		/// </summary>
		public WGS84Position()
		{
            this.dL = 0;
            this.dH = 0;
            this.dG = 0;
			this.dSdX = this.dSdY = this.dSdZ = this.dRXY = this.dRXZ = this.dRYZ = 0;
			this.dSdE = this.dSdN = this.dSdH = this.dREN = this.dREH = this.dRNH = 0;
			LGHtoXYZ();
		}
		#endregion
        #region other public methods
			public void SetXYZ(double X, double Y, double Z)
		{
			this.dX = X;
			this.dY = Y;
			this.dZ = Z;
			this.dSdX = this.dSdY = this.dSdZ = this.dRXY = this.dRXZ = this.dRYZ = 0;
			this.dSdE = this.dSdN = this.dSdH = this.dREN = this.dREH = this.dRNH = 0;
			XYZtoLGH();
		}

		public void SetLGH(double L, double G, double H)
		{
			this.dL = L;
			this.dG = G;
			this.dH = H;
			this.dSdX = this.dSdY = this.dSdZ = this.dRXY = this.dRXZ = this.dRYZ = 0;
			this.dSdE = this.dSdN = this.dSdH = this.dREN = this.dREH = this.dRNH = 0;
			LGHtoXYZ();
		}

		public void SetXYZCorrel(double SdX, double SdY, double SdZ, double RXY, double RXZ, double RYZ)
		{
			this.dSdX = SdX;
			this.dSdY = SdY;
			this.dSdZ = SdZ;
			this.dRXY = RXY;
			this.dRXZ = RXZ;
			this.dRYZ = RYZ;
			this.dSdE = this.dSdN = this.dSdH = this.dREN = this.dREH = this.dRNH = 0;
			CorrelXYZtoLGH();
		}

		public void SetLGHCorrel(double SdE, double SdN, double SdH, double REN, double REH, double RNH)
		{
			this.dSdE = SdE;
			this.dSdN = SdN;
			this.dSdH = SdH;
			this.dREN = REN;
			this.dREH = REH;
			this.dRNH = RNH;
			this.dSdX = this.dSdY = this.dSdZ = this.dRXY = this.dRXZ = this.dRYZ = 0;
			CorrelLGHtoXYZ();
		}

		public void AddXYZ(double DX, double DY, double DZ)
		{
			this.dX += DX;
			this.dY += DY;
			this.dZ += DZ;
			this.dSdX = this.dSdY = this.dSdZ = this.dRXY = this.dRXZ = this.dRYZ = 0;
			this.dSdE = this.dSdN = this.dSdH = this.dREN = this.dREH = this.dRNH = 0;
			XYZtoLGH();
		}

		/// <summary>
		/// DL and DG are north and east offsets in meters, turned into radians with the meridian
		/// radius dRho and the parallel radius dR. At the equator with height 0, dR is 6378137, so
		/// 6378.137 m east adds 0.001 rad of longitude.
		/// </summary>
		public void AddLGH(double DL, double DG, double DH)
		{
			this.dL += DL/dRho;
            this.dG += DG/dR;
            this.dH += DH;
			this.dSdX = this.dSdY = this.dSdZ = this.dRXY = this.dRXZ = this.dRYZ = 0;
			this.dSdE = this.dSdN = this.dSdH = this.dREN = this.dREH = this.dRNH = 0;
            LGHtoXYZ();

        }
		#endregion
        #region private methods

		private void LGHtoXYZ()
		{
			this.dSinL = Math.Sin(this.dL);
			this.dSinG = Math.Sin(this.dG);
			this.dCosL = Math.Cos(this.dL);
			this.dCosG = Math.Cos(this.dG);

			// Here dNeu is 1 - e2 sin^2 L, and the prime-vertical radius N follows from it; below
			// it is reused for (N + h) cos L, the distance from the polar axis.
			double dNeu = 1 - WGS84.dEg2 * (this.dSinL*this.dSinL);
			double dN = WGS84.dAg / Math.Sqrt(dNeu);

			// Compute ellipsoid radius
			this.dRho = (dN*WGS84.dOneEg2/dNeu) + this.dH;
			this.dR   = (dN + this.dH)*this.dCosL;

			// Transform Lat, Long, Ht to ECEF coordinates
			dNeu = ((dN + this.dH)*this.dCosL);
			this.dX = dNeu * this.dCosG;
			this.dY = dNeu * this.dSinG;
			this.dZ = ((dN*WGS84.dOneEg2)+this.dH) * this .dSinL;
		}

		/// <summary>
		/// Longitude comes from Atan2. Latitude and height come from a fixed-point iteration on Z +
		/// e2 N sin L, which starts from Z and stops once two passes differ by less than 1e-3 m.
		/// </summary>
		private void XYZtoLGH()
		{
			// Compute longitude
			this.dG = Math.Atan2(dY, dX);
			this.dSinG = Math.Sin(this.dG);
			this.dCosG = Math.Cos(this.dG);

			// Compute latitude and height using Iterative Fixed Point Method
			double dTmp = this.dX*this.dX + this.dY*this.dY;

			// Z of exactly 0 skips the iteration: latitude is 0, and height is the horizontal
			// distance minus the semi-major axis.
			if(this.dZ == 0)
			{
				// We are at the equator
				this.dL    = 0.0;
				this.dSinL = 0.0;
				this.dCosL = 1.0;
				this.dH    = Math.Sqrt(dTmp) - WGS84.dAg;
			}
			else
			{
				double dHLastPass = dZ;
				double dLastPass;

				double dSinLfunc;

				double dVert;

				do
				{
					dLastPass   = dHLastPass;

					// On the polar axis X and Y are 0, so this is exactly plus or minus 1 and the
					// loop stops on its second pass.
					dSinLfunc   = dLastPass / Math.Sqrt(dTmp+(dLastPass*dLastPass));

					dVert       = WGS84.dAg / Math.Sqrt(1.0 - WGS84.dEg2*dSinLfunc*dSinLfunc);

					dHLastPass  = this.dZ + WGS84.dEg2*dSinLfunc*dVert;

				} while(Math.Abs(dHLastPass-dLastPass) >= 1E-3);

				this.dSinL = dHLastPass / Math.Sqrt(dTmp+dHLastPass*dHLastPass);

				if(Math.Abs(this.dSinL) == 1.0)
				{	
					// Special case we are really near a pole or a no iteration case.
					this.dCosL = 0;
					this.dL = Math.PI * this.dSinL/2;
				}
				else
				{
					this.dCosL = Math.Sqrt(1 - this.dSinL*this.dSinL);
					this.dL = Math.Atan2(this.dSinL, this.dCosL);		
				}

				dVert       = WGS84.dAg / Math.Sqrt(1 - WGS84.dEg2*this.dSinL*this.dSinL);
				// The converged value equals (N + h) sin L, so dividing by sin L and subtracting N
				// leaves h.
				this.dH        = dHLastPass / this.dSinL - dVert; 	
			}

			// Refreshes dRho and dR for the new latitude and height, as LGHtoXYZ does.
			double dNeu = 1 - WGS84.dEg2 * (this.dSinL*this.dSinL);
			double dN = WGS84.dAg / Math.Sqrt(dNeu);

			// Compute ellipsoid radius
			this.dRho = (dN*WGS84.dOneEg2/dNeu) + this.dH;
			this.dR   = (dN + this.dH)*this.dCosL;			
		}

		/// <summary>
		/// Builds the east-north-up covariance, with entry ij being r_ij s_i s_j, and rotates it to
		/// ECEF as N^T C N. The rows of N are the east, north and up unit vectors in ECEF.
		/// </summary>
		private void CorrelLGHtoXYZ()
		{

			// A sigma under EPS returns early, leaving the ECEF uncertainties zeroed by
			// SetLGHCorrel.
			if(Math.Abs(this.dSdE) < EPS ||  Math.Abs(this.dSdN) < EPS || Math.Abs(this.dSdH) < EPS)
				return;

			// Convert correlation matrix to covariance matrix
			Matrix Nabs = new Matrix();
			Nabs[0,0] = this.dSdE*this.dSdE;
			Nabs[1,1] = this.dSdN*this.dSdN;
			Nabs[2,2] = this.dSdH*this.dSdH;
			Nabs[1,0] = this.dREN*this.dSdE*this.dSdN;
			Nabs[2,0] = this.dREH*this.dSdE*this.dSdH;
			Nabs[2,1] = this.dRNH*this.dSdN*this.dSdH;
			Nabs[0,1] = this.dREN*this.dSdE*this.dSdN;
			Nabs[0,2] = this.dREH*this.dSdE*this.dSdH;
			Nabs[1,2] = this.dRNH*this.dSdN*this.dSdH;

			Matrix N = new Matrix();

			double CosU = Math.Cos(this.dG);
			double CosV = Math.Cos(this.dL);
			double  SinU = Math.Sin(this.dG);
			double  SinV = Math.Sin(this.dL);

			N[0,0] =  -SinU;
			N[1,0] =  -SinV * CosU;
			N[2,0] =   CosV * CosU;
		 
			N[0,1] =  CosU;
			N[1,1] =  -SinV * SinU;
			N[2,1] =   CosV * SinU;

			N[0,2] = 0.0;
			N[1,2] = CosV;
			N[2,2] = SinV;

			Nabs = N.t() * Nabs* N;

			// Abs keeps the roots defined if rounding leaves a diagonal slightly negative.
			// Dividing the off-diagonal entries by both sigmas gives the coefficients back.
			this.dSdX =  Math.Sqrt(Math.Abs(Nabs[0,0]));
			this.dSdY =  Math.Sqrt(Math.Abs(Nabs[1,1]));
			this.dSdZ =  Math.Sqrt(Math.Abs(Nabs[2,2]));
			this.dRXY =  Nabs[1,0]/(this.dSdX * this.dSdY);
			this.dRXZ =  Nabs[2,0]/ (this.dSdX * this.dSdZ);
			this.dRYZ =  Nabs[2,1]/(this.dSdY * this.dSdZ);

		}

		/// <summary>
		/// Rotates the other way, N C N^T, so with unchanged dL and dG a round trip through both
		/// methods returns the starting values up to rounding.
		/// </summary>
		private void CorrelXYZtoLGH()
		{

			// Any ECEF sigma under EPS returns early, leaving the ENU uncertainties zeroed by
			// SetXYZCorrel.
			if(Math.Abs(this.dSdX) < EPS || Math.Abs(this.dSdY) < EPS || Math.Abs(this.dSdZ) < EPS)
				return;

			// Convert correlation matrix to covariance matrix
			Matrix Nabs = new Matrix();
			Nabs[0,0] = this.dSdX*this.dSdX;
			Nabs[1,1] = this.dSdY*this.dSdY;
			Nabs[2,2] = this.dSdZ*this.dSdZ;						 
			Nabs[1,0] = this.dRXY*this.dSdX*this.dSdY; 
			Nabs[2,0] = this.dRXZ*this.dSdX*this.dSdZ;
			Nabs[2,1] = this.dRYZ*this.dSdY*this.dSdZ;
			Nabs[0,1] = this.dRXY*this.dSdX*this.dSdY; 
			Nabs[0,2] = this.dRXZ*this.dSdX*this.dSdZ;
			Nabs[1,2] = this.dRYZ*this.dSdY*this.dSdZ;

			Matrix N = new Matrix();

			double CosU = Math.Cos(this.dG);
			double CosV = Math.Cos(this.dL);
			double  SinU = Math.Sin(this.dG);
			double  SinV = Math.Sin(this.dL);

			N[0,0] =  -SinU;
			N[1,0] =  -SinV * CosU;
			N[2,0] =   CosV * CosU;
		 
			N[0,1] =  CosU;
			N[1,1] =  -SinV * SinU;
			N[2,1] =   CosV * SinU;

			N[0,2] = 0.0;
			N[1,2] = CosV;
			N[2,2] = SinV;

			// Rotate it to our Lat/Lon and back
			Nabs = N * Nabs * N.t();

			this.dSdE =  Math.Sqrt(Math.Abs(Nabs[0,0]));
			this.dSdN =  Math.Sqrt(Math.Abs(Nabs[1,1]));
			this.dSdH =  Math.Sqrt(Math.Abs(Nabs[2,2]));
			this.dREN =  Nabs[1,0]/(this.dSdE * this.dSdN);
			this.dREH =  Nabs[2,0]/ (this.dSdE * this.dSdH);
			this.dRNH =  Nabs[2,1]/(this.dSdN * this.dSdH);
		}
        #endregion
	}
}
