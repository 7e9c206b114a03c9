/*
 * Declares an internal two-valued enum numbered one and two.
 */
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;


namespace RalreDor.OutSpoken {
	internal enum Sex {
		Male = 1,
		Femail =2
	}
}
