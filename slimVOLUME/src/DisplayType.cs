/*
 * Lists two display choices, TextLabel and Bars, as enum values.
 */
namespace AlneNex.SlimKeys.SlimVolume
{
	enum DisplayType
	{
		TextLabel,
		Bars,
	}
}
