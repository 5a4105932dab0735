/*
 * Defines the four DownType values, which take the default numbers 0 through 3 in declared order.
 */
namespace Mode
{
	public enum DownType
    {
        Flv, Mp4, Mp3, Xml
    }
}
