using System;
using UnityEngine;

namespace BlueSkies
{
	/// <summary>
	/// This class represents a 3x3 matrix used for 3D space transformations  (rotations, mainly).
	/// </summary>
	public class Matrix3x3
	{
		private double[,] _elements;
		
		//Constructor
		/// <summary>
		/// Creates a new 3x3 Matrix
		/// </summary>
		public Matrix3x3()
		{
			_elements = new double[3,3];	
		}
		
		/// <summary>
		/// Turns this matrix into a new rotation matrix around x axis
		/// </summary>
		/// <param name="rad">Radians t rotate</param>
		public void fromRx(double rad)
		{
			double sinT = Math.Sin(rad);
			double cosT = Math.Cos(rad);
			
			_elements[0,0] = 1;
            _elements[0,1] = 0;
            _elements[0,2] = 0;
            _elements[1, 0] = 0;
            _elements[1,1] = cosT;
            _elements[1,2] = sinT;
            _elements[2, 0] = 0;
            _elements[2, 1] = -sinT;
            _elements[2, 2] = cosT;
		}
		
		/// <summary>
		/// Turns this matrix into a new rotation matrix around y axis
		/// </summary>
		/// <param name="rad">Radians to rotate</param>
		public void fromRy(double rad)
		{
			double sinT = Math.Sin(rad);
			double cosT = Math.Cos(rad);
			
			 _elements[0,0] = cosT;
             _elements[0,1] = 0;
             _elements[0,2] = -sinT;
             _elements[1, 0] = 0;
             _elements[1,1] = 1;
             _elements[1,2] = 0;
             _elements[2, 0] = sinT;
             _elements[2, 1] = 0;
             _elements[2, 2] = cosT; 
		}
		
		/// <summary>
		/// Turns this matrix into a new rotation matrix around z axis
		/// </summary>
		/// <param name="rad">Radians to rotate</param>
		public void fromRz(double rad)
		{
			double sinT = Math.Sin(rad);
			double cosT = Math.Cos(rad);
			
			_elements[0,0] = cosT;
            _elements[0,1] = sinT;
            _elements[0,2] = 0;
            _elements[1, 0] = -sinT;
            _elements[1,1] = cosT;
            _elements[1,2] = 0;
            _elements[2, 0] = 0;
            _elements[2, 1] = 0;
            _elements[2, 2] = 1;
		}

        /// <summary>
        /// Gets the element at a specific location in the matrix
        /// </summary>
        /// <param name="x">the x coordinate of the matrix</param>
        /// <param name="y">the y coordinate of the matrix</param>
        /// <returns>the element at the coordinates</returns>
		public double elemAt(int x, int y)
		{
			return _elements[x,y];	
		}

        /// <summary>
        /// Sets the element at a specific location in the matrix
        /// </summary>
        /// <param name="x">the x coordinate of the matrix</param>
        /// <param name="y">the y coordinate of the matrix</param>
        /// <param name="val">the value to set the element to</param>
		public void setElement(int x, int y, double val)
		{
			_elements[x,y] = val;	
		}
		
		/// <summary>
		/// Takes a vector and rotates it using this matrix
		/// </summary>
		/// <param name="m">
		/// A <see cref="Matrix3x3"/>
		/// </param>
		/// <param name="rkPoint">
		/// A <see cref="Vector3"/>
		/// </param>
		/// <returns>
		/// A <see cref="Vector3"/>
		/// </returns>
		public static Vector3 operator * (Matrix3x3 m, Vector3 rkPoint)
		{
			Vector3 newVec = new Vector3();
			
			newVec.x = (float) m.elemAt(0,0) * rkPoint.x +
				(float) m.elemAt(0,1) * rkPoint.y +
				(float) m.elemAt(0,2) * rkPoint.z;
			newVec.y = (float) m.elemAt(1,0) * rkPoint.x +
				(float) m.elemAt(1,1) * rkPoint.y +
				(float) m.elemAt(1,2) * rkPoint.z;
			newVec.z = (float) m.elemAt(2,0) * rkPoint.x +
				(float) m.elemAt(2,1) * rkPoint.y +
				(float) m.elemAt(2,2) * rkPoint.z;
			
			return newVec;
		}
		
		/// <summary>
		/// Multiplies two matrices together
		/// </summary>
		/// <param name="m1">
		/// A <see cref="Matrix3x3"/>
		/// </param>
		/// <param name="m2">
		/// A <see cref="Matrix3x3"/>
		/// </param>
		/// <returns>
		/// A <see cref="Matrix3x3"/>
		/// </returns>
		public static Matrix3x3 operator * (Matrix3x3 m1, Matrix3x3 m2)
		{
			Matrix3x3 r = new Matrix3x3();

			
			for(int row = 0; row < 3; row++)
			{
				for(int col = 0; col < 3; col++)
				{
					double r_ij = m1.elemAt(row,0) * m2.elemAt(0, col) + 
						m1.elemAt(row,1) * m2.elemAt(1,col) + 
						m1.elemAt(row,2)* m2.elemAt(2,col);
					
					r.setElement(row, col, r_ij);
				}
			} 
			
			return r;
		}	
		
		/// <summary>
		/// Returns the transpose of this matrix
		/// </summary>
		/// <returns>
		/// A <see cref="Matrix3x3"/>
		/// </returns>
		public Matrix3x3 Transpose()
		{
			Matrix3x3 t = new Matrix3x3();
			
			for(int i = 0; i < 3; i++)
			{
				for(int j = 0; j < 3; j++)
				{
					t.setElement(i,j, this._elements[j,i]);
				}
			}
			
			return t;
		}
		
		/// <summary>
		/// Rotations a vector using the current matrix
		/// </summary>
		/// <param name="rkPoint">
		/// A <see cref="Vector3"/> 
		/// </param>
		/// <param name="rkMatrix">
		/// A <see cref="Matrix3x3"/>
		/// </param>
		/// <returns>
		/// A <see cref="Vector3"/>
		/// </returns>
		public static Vector3 operator * (Vector3 rkPoint, Matrix3x3 rkMatrix)
		{
			return new Vector3
			(
				rkPoint.x *	(float)rkMatrix.elemAt (0, 0) + rkPoint.y *	(float)rkMatrix.elemAt (1, 0) + rkPoint.z *	(float)rkMatrix.elemAt (2, 0),
				rkPoint.x *	(float)rkMatrix.elemAt (0, 1) + rkPoint.y *	(float)rkMatrix.elemAt (1, 1) + rkPoint.z *	(float)rkMatrix.elemAt (2, 1),
				rkPoint.x *	(float)rkMatrix.elemAt (0, 2) + rkPoint.y *	(float)rkMatrix.elemAt (1, 2) + rkPoint.z * (float)rkMatrix.elemAt (2, 2)
			);	
		}
	}
}
