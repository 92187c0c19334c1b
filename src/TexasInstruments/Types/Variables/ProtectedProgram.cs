namespace TexasInstruments.Types.Variables
{
	/// <summary>
	/// Represents a calculator protected program.
	/// </summary>
	public class ProtectedProgram : Program
	{
		/// <summary>
		/// Gets the ID byte of the calculator program.
		/// </summary>
		protected override byte ObjectType
		{
			// Differs from Program only in this ID byte, which the Name setter writes as the
			// header's first byte.
			get { return 0x6; }
		}
	}
}
