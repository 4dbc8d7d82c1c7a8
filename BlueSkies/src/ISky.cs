namespace BlueSkies
{
	/// <summary>
	/// ISky
	/// </summary>
	public interface ISky
	{
		#region Interface

		/// <summary>
		/// Initialize this sky.
		/// </summary>
		bool initialize();

		/// <summary>
		/// Update this sky.
		/// </summary>
		void update();

		#endregion Interface
	}//end of class ISky
}
