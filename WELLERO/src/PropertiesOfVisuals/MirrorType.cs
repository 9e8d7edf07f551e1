/*
 * Both's value 3 is LeftToRight 1 plus TopToBottom 2.
 */
namespace WELLERO.PropertiesOfVisuals
{
	public enum MirrorType
	{
		None		= 0,
		LeftToRight	= 1,
		TopToBottom	= 2,
		Both		= 3
	}
}
