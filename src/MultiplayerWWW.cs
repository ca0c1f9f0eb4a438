using System;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The game's own client to its server: one request a MultiplayerWWW object, sent over HTTP to the
/// server at serverUrl and followed each frame; its callbacks are called from the frame loop when
/// the answer is there, and the object then goes away. Queries about the signed-in account fail with
/// CloudSaveNotLoggedIn when nobody is signed in, and with ErrorConnectingServer when the server
/// cannot be reached or answers with an error.
/// </summary>
[System.Serializable]
public class MultiplayerWWW : MonoBehaviour
{
	/// <summary>The game's server: GAME_SERVER_URL, else http://127.0.0.1:GAME_SERVER_PORT (8480).</summary>
	public static string serverUrl = DefaultServerUrl();
	/// <summary>
	/// Real milliseconds a frame gives a pending answer: the stand-in engine's frames take no real
	/// time, where Unity's take about this long.
	/// </summary>
	public static int frameWaitMs = 16;

	static readonly HttpClient http = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) };

	Task<string> task;
	CancellationTokenSource cancel;
	Func<string, System.Action> onAnswer;	// turns the answer into the call of the callback
	System.Action<MultiplayerWWWErrorCode> onError;
	MultiplayerWWWErrorCode errorCode = MultiplayerWWWErrorCode.ErrorConnectingServer;

	static string DefaultServerUrl()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (!string.IsNullOrEmpty(url))
			return url;
		string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
		return "http://127.0.0.1:" + (string.IsNullOrEmpty(port) ? "8480" : port);
	}

	// ================================================
	//   Queries
	// ================================================

	/// <summary>The player leaderboard of a type and period (0 = current month, else YYYYMM); withOwnScore adds the signed-in player's row.</summary>
	public static MultiplayerWWW GetScoreLeaderboard(int type, int pastPeriod, bool withOwnScore,
		System.Action<int, LeaderboardScore[], int, int> ok, System.Action<MultiplayerWWWErrorCode> err)
	{
		return GetLeaderboard(false, CloudSave_UserSession.logged_account_id, type, pastPeriod, withOwnScore, ok, err);
	}

	/// <summary>The clan leaderboard, as GetScoreLeaderboard; withOwnScore adds the signed-in player's clan.</summary>
	public static MultiplayerWWW GetScoreClanLeaderboard(int type, int pastPeriod, bool withOwnScore,
		System.Action<int, LeaderboardScore[], int, int> ok, System.Action<MultiplayerWWWErrorCode> err)
	{
		return GetLeaderboard(true, CloudSave_UserSession.logged_clan_id, type, pastPeriod, withOwnScore, ok, err);
	}

	static MultiplayerWWW GetLeaderboard(bool clans, uint ownId, int type, int pastPeriod, bool withOwnScore,
		System.Action<int, LeaderboardScore[], int, int> ok, System.Action<MultiplayerWWWErrorCode> err)
	{
		if (!CloudSave_UserSession.IsLoggedIn())
			return Failed(MultiplayerWWWErrorCode.CloudSaveNotLoggedIn, err);
		string path = "/leaderboard?kind=" + (clans ? "clan" : "player") + "&type=" + type + "&period=" + pastPeriod
			+ "&own=" + (withOwnScore ? 1 : 0) + "&account=" + ownId;
		return Send(HttpMethod.Get, path, null, answer =>
		{
			JsonElement root = JsonDocument.Parse(answer).RootElement;
			LeaderboardScore[] rows = JsonSerializer.Deserialize<LeaderboardScore[]>(root.GetProperty("rows").GetRawText(),
				new JsonSerializerOptions() { IncludeFields = true });
			int min = root.GetProperty("pastPeriodMin").GetInt32();
			int max = root.GetProperty("pastPeriodMax").GetInt32();
			return () => ok(root.GetProperty("type").GetInt32(), rows, min, max);
		}, err);
	}

	/// <summary>Tells the server whether the signed-in player takes the newsletter. Nothing is answered.</summary>
	public static void SetNewsletterSetting(bool agree)
	{
		if (CloudSave_UserSession.IsLoggedIn())
			Send(HttpMethod.Post, "/newsletter?account=" + CloudSave_UserSession.logged_account_id + "&agree=" + (agree ? 1 : 0), "", null, null);
	}

	/// <summary>Tells the server that the gifted items (add_sku_items) were granted, so it clears them. Nothing is answered.</summary>
	public static void ResetAddSkuItems()
	{
		if (CloudSave_UserSession.IsLoggedIn())
			Send(HttpMethod.Post, "/add_sku_items/reset?account=" + CloudSave_UserSession.logged_account_id, "", null, null);
	}

	/// <summary>Any GET of the server (e.g. "/config"); ok gets the answer's text.</summary>
	public static MultiplayerWWW Get(string path, System.Action<string> ok, System.Action<MultiplayerWWWErrorCode> err)
	{
		return Send(HttpMethod.Get, path, null, answer => () => ok(answer), err);
	}

	public virtual void CancelRequest()
	{
		onAnswer = null;
		onError = null;
		if (cancel != null)
			cancel.Cancel();
		task = null;
		Destroy(gameObject);
	}

	// ================================================
	//   Sending and following
	// ================================================

	/// <summary>The HTTP request itself, off the frame loop: the answer's text, or a fault.</summary>
	public static Task<string> Request(HttpMethod method, string path, string body, CancellationToken token)
	{
		return Task.Run(async () =>
		{
			HttpRequestMessage msg = new HttpRequestMessage(method, serverUrl.TrimEnd('/') + path);
			if (body != null)
				msg.Content = new StringContent(body, Encoding.UTF8, "text/plain");
			HttpResponseMessage resp = await http.SendAsync(msg, token);
			resp.EnsureSuccessStatusCode();
			return await resp.Content.ReadAsStringAsync(token);
		}, token);
	}

	// parse turns the answer into the call of the callback.
	static MultiplayerWWW Send(HttpMethod method, string path, string body, Func<string, System.Action> parse,
		System.Action<MultiplayerWWWErrorCode> err)
	{
		MultiplayerWWW req = Create();
		req.cancel = new CancellationTokenSource();
		req.task = Request(method, path, body, req.cancel.Token);
		req.onError = err;
		req.onAnswer = parse;
		return req;
	}

	static MultiplayerWWW Failed(MultiplayerWWWErrorCode code, System.Action<MultiplayerWWWErrorCode> err)
	{
		MultiplayerWWW req = Create();
		req.errorCode = code;
		req.task = Task.FromResult<string>(null);
		req.onError = err;
		return req;
	}

	static MultiplayerWWW Create()
	{
		GameObject go = new GameObject("MultiplayerWWW");
		DontDestroyOnLoad(go);
		return (MultiplayerWWW)go.AddComponent(typeof(MultiplayerWWW));
	}

	public virtual void Update()
	{
		if (task == null)
			return;
		if (!task.IsCompleted)
		{
			try { task.Wait(frameWaitMs); } catch (Exception) { }
			if (!task.IsCompleted)
				return;
		}
		Task<string> done = task;
		task = null;
		Destroy(gameObject);

		if (done.Status == TaskStatus.RanToCompletion && done.Result != null)
		{
			if (onAnswer != null)
				onAnswer(done.Result)();
			return;
		}
		if (onError != null)
			onError(errorCode);
	}
}
