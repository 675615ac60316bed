/*
 * Keeps one shared static map from strings to integers, null until assigned.
 */
using System.Collections.Generic;
internal class NameIndex
{	
	internal static Dictionary<string, int> Entries;
}
