/*
 * Shows the other players of a multiplayer match in a fixed number of rows, each with a name, a
 * ping and a ban button, and scrolls through them one player at a time. Init counts the remote
 * players with a non-zero account UID. FillItems fills the rows from a chosen starting player and
 * records each row's UID and network number. Those parallel lists let ban clicks and the
 * once-per-second ping refresh reach rows by index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class UI_Multiplayer_Players : MonoBehaviour
{
	public TextMesh[] playersNames;
	public TextMesh[] playersPingTexts;
	public GameObject[] playersBanButtons;
	/// <summary>
	/// Parallel to the visible rows: entry i belongs to row i, and each FillItems call rebuilds
	/// both lists.
	/// </summary>
	public List<uint> playersUIDs;
	public List<int> playersNetworkNums;
	public GameObject buttonClose;
	public GameObject buttonScrollPrev;
	public GameObject buttonScrollNext;
	public Color pingColorLow;
	public Color pingColorMedium;
	public Color pingColorHigh;
	protected int firstVisibleIndex;
	/// <summary>
	/// Number of remote players that get a row, over the whole list and not only the visible part.
	/// </summary>
	protected int allPlayersCnt;
	protected int pingDisplayLow;
	protected int pingDisplayMedium;
	protected float lastUpdatePingTime;

	public UI_Multiplayer_Players()
	{
		this.playersUIDs = new List<uint>();
		this.playersNetworkNums = new List<int>();
		this.pingColorLow = new Color(0f, 0.7f, 0f);
		this.pingColorMedium = new Color(0.86f, 0.86f, 0f);
		this.pingColorHigh = new Color(1f, 0f, 0f);
	}

	public void Awake()
	{
		this.pingDisplayLow = GameConfig.GetConfigValueAsInt("MultiplayerPingDisplayLow");
		this.pingDisplayMedium = GameConfig.GetConfigValueAsInt("MultiplayerPingDisplayMedium");
	}

	public void Start()
	{
		this.allPlayersCnt = 0;
		// When no player list exists yet, FillItems(0) still runs so that every row starts hidden.
		if (!this.Init())
		{
			this.FillItems(0);
		}
	}

	public void OnEnable()
	{
		if (this.allPlayersCnt == 0)
		{
			this.Init();
		}
		if (MultiplayerGame.instance && MultiplayerGame.instance.IsLocalPlayerVictoryDefeatOrDraw())
		{
			this.buttonClose.SendMessage("SetObjectToShow", UI_Multiplayer.GetFinishWindow());
		}
		// Zeroing the timer makes the next Update refresh pings at once, provided the game clock
		// is past one second.
		this.lastUpdatePingTime = 0f;
	}

	public virtual bool Init()
	{
		if (MultiplayerGame.instance)
		{
			MultiplayerPlayer[] allPlayersOnStart = MultiplayerGame.instance.GetAllPlayersOnStart();
			if (allPlayersOnStart != null)
			{
				for (int i = 0; i < allPlayersOnStart.Length; i++)
				{
					// Uses the same filter as FillItems: the local player and entries with UID 0
					// are left out.
					if (allPlayersOnStart[i].networkNum != MultiplayerGame.instance.LocalPlayerNum() && allPlayersOnStart[i].accountUID != 0)
					{
						this.allPlayersCnt++;
					}
				}
				this.FillItems(0);
				return true;
			}
		}
		return false;
	}

	public virtual void Update()
	{
		// Init is retried every frame while no remote player has been counted.
		if (this.allPlayersCnt == 0)
		{
			this.Init();
		}
		if (!(Time.time - this.lastUpdatePingTime <= 1f))
		{
			this.lastUpdatePingTime = Time.time;
			this.UpdatePlayersPing();
		}
	}

	public virtual void UpdatePlayersPing()
	{
		if (!MultiplayerGame.instance)
		{
			return;
		}
		int line = 0;
		for (int i = 0; i < this.playersNetworkNums.Count; ++i)
		{
			this.UpdatePlayerPing(this.playersNetworkNums[i], line++);
			if (line >= this.playersNames.Length)
			{
				break;
			}
		}
	}

	public virtual void FillItems(int firstVisible)
	{
		this.firstVisibleIndex = firstVisible;
		int line = 0;
		this.playersUIDs.Clear();
		this.playersNetworkNums.Clear();
		if (MultiplayerGame.instance)
		{
			MultiplayerPlayer[] allPlayersOnStart = MultiplayerGame.instance.GetAllPlayersOnStart();
			if (allPlayersOnStart != null)
			{
				int skipped = 0;
				for (int i = 0; i < allPlayersOnStart.Length; i++)
				{
					if (allPlayersOnStart[i].networkNum != MultiplayerGame.instance.LocalPlayerNum() && allPlayersOnStart[i].accountUID != 0)
					{
						// The rows start at the firstVisible-th listed player.
						if (skipped < this.firstVisibleIndex)
						{
							skipped++;
							continue;
						}
						this.playersNames[line].gameObject.SetActive(true);
						if (this.playersPingTexts != null && line < this.playersPingTexts.Length)
						{
							this.playersPingTexts[line].gameObject.SetActive(true);
						}
						this.playersNames[line].text = MultiplayerGame.GetNameWithClan(allPlayersOnStart[i]);
						// A player who is already banned gets the label and no ban button.
						if (Player.IsNetBannedPlayerID(allPlayersOnStart[i].accountUID))
						{
							this.playersNames[line].text = this.playersNames[line].text + " " + Trl.Get("tNetBannedPlayerLabel");
							this.playersBanButtons[line].SetActive(false);
						}
						else
						{
							this.playersBanButtons[line].SetActive(true);
						}
						this.playersNames[line].gameObject.SendMessage("TextChanged");
						this.UpdatePlayerPing(allPlayersOnStart[i].networkNum, line);
						this.playersUIDs.Add(allPlayersOnStart[i].accountUID);
						this.playersNetworkNums.Add(allPlayersOnStart[i].networkNum);
						line++;
						if (line >= this.playersNames.Length)
						{
							break;
						}
					}
				}
			}
		}
		// Rows left unfilled are hidden along with their ping text and ban button.
		while (line < this.playersNames.Length)
		{
			this.playersNames[line].gameObject.SetActive(false);
			if (this.playersPingTexts != null && line < this.playersPingTexts.Length)
			{
				this.playersPingTexts[line].gameObject.SetActive(false);
			}
			this.playersBanButtons[line].SetActive(false);
			line++;
		}
		// Example with 10 players, 4 rows and firstVisible 6: six players are skipped, the rows
		// show players seven to ten, and Next is hidden because 6 + 4 is not below 10.
		this.buttonScrollPrev.SetActive(this.firstVisibleIndex > 0);
		this.buttonScrollNext.SetActive(this.firstVisibleIndex + this.playersNames.Length < this.allPlayersCnt);
	}

	public virtual void UpdatePlayerPing(int networkNum, int idxLine)
	{
		// An RTT of zero or less clears the text. Otherwise the text uses the low color up to
		// pingDisplayLow, the medium color up to pingDisplayMedium, and the high color above that.
		int rtt = MultiplayerGame.instance.GetPlayerRTT(networkNum);
		if (this.playersPingTexts != null && idxLine < this.playersPingTexts.Length)
		{
			if (rtt > 0)
			{
				this.playersPingTexts[idxLine].text = Trl.GetFormat("tNetPingInfo", rtt.ToString());
				if (rtt <= this.pingDisplayLow)
				{
					this.playersPingTexts[idxLine].color = this.pingColorLow;
				}
				else if (rtt <= this.pingDisplayMedium)
				{
					this.playersPingTexts[idxLine].color = this.pingColorMedium;
				}
				else
				{
					this.playersPingTexts[idxLine].color = this.pingColorHigh;
				}
			}
			else
			{
				this.playersPingTexts[idxLine].text = string.Empty;
			}
		}
	}

	public virtual void OnBanPlayer(int idxName)
	{
		// idxName is a row index; it is valid because playersUIDs holds one entry for each filled
		// row.
		if (idxName >= 0 && idxName < this.playersUIDs.Count)
		{
			Player.AddNetBannedPlayerID(this.playersUIDs[idxName], this.playersNames[idxName].text);
			this.playersNames[idxName].text = this.playersNames[idxName].text + " " + Trl.Get("tNetBannedPlayerLabel");
			this.playersBanButtons[idxName].SetActive(false);
		}
	}

	public virtual void OnScrollPrev()
	{
		if (this.firstVisibleIndex > 0)
		{
			// Each scroll moves the window by one player and rebuilds every row.
			this.FillItems(this.firstVisibleIndex - 1);
		}
	}

	public virtual void OnScrollNext()
	{
		if (this.firstVisibleIndex + this.playersNames.Length < this.allPlayersCnt)
		{
			this.FillItems(this.firstVisibleIndex + 1);
		}
	}
}
