/// <summary>
/// Three server query error cases, numbered explicitly from zero to two.
/// </summary>
[System.Serializable]
public enum WWWServerQueryErrorCode : int {
	CloudSaveNotInitialized = 0,
	CloudSaveNotLoggedIn = 1,
	ErrorConnectingServer = 2,
}
