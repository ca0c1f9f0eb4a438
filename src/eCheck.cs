/// <summary>
/// The on/off options MUI_data keeps, stored by number. forceNoWait is AnimatedMovement under the
/// name Unit uses for it. MUI_data.defaultChecks holds their values before the player sets them.
/// </summary>
public enum eCheck
{
	AnimatedMovement = 0,
	BodiesFade = 1,
	enableIcons = 2,
	unitBody = 3,
	zoneOfControl = 4,
	show_base_labels = 5,
	confirmEndMove = 6,
	fMove = 7,
	lowQuality = 8,
	Zoom_Hight = 9,
	ColorSetup = 10,
	ColorSetupSkipLowResolution = 11,
	forceNoWait = AnimatedMovement
}
