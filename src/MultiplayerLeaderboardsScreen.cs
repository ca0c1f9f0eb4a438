/*
 * Shows a leaderboard of players or clans in a fixed set of TextMesh rows, fetching each page
 * through MultiplayerWWW and filling the rows in the success callback. Screen state is the
 * leaderboard type, a players-or-clans flag and a past period encoded as year*100+month, where 0
 * means the current month. While a request is pending, every action handler returns at once.
 * Otherwise a handler updates the state, refreshes the labels through UpdateLeaderboardType, then
 * starts a new request. Both callbacks clear the request, and the success callback also stores the
 * server's period bounds, which gate the prev/next buttons.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MultiplayerLeaderboardsScreen : MonoBehaviour {
	public MultiplayerSession session;

	public TextMesh leaderboardTypeText;
	public TextMesh leaderboardSwitchTypeButtonText;
	public TextMesh leaderboardSwitchPlayerClanButtonText;
	public TextMesh playerNameColumLabelText;

	public GameObject scrollPrevButton;
	public GameObject scrollNextButton;

    /// <summary>
    /// The four row arrays are indexed together by row, so the other three must be at least as long
    /// as positionsValues, and positionsValues[0] must exist because OnEnable reads its font.
    /// </summary>
    public TextMesh[] positionsValues;
    public TextMesh[] playerNamesValues;
    public TextMesh[] pointsValues;
    public TextMesh[] gamesCntValues;

	public Color ourScoreFontColor = new Color(1,0,0,1);
	public FontStyle ourScoreFontStyle = FontStyle.Bold;

	/// <summary>
	/// Holds the pending fetch; the action handlers test it and return early, so only one
	/// leaderboard request runs at a time.
	/// </summary>
	protected MultiplayerWWW request;

	/// <summary>
	/// -1 means no type has been chosen yet; OnEnable replaces it only then, so later enables keep
	/// the last chosen type.
	/// </summary>
	protected int currLeaderboardType = -1;
    protected bool currPlayersLeaderboard = true;
	/// <summary>
	/// Encoded as yy*100+mm, so month 12 of year 5 is 512, and 0 is the current month; min and max
	/// stay 0 until the first server response.
	/// </summary>
	protected int currPastPeriod = 0;
	protected int currPastPeriodMin = 0;
	protected int currPastPeriodMax = 0;

	protected Color normalFontColor;
	protected FontStyle normalFontStyle;
	protected bool normalFontInitialized = false;

	/// <summary>
	/// Account ids of the last response, in row order; OnClickScoreLine uses them to open a clan.
	/// </summary>
	protected uint[] currAccountsIds;

    // code ================================================

    public virtual void OnEnable() {
		int i;

        if (currLeaderboardType < 0) {
            currLeaderboardType = MultiplayerConfig.totalLeaderboardType;
        }

		// Captures the default look once, before any row is highlighted, so the success callback
		// can restore it on reused rows.
		if (!normalFontInitialized) {
			normalFontInitialized = true;
			normalFontColor = positionsValues[0].color;
			normalFontStyle = positionsValues[0].fontStyle;
		}

		// Blanks every row so old data is not shown while the first request runs.
		for (i=0; i<positionsValues.Length; i++) {
			positionsValues[i].text = String.Empty;
			playerNamesValues[i].text = String.Empty;
			pointsValues[i].text = String.Empty;
			gamesCntValues[i].text = String.Empty;
		}

        UpdateLeaderboardType();
        RequestCurrLeaderboard();
    }

    public virtual void OnDisable() {
        // Dropping the reference also keeps the handlers from staying blocked after the screen is
        // enabled again.
        if (request) {
            request.CancelRequest();
            request = null;
        }
    }

    public virtual void OnBack() {
		session.OnBackToStartScreen();
    }

    public virtual void RequestCurrLeaderboard() {
        if (currPlayersLeaderboard) {
            request = MultiplayerWWW.GetScoreLeaderboard(
                currLeaderboardType, currPastPeriod, true,
                CallbackGetScoreLeaderboard,
                CallbackGetScoreLeaderboardError);
        } else {
            request = MultiplayerWWW.GetScoreClanLeaderboard(
                    currLeaderboardType, currPastPeriod, true,
                    CallbackGetScoreLeaderboard,
                    CallbackGetScoreLeaderboardError);
        }
    }

	public virtual void OnNextLeaderboard() {
		int yy;
		int mm;

        if (request) {
            return;
        }

		// The total type has no periods, and its scroll buttons are hidden.
		if (currLeaderboardType == MultiplayerConfig.totalLeaderboardType) {
            return;
        }

        // 0 is the current month, so there is nothing newer to move to.
        if (currPastPeriod == 0) {
            return;
        }

        // From the newest past period the next step is the current month (0) rather than max+1.
        // Otherwise mm 12 wraps to month 1 of the next year, so 512 becomes 601.
        if (currPastPeriod == currPastPeriodMax) {
            currPastPeriod = 0;
        } else {
            yy = currPastPeriod / 100;
            mm = currPastPeriod % 100;
            if (mm < 12) {
                currPastPeriod = yy * 100 + mm + 1;
            } else {
                currPastPeriod = (yy+1) * 100 + 1;
            }
        }

        UpdateLeaderboardType();
        RequestCurrLeaderboard();
    }

    public virtual void OnPrevLeaderboard() {
		int yy;
		int mm;

        if (request) {
            return;
        }

		if (currLeaderboardType == MultiplayerConfig.totalLeaderboardType) {
            return;
        }

        // Stops at the oldest period the server reported; before any response min is 0, so going
        // back from the current month is blocked.
        if (currPastPeriod == currPastPeriodMin) {
            return;
        }

        // From the current month, going back jumps to the newest past period. Otherwise month 1
        // wraps to month 12 of the previous year, so 501 becomes 412.
        if (currPastPeriod == 0) {
            currPastPeriod = currPastPeriodMax;
        } else {
            yy = currPastPeriod / 100;
            mm = currPastPeriod % 100;
            if (mm > 1) {
                currPastPeriod = yy * 100 + mm - 1;
            } else {
                currPastPeriod = (yy-1) * 100 + 12;
            }
        }

        UpdateLeaderboardType();
        RequestCurrLeaderboard();
    }

    public virtual void OnSwitchPlayersClans() {
        if (request) {
            return;
        }

        currPlayersLeaderboard = !currPlayersLeaderboard;
        // The view always restarts at the current month after switching.
        currPastPeriod = 0;

        UpdateLeaderboardType();
        RequestCurrLeaderboard();
    }

    public virtual void OnSwitchLeaderboardType() {
        if (request) {
            return;
        }

        // Cycles from minLeaderboardType to maxLeaderboardType and wraps around.
        currLeaderboardType++;
        if (currLeaderboardType > MultiplayerConfig.maxLeaderboardType) {
            currLeaderboardType = MultiplayerConfig.minLeaderboardType;
        }

		// The total type has no periods, so the period is reset to the current month.
		if (currLeaderboardType == MultiplayerConfig.totalLeaderboardType) {
			currPastPeriod = 0;
		}

        UpdateLeaderboardType();
        RequestCurrLeaderboard();
    }

    public virtual void OnClickScoreLine(int idx) {
        if (request) {
            return;
        }
        // Only clan rows open a detail screen, and idx is bounds-checked against the ids of the
        // last response.
        if (currPlayersLeaderboard) {
            return;
        }
        if (currAccountsIds == null || idx < 0 || idx >= currAccountsIds.Length) {
            return;
        }
        session.ShowClanMainScreen(currAccountsIds[idx], null, UIState.leaderboardsScreen);
    }

    public virtual void UpdateLeaderboardType() {
		int yy;
		int mm;
		int nType;

		if (currLeaderboardType == MultiplayerConfig.totalLeaderboardType) {
			leaderboardTypeText.text = Trl.GetFormat(
					"tNetLeaderboardNameTypeFormat",
					Trl.Get("tNetLeaderboardNameHallOfFame")
			);
		} else {
			// The current month gets its own label; a past period is split back into year and
			// month, with the month zero-padded into a key such as tMonth_03.
			if (currPastPeriod == 0) {
				leaderboardTypeText.text = Trl.GetFormat(
						"tNetLeaderboardNameTypeCurrentMonthlyFormat",
						Trl.Get(Race.raceNames[(int)MultiplayerConfig.leaderboardScoreType2Race[currLeaderboardType]])
				);
			} else {
				yy = currPastPeriod / 100;
				mm = currPastPeriod % 100;
				leaderboardTypeText.text = Trl.GetFormat(
						"tNetLeaderboardNameTypeMonthYearDateFormat",
						Trl.Get(Race.raceNames[(int)MultiplayerConfig.leaderboardScoreType2Race[currLeaderboardType]]),
						Trl.Get("tMonth_"+mm.ToString("00")),
						yy.ToString()
				);
			}
		}
		// Tells components on the label object that its text changed.
		leaderboardTypeText.gameObject.SendMessage("TextChanged");

        if (leaderboardSwitchPlayerClanButtonText) {
            if (currPlayersLeaderboard) {
                leaderboardSwitchPlayerClanButtonText.text = Trl.Get("tNetSwitchToClansLeaderboard");
            } else {
                leaderboardSwitchPlayerClanButtonText.text = Trl.Get("tNetSwitchToPlayersLeaderboard");
            }
            leaderboardSwitchPlayerClanButtonText.gameObject.SendMessage("TextChanged");
        }

        if (leaderboardSwitchTypeButtonText) {
            // The button names the type the next press will select, using the same wrap as
            // OnSwitchLeaderboardType.
            nType = currLeaderboardType + 1;
            if (nType > MultiplayerConfig.maxLeaderboardType) {
                nType = MultiplayerConfig.minLeaderboardType;
            }
            if (nType == MultiplayerConfig.totalLeaderboardType) {
                leaderboardSwitchTypeButtonText.text = Trl.Get("tNetSwitchToLeaderboard_total");
            } else {
                leaderboardSwitchTypeButtonText.text = Trl.Get("tNetSwitchToLeaderboard_"+MultiplayerConfig.leaderboardScoreType2Race[nType]);
            }
            leaderboardSwitchTypeButtonText.gameObject.SendMessage("TextChanged");
        }

		if (currLeaderboardType == MultiplayerConfig.totalLeaderboardType) {
			scrollPrevButton.SetActive(false);
			scrollNextButton.SetActive(false);
		} else {
			scrollPrevButton.SetActive(true);
			scrollNextButton.SetActive(true);
			// Prev is disabled at the oldest period and next at the current month; RequireReceiver
			// makes Unity report an error if no component handles SetEnabled.
			scrollPrevButton.SendMessage("SetEnabled", !(currPastPeriod == currPastPeriodMin), SendMessageOptions.RequireReceiver);
			scrollNextButton.SendMessage("SetEnabled", !(currPastPeriod == 0), SendMessageOptions.RequireReceiver);
		}

        if (playerNameColumLabelText) {
            if (currPlayersLeaderboard) {
                playerNameColumLabelText.text = Trl.Get("tNetLabelPlayerName");
            } else {
                playerNameColumLabelText.text = Trl.Get("tNetLabelClan");
            }
            playerNameColumLabelText.gameObject.SendMessage("TextChanged");
        }
    }

	public virtual void CallbackGetScoreLeaderboard(int type, LeaderboardScore[] leaderboard, int pastPeriodMin, int pastPeriodMax) {
		int line;
		int count;

		request = null;

        // On the races_3 platform a dwarf leaderboard is shown empty when the dwarf game URL is at
        // most one character long.
        if (Platform.races_3 &&
				MultiplayerConfig.leaderboardScoreType2Race[currLeaderboardType] == eRace.dwarf) {
            if (ButtonChooseRace.GetDwarfGameUrl().Length <= 1) {
                leaderboard = null;
            }
        }

		currPastPeriodMin = pastPeriodMin;
		currPastPeriodMax = pastPeriodMax;

		count = (leaderboard == null ? 0 : leaderboard.Length);
		// Sized to the full response, but only the first positionsValues.Length entries are
		// filled, because the loop stops when the rows run out.
		currAccountsIds = new uint[count];
		for (line=0; line<count; line++) {
			if (line >= positionsValues.Length) {
                break;
			}
			currAccountsIds[line] = leaderboard[line].account_id;
            if (currPlayersLeaderboard) {
                playerNamesValues[line].text = leaderboard[line].playerName;
            } else {
                playerNamesValues[line].text = MultiplayerConfig.ClanTag(leaderboard[line].playerName);
            }
            playerNamesValues[line].gameObject.SendMessage("TextChanged");
            // Position 0 marks an entry without a score, so all three numeric columns show the
            // none mark.
            if (leaderboard[line].position == 0) {
                positionsValues[line].text = Trl.Get("tNetScoreNoneMark");
                pointsValues[line].text = Trl.Get("tNetScoreNoneMark");
                gamesCntValues[line].text = Trl.Get("tNetScoreNoneMark");
            } else {
                positionsValues[line].text = Trl.GetFormat(
						"tNetPositionValueFormat",
						leaderboard[line].position.ToString());
                pointsValues[line].text = leaderboard[line].points.ToString();
                gamesCntValues[line].text = leaderboard[line].gamesCnt.ToString();
            }
            // Highlights the logged-in clan or account, depending on the mode. Every other row
            // gets the normal look back, because rows are reused between responses.
            if (!currPlayersLeaderboard &&
					leaderboard[line].account_id == CloudSave_UserSession.logged_clan_id) {
				positionsValues[line].color = ourScoreFontColor;
				playerNamesValues[line].color = ourScoreFontColor;
				pointsValues[line].color = ourScoreFontColor;
				gamesCntValues[line].color = ourScoreFontColor;
				positionsValues[line].fontStyle = ourScoreFontStyle;
				playerNamesValues[line].fontStyle = ourScoreFontStyle;
				pointsValues[line].fontStyle = ourScoreFontStyle;
				gamesCntValues[line].fontStyle = ourScoreFontStyle;
			} else if (currPlayersLeaderboard &&
					leaderboard[line].account_id == CloudSave_UserSession.logged_account_id) {
				positionsValues[line].color = ourScoreFontColor;
				playerNamesValues[line].color = ourScoreFontColor;
				pointsValues[line].color = ourScoreFontColor;
				gamesCntValues[line].color = ourScoreFontColor;
				positionsValues[line].fontStyle = ourScoreFontStyle;
				playerNamesValues[line].fontStyle = ourScoreFontStyle;
				pointsValues[line].fontStyle = ourScoreFontStyle;
				gamesCntValues[line].fontStyle = ourScoreFontStyle;
			} else {
				positionsValues[line].color = normalFontColor;
				playerNamesValues[line].color = normalFontColor;
				pointsValues[line].color = normalFontColor;
				gamesCntValues[line].color = normalFontColor;
				positionsValues[line].fontStyle = normalFontStyle;
				playerNamesValues[line].fontStyle = normalFontStyle;
				pointsValues[line].fontStyle = normalFontStyle;
				gamesCntValues[line].fontStyle = normalFontStyle;
			}
        }

		// Continues from the row where filling stopped and blanks the rest. With 3 entries and 10
		// rows, rows 3 to 9 are cleared; when the response fills every row, this loop does
		// nothing.
		for (; line<positionsValues.Length; line++) {
			positionsValues[line].text = String.Empty;
			playerNamesValues[line].text = String.Empty;
			pointsValues[line].text = String.Empty;
			gamesCntValues[line].text = String.Empty;
        }

        // Runs after min and max are stored, because the prev button's enabled state depends on
        // them.
        UpdateLeaderboardType();
    }

	public virtual void CallbackGetScoreLeaderboardError(MultiplayerWWWErrorCode e) {
        // Only the pending flag is cleared; the period bounds and rows stay as they were.
        request = null;
        Debug.Log("CallbackGetScoreLeaderboardError: "+e);
    }

}
