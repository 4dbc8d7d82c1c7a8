namespace BlueSkies
{
	/// <summary>
	/// A singe point in a three dimensional volume
	/// </summary>
	public class Voxel
	{
		//Position
		public UnityEngine.Vector3 position;
		
		//Color
		public UnityEngine.Color color;
		
		public Voxel()
		{
			
		}
	}
}
