/// <summary>
/// The 0..1 sliders MUI_data keeps, stored by number: the music volume and the flag editor's three
/// positions on the colour strip.
/// </summary>
public enum eSlider
{
	MusicSlider = 0,
	Red = 1,
	Green = 2,
	Blue = 3
}
