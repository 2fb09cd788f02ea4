/*
 * Tests country detection against a local geolocation server reached through HttpClient's default
 * proxy. Serve starts that server on a CSV of IP ranges and points the proxy at it, Page swaps in
 * a listener that answers with a non-JSON page, and Scene builds the screen, flags, spinner and
 * display that the detection feeds. Tests run seconds or frames, then check the detected code and
 * name, the GUI calls recorded by the stub, flag texture names and the saved PlayerPrefs value.
 * The proxy is process-wide, so Dispose puts the saved one back.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class CountryTests : EngineTest, IDisposable
{
	readonly IWebProxy proxy = HttpClient.DefaultProxy;
	GeoIpServer server;

	/// <summary>
	/// Restores the proxy, stops the server if Serve ran, then runs the inherited Dispose.
	/// </summary>
	void IDisposable.Dispose() { HttpClient.DefaultProxy = proxy; server?.Dispose(); Dispose(); }

	void Serve(string csv = null)
	{
		// Without a csv the ranges file under stubs/GeoIp is served; the proxy URL uses the port
		// the server reports.
		server = GeoIpServer.Start(0, csv ?? Path.Combine(Application.dataPath, "stubs/GeoIp/ranges.csv"));
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
	}

	// A proxy that answers one request with a 200 page that is not the service's JSON.
	static TcpListener Page(string body)
	{
		// Port 0 makes the listener take a free loopback port, read back from LocalEndpoint for
		// the proxy URL.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port);
		// Accepts one connection, reads up to 4096 bytes of the request without parsing and
		// answers; Content-Length is body.Length, which equals the byte count because the body is
		// ASCII.
		Task.Run(async () =>
		{
			using TcpClient c = await l.AcceptTcpClientAsync();
			NetworkStream s = c.GetStream();
			await s.ReadAsync(new byte[4096]);
			await s.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body));
		});
		return l;
	}

	/// <summary>
	/// Each flag gets a MeshRenderer so Flag can read its texture name.
	/// </summary>
	static GeoLocation Geo() => Add<GeoLocation>("Geo", g => { g.flag = new GameObject("Flag", typeof(MeshRenderer)); g.enemyFlag = new GameObject("Foe", typeof(MeshRenderer)); });

	static string Flag(GameObject f) => f.renderer.sharedMaterial.mainTexture?.name;

	static DisplayCountry Scene(bool save = false)
	{
		GuiTests.SetScreen(0);
		Add<ScreenCtrl>("Screen");
		Geo();
		// save sets saveCountryCode; the spinner starts on so the test can see detection turn it
		// off.
		CountryDetection cd = Add<CountryDetection>("Country", c => c.saveCountryCode = save);
		LoadingIndicator li = Add<LoadingIndicator>("Spinner", l => { l.loadingIndicatorTex = new Texture2D(32, 32) { name = "LoadingIndicator" }; l.on = true; });
		return Add<DisplayCountry>("Display", d =>
		{
			d.countryDetection = cd; d.loadingIndicator = li;
			d.labelStyle = Add<SingleGUIStyle>("LabelStyle"); d.inputfieldStyle = Add<SingleGUIStyle>("InputfieldStyle");
		});
	}

	[Fact] // By IP through the geolocation replacement, then "uk" typed over the flag reads as GB
	public void Country_ByIpThenTypedCode()
	{
		Serve();
		DisplayCountry d = Scene();
		CountryDetection cd = d.countryDetection;
		EngineHost.RunSeconds(3);
		Assert.Equal(("DE", "Germany", 51.1657f, 10.4515f), (cd.countryCode, cd.countryName, cd.lat, cd.lng));
		Assert.False(d.loadingIndicator.on);
		Assert.Equal("de", Flag(GeoLocation.instance.flag));
		Assert.Contains(GUI.calls, c => c.kind == "Label" && c.text == "Germany");
		// Origin at the screen centre: x -470 is 10 in from the left edge at -480, y -310 is 10
		// below the top at -320, size 56 x 42 at scale 1.
		Assert.Contains(GUI.calls, c => c.kind == "DrawTexture" && c.texture == cd.flagTexture && c.rect == new Rect(-470, -310, 56, 42));
		// Mouse y counts up from the bottom, so GUI y is 640 - 609 = 31; moved to the centre
		// origin, (38, 31) becomes (-442, -289), inside the flag rect.
		Input.mousePosition = new Vector3(38, 609);
		Input.SetMouseButtonDown(0);
		EngineHost.RunFrames(1);
		Assert.Same(TouchScreenKeyboard.last, d.keyboard);
		d.keyboard.text = "uk";
		d.keyboard.done = true;
		// The spinner is on one frame after the keyboard is done and off once the typed code
		// resolves on the next.
		EngineHost.RunFrames(1);
		Assert.True(d.loadingIndicator.on);
		EngineHost.RunFrames(1);
		Assert.Equal(("GB", "United Kingdom", 55.38f, -3.44f), (cd.countryCode, cd.countryName, cd.lat, cd.lng));
		Assert.False(d.loadingIndicator.on);
	}

	[Fact] // A located code is saved; a saved code is used instead of the IP lookup
	public void Country_SavedCode()
	{
		Serve();
		CountryDetection cd = Scene(true).countryDetection;
		EngineHost.RunSeconds(3);
		Assert.Equal("DE", PlayerPrefs.GetString("CountryCode"));
		PlayerPrefs.SetString("CountryCode", "FR");
		// Asserted with no frames run, so a saved code resolves within LocateNow.
		cd.LocateNow();
		Assert.Equal(("FR", "France", "Europe", true), (cd.countryCode, cd.countryName, cd.continentName, cd.success));
	}

	[Fact] // An address outside the ranges, or a page without the keys, is "XX", shown as unknown and never saved
	public void Country_UnknownIsXX()
	{
		Directory.CreateDirectory(dataPath);
		string csv = Path.Combine(dataPath, "ranges.csv");
		File.WriteAllLines(csv, new[] { "first,last,cc,lat,lng", "192.0.2.0,192.0.2.255,FR,46.2,2.2" });
		Serve(csv);
		CountryDetection cd = Scene(true).countryDetection;
		EngineHost.RunSeconds(3);
		Assert.Equal(("XX", "", "Could not determine Location", true, false), (cd.countryCode, cd.countryName, cd.statusMessage, cd.done, cd.success));
		Assert.Contains(GUI.calls, c => c.kind == "Label" && c.text == "Could not determine Location");
		Assert.Equal("xx", Flag(GeoLocation.instance.flag));
		Assert.False(PlayerPrefs.HasKey("CountryCode"));
		// The proxy now points at Page's listener instead of the server; the listener is stopped
		// after the run.
		TcpListener page = Page("<html>Rate limit exceeded</html>");
		cd.LocateNow();
		EngineHost.RunSeconds(3);
		page.Stop();
		Assert.Equal(("XX", true, false), (cd.countryCode, cd.done, cd.success));
	}

	[Fact] // Player and enemy flags on the map knobs
	public void GeoLocation_FlagsFollowKnobs()
	{
		GeoLocation geo = Geo();
		EngineHost.RunFrames(1);
		Assert.False(geo.flag.activeSelf || geo.enemyFlag.activeSelf);
		geo.SetFlag("DE");
		geo.SetEnemyFlag("XX");
		Assert.Equal(("de", "xx"), (Flag(geo.flag), Flag(geo.enemyFlag)));
		GameObject me = new GameObject("Me"), foe = new GameObject("Enemy");
		// Both flags sit at their knob plus (-34, -20, -1): 100 - 34 = 66, 50 - 20 = 30, 5 - 1 =
		// 4, and -10 - 34 = -44 for the foe.
		geo.AssignFlags(me, foe);
		me.transform.position = new Vector3(100, 50, 5);
		foe.transform.position = new Vector3(-10, 0, 0);
		EngineHost.RunFrames(1);
		Assert.True(geo.flag.activeSelf && geo.enemyFlag.activeSelf);
		Assert.Equal(new Vector3(66, 30, 4), geo.flag.transform.position);
		Assert.Equal(new Vector3(-44, -20, -1), geo.enemyFlag.transform.position);
		// After StopFlags the flag hides and keeps its last position though its knob moves.
		geo.StopFlags();
		me.transform.position = Vector3.zero;
		EngineHost.RunFrames(1);
		Assert.False(geo.flag.activeSelf);
		Assert.Equal(new Vector3(66, 30, 4), geo.flag.transform.position);
	}
}
