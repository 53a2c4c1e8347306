/*
 * Supplies localized strings and images; Application forwards to it when one is assigned.
 */
using System.Drawing;

namespace GNSS
{
	public interface IManMachineInterface
	{
		string GetLocalizedString(string value);
		Image GetImage(string value);
	}
}
