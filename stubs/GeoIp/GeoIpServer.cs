// A small replacement for the public IP-geolocation web service the game asks: an HTTP server on
// 127.0.0.1 that answers any GET with the caller's country and centre coordinates as JSON, looked
// up in a CSV of IPv4 address ranges. The game reaches it as its HTTP proxy (http_proxy).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class GeoIpServer : IDisposable
{
	class Range
	{
		public uint first, last;
		public string countryCode, latitude, longitude;
	}

	readonly List<Range> ranges = new List<Range>();
	readonly TcpListener listener;

	public int Port { get; private set; }

	GeoIpServer( int port, string csvPath )
	{
		string[] lines = File.ReadAllLines( csvPath );
		for( int i = 1; i < lines.Length; i++ )
		{
			string[] f = lines[i].Split( ',' );
			if( f.Length < 5 )
				continue;
			ranges.Add( new Range { first = ToUInt( IPAddress.Parse( f[0].Trim() ) ), last = ToUInt( IPAddress.Parse( f[1].Trim() ) ),
				countryCode = f[2].Trim(), latitude = f[3].Trim(), longitude = f[4].Trim() } );
		}

		listener = new TcpListener( IPAddress.Loopback, port );
		listener.Start();
		Port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
	}

	public static GeoIpServer Start( int port, string csvPath )
	{
		GeoIpServer server = new GeoIpServer( port, csvPath );
		Task.Run( server.AcceptLoop );
		return server;
	}

	public void Stop()
	{
		listener.Stop();
	}

	public void Dispose()
	{
		Stop();
	}

	static uint ToUInt( IPAddress address )
	{
		byte[] b = address.GetAddressBytes();
		return ( (uint)b[0] << 24 ) | ( (uint)b[1] << 16 ) | ( (uint)b[2] << 8 ) | b[3];
	}

	// The JSON body for an address, in the shape the game parses: every value a quoted string
	// followed by a comma.
	public string Answer( IPAddress address, out bool found )
	{
		if( address.IsIPv4MappedToIPv6 )
			address = address.MapToIPv4();

		Range hit = null;
		if( address.AddressFamily == AddressFamily.InterNetwork )
		{
			uint ip = ToUInt( address );
			foreach( Range r in ranges )
				if( ip >= r.first && ip <= r.last )
				{
					hit = r;
					break;
				}
		}

		found = hit != null;
		return "{\"request\":\"" + address + "\",\"status\":" + ( found ? 200 : 404 ) +
			",\"countryCode\":\"" + ( found ? hit.countryCode : "" ) +
			"\",\"latitude\":\"" + ( found ? hit.latitude : "" ) +
			"\",\"longitude\":\"" + ( found ? hit.longitude : "" ) +
			"\",\"currency\":\"" + ( found ? Currency( hit.countryCode ) : "" ) + "\"}";
	}

	static string Currency( string countryCode )
	{
		try { return new RegionInfo( countryCode ).ISOCurrencySymbol; }
		catch( ArgumentException ) { return ""; }
	}

	async Task AcceptLoop()
	{
		while( true )
		{
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync(); }
			catch( Exception ) { return; }   // stopped
			_ = Task.Run( () => Handle( client ) );
		}
	}

	void Handle( TcpClient client )
	{
		using( client )
		{
			try
			{
				client.ReceiveTimeout = 5000;
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader( stream, Encoding.ASCII );

				// Request line: "GET /json.gp HTTP/1.1" or, through a proxy, "GET http://host/json.gp HTTP/1.1".
				string requestLine = reader.ReadLine();
				if( string.IsNullOrEmpty( requestLine ) )
					return;
				string line;
				while( !string.IsNullOrEmpty( line = reader.ReadLine() ) ) { }   // headers

				string status, body;
				if( requestLine.StartsWith( "GET ", StringComparison.Ordinal ) )
				{
					bool found;
					body = Answer( ( (IPEndPoint)client.Client.RemoteEndPoint ).Address, out found );
					status = found ? "200 OK" : "404 Not Found";
				}
				else
				{
					body = "{\"status\":405}";
					status = "405 Method Not Allowed";
				}

				byte[] content = Encoding.UTF8.GetBytes( body );
				string head = "HTTP/1.1 " + status + "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " +
					content.Length + "\r\nConnection: close\r\n\r\n";
				byte[] headBytes = Encoding.ASCII.GetBytes( head );
				stream.Write( headBytes, 0, headBytes.Length );
				stream.Write( content, 0, content.Length );
			}
			catch( IOException ) { }
			catch( SocketException ) { }
		}
	}

	// dotnet run --project stubs/GeoIp -- [port] [ranges.csv]
	static void Main( string[] args )
	{
		int port = args.Length > 0 ? int.Parse( args[0], CultureInfo.InvariantCulture ) : 8080;
		string csv = args.Length > 1 ? args[1] : Path.Combine( AppContext.BaseDirectory, "ranges.csv" );
		GeoIpServer server = Start( port, csv );
		Console.WriteLine( "GeoIp listening on http://127.0.0.1:" + server.Port + " (" + csv + ")" );
		Thread.Sleep( Timeout.Infinite );
	}
}
