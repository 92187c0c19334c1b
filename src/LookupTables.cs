/*
 * Holds one static string-to-integer map, which starts out null.
 */
using System.Collections.Generic;
internal class LookupTables
{
	internal static Dictionary<string, int> StringIndices;
}
