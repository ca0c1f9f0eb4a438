/// <summary>
/// One language the game offers: its code (the name of its table under Resources/Languages/) and
/// its name as shown on the language button.
/// </summary>
[System.Serializable]
public class LocalizationInfo
{
	public string languageCode;
	public string name;

	public LocalizationInfo(string _languageCode, string _name)
	{
		this.languageCode = _languageCode;
		this.name = _name;
	}
}
