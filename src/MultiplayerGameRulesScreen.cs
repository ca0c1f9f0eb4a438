using System;
using UnityEngine;

[Serializable]
public class MultiplayerGameRulesScreen : MonoBehaviour
{
	public MultiplayerSession session;
	public TextMesh infoText;

	public virtual void Start()
	{
		// Argument order must match the placeholders in tNetGameRules.
		infoText.text = Trl.GetFormat(
			"tNetGameRules",
			GameConfig.GetConfigValue("MultiplayerNoTournamentPointsForRecentPlayerTimeMin"),
			GameConfig.GetConfigValue("MultiplayerFairnessRatingMaxVal"),
			GameConfig.GetConfigValue("MultiplayerFairnessRatingMinVal"),
			GameConfig.GetConfigValue("MultiplayerFairnessRatingLowLimit"),
			GameConfig.GetConfigValue("MultiplayerFairnessRatingRaiseLowLimitTimeMin")
		);
		// Sent after the text is set; SendMessage requires a receiver on this object and logs an
		// error if none has a TextChanged method.
		infoText.gameObject.SendMessage("TextChanged");
	}

	public virtual void OnBack() => session.OnBackToStartScreen();
}
