namespace TexasInstruments.Types
{
	/// <summary>
	/// Represents a calculator model.
	/// </summary>
	public enum CalculatorModel
	{
		/// <summary>
		/// The TI-83 Plus.
		/// </summary>
		TI83Plus,
		/// <summary>
		/// The TI-82.
		/// </summary>
		TI82,
		/// <summary>
		/// The TI-83.
		/// </summary>
		TI83,
		/// <summary>
		/// The TI-73.
		/// </summary>
		TI73,
		/// <summary>
		/// The TI-86.
		/// </summary>
		TI86,
		/// <summary>
		/// The TI-85.
		/// </summary>
		TI85
	}
}
