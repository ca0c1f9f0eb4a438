using StandIn;
using UnityEngine;
using Xunit;

public class MusicTests
{
	public MusicTests()
	{
		Fixture.NewStart();
		UnityEngine.Random.InitState(1);
	}

	/// <summary>
	/// One channel at 44100 samples a second, so Clip("a", 600) holds 26,460,000 samples: ten
	/// minutes.
	/// </summary>
	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

	static AudioSource MusicObject(string name, AudioClip[] songs)
	{
		GameObject go = new GameObject(name);
		AudioSource src = go.AddComponent<AudioSource>();
		MusicManager m = go.AddComponent<MusicManager>();
		m.songs = songs;
		// The songs are much longer than the play time, so a change of track here comes from the
		// play time, not from a song ending.
		m.playTime = 30;
		return src;
	}

	[Fact]
	public void MusicPlaysFadesToAnotherTrackDucksUnderVoicesAndStopsWithTheSlider()
	{
		AudioClip a = Clip("a", 600), b = Clip("b", 600);
		AudioSource src = null;
		EngineHost.RegisterScene("base", () => src = MusicObject("music", new[] { a, b }));
		EngineHost.LoadScene("base");
		// One step lets the manager start its first song.
		EngineHost.Step(1);
		Assert.True(src.isPlaying);
		Assert.Same(a, src.clip);
		EngineHost.RunSeconds(10);
		Assert.InRange(src.volume, 0.99f, 1.02f);

		// 32 seconds in, past the 30-second play time. The track is fading and has not changed
		// yet.
		EngineHost.RunSeconds(22); // past the play time: fading out
		Assert.Same(a, src.clip);
		Assert.InRange(src.volume, 0.01f, 0.9f);
		Assert.True(EngineHost.RunUntil(() => src.clip != a, 500));
		Assert.Same(b, src.clip);
		Assert.True(src.isPlaying);

		EngineHost.RunSeconds(8);
		// Half a second after the voice starts, the music is ducked to about a quarter. It climbs
		// back once the 3-second voice clip is done.
		VoiceManager.PlayClip(Clip("narration", 3));
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(src.volume, 0.24f, 0.26f);
		EngineHost.RunSeconds(4);
		Assert.InRange(src.volume, 0.3f, 0.9f); // climbing back
		EngineHost.RunSeconds(5);
		Assert.InRange(src.volume, 0.99f, 1.02f);

		MUI_data.SetFloat(eSlider.MusicSlider, 0.05f);
		EngineHost.RunSeconds(0.2f);
		Assert.False(src.isPlaying);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void ASecondMusicManagerDestroysItselfAndTheFirstKeepsPlaying()
	{
		AudioClip a = Clip("a", 600);
		AudioSource first = null;
		// The first manager survives the scene load. The one in the new scene removes itself and
		// its object, and the first track keeps playing.
		EngineHost.RegisterScene("mainmenu", () => first = MusicObject("first", new[] { a }));
		EngineHost.RegisterScene("base", () => MusicObject("second", new[] { Clip("other", 600) }));
		EngineHost.LoadScene("mainmenu");
		EngineHost.RunSeconds(1);
		EngineHost.LoadScene("base");
		EngineHost.RunSeconds(1);
		Assert.Single(Object.FindObjectsOfType<MusicManager>());
		Assert.Null(GameObject.Find("second"));
		Assert.True(first.isPlaying);
		Assert.Same(a, first.clip);
		Assert.Empty(EngineHost.Errors());
	}

	// Songs: a name line, then phrase numbers. Phrases: name, step time, percussion, addons.
	const string songsText = "#intro\n0\n#battle\n1,0\n";
	/// <summary>
	/// In drums, "x" holds the second step's addon place: the expected output shows step 1 playing
	/// d2 alone.
	/// </summary>
	const string phrasesText = "#calm\n0.5\nc1,c2\n\n#drums\n0.5\nd1,d2,d3\nh1,x,h3\n\n";

	MusicManagerOld OldPlayer(int playSongNum)
	{
		// Each clip lasts 0.4 seconds, shorter than the 0.5-second step.
		foreach(string id in new[] { "c1", "c2", "d1", "d2", "d3", "h1", "h3" }) EngineHost.RegisterAsset("MUSIC/" + id, Clip(id, 0.4f));
		MusicManagerOld m = null;
		EngineHost.RegisterScene("base", () =>
		{
			GameObject go = new GameObject("music");
			m = go.AddComponent<MusicManagerOld>();
			m.audios = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
			m.songsFile = new TextAsset(songsText);
			m.phrasesFile = new TextAsset(phrasesText);
			m.playSongNum = playSongNum;
		});
		EngineHost.LoadScene("base");
		EngineHost.Step(1);
		return m;
	}

	[Fact]
	public void OldPlayerPlaysTheSongsPhrasesStepByStepWithTheirClips()
	{
		// Song 1 plays phrase 1 (drums) and then phrase 0 (calm).
		MusicManagerOld m = OldPlayer(-1);
		MusicManagerOld.PlaySong(1);
		string heard = m.playingNow;
		// Sampling 0.25 seconds into each 0.5-second step reads the step that is playing, never a
		// boundary.
		EngineHost.RunSeconds(0.25f); // sample mid-step
		for(int i = 0; i < 4; i++) { EngineHost.RunSeconds(0.5f); heard += " | " + m.playingNow; }
		Assert.Equal("0: d1 h1 | 1: d2 | 2: d3 h3 | 0: c1 | 1: c2", heard);
		Assert.Equal("c2", m.audios[0].clip.name);
		Assert.True(m.audios[0].isPlaying);
		Assert.Empty(EngineHost.Errors());
	}

	[Fact]
	public void OldPlayerStartsItsSong()
	{
		MusicManagerOld m = OldPlayer(0);
		EngineHost.RunSeconds(0.2f);
		// With playSongNum 0, the player starts song 0 (phrase calm) by itself.
		Assert.Equal("0: c1", m.playingNow);
		Assert.True(m.audios[0].isPlaying);
		Assert.Empty(EngineHost.Errors());
	}
}
