// Stand-in for the game engine's API: networking, plain and in one process. A server listens on a
// TCP port of this machine and a client's connect is a real TCP attempt, so other runs can see
// them; RPCs reach the components of this process only (a second peer's copies are not kept in
// step). The master server is a small file of registered hosts and their player counts, shared
// by the runs on this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, OthersBuffered, All, AllBuffered }

	public enum NetworkConnectionError { NoError, CreateSocketOrThreadFailure, ConnectionFailed }

	public struct NetworkPlayer
	{
		internal int id;
		internal NetworkPlayer(int id) { this.id = id; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.id == b.id;
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => a.id != b.id;
		public override bool Equals(object o) => o is NetworkPlayer p && p.id == id;
		public override int GetHashCode() => id;
		public override string ToString() => id.ToString();
	}

	/// <summary>
	/// This stub's struct carries no fields; Unity's NetworkMessageInfo holds the sender, the
	/// timestamp and the network view.
	/// </summary>
	public struct NetworkMessageInfo { }

	public class NetworkView : Behaviour
	{
		/// <summary>Scene objects belong to the server.</summary>
		public NetworkPlayer owner;
		public bool isMine => owner == Network.player;

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Network.sent.Add((this, name, args));
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer))
				Call(name, args);
		}

		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			Network.sent.Add((this, name, args));
			if (target == Network.player) Call(name, args);
		}

		void Call(string name, object[] args)
		{
			foreach (var b in gameObject.components.OfType<MonoBehaviour>().ToList())
			{
				var m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.IsDefined(typeof(RPC), true));
				if (m != null && !b.destroyed) Messages.Invoke(b, m, args);
			}
		}
	}

	public class HostData
	{
		public string gameType, gameName, comment;
		public int connectedPlayers, playerLimit, port;
		public string[] ip;
	}

	public static class Network
	{
		static TcpListener listener;
		static TcpClient client;
		static Task connecting;
		static readonly List<TcpClient> peers = new List<TcpClient>();
		internal static List<(NetworkView view, string name, object[] args)> sent = new List<(NetworkView, string, object[])>();
		internal static int serverPort, playerLimit;

		public static NetworkPlayer player { get; private set; } = new NetworkPlayer(-1);
		public static bool isServer => listener != null;
		public static bool isClient => client != null && connecting == null;
		/// <summary>
		/// This stub only stores the value; in Unity it decides whether connections use NAT
		/// punchthrough.
		/// </summary>
		public static bool useNat { get; set; }
		/// <summary>
		/// This stub only stores the value and never reads it; in Unity, setting it to false pauses
		/// the delivery of incoming network messages and RPCs.
		/// </summary>
		public static bool isMessageQueueRunning { get; set; } = true;
		/// <summary>
		/// This stub always returns false; Unity checks whether this machine has a public IP
		/// address.
		/// </summary>
		public static bool HavePublicAddress() => false;

		internal static void Reset()
		{
			Disconnect();
			sent = new List<(NetworkView, string, object[])>();
		}

		static void Broadcast(string message, object value) =>
			Messages.Send(Scene.objects.Where(g => g.active).ToList(), message, value, SendMessageOptions.DontRequireReceiver);

		public static NetworkConnectionError InitializeServer(int connections, int listenPort)
		{
			if (isServer)
			{
				Debug.LogError("Failed to initialize network interface: a server is running already.");
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			try
			{
				// This stub listens on the loopback address only, and on the given port shifted by
				// an offset; Unity listens on the given port itself.
				listener = new TcpListener(IPAddress.Loopback, listenPort + StandIn.PortOffset);
				listener.Start();
			}
			catch (SocketException e)
			{
				listener = null;
				Debug.LogError("Failed to initialize network interface: " + e.Message);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			listener.BeginAcceptTcpClient(Accept, listener);
			serverPort = listenPort;
			playerLimit = connections;
			player = new NetworkPlayer(0);
			Broadcast("OnServerInitialized", null);
			return NetworkConnectionError.NoError;
		}

		static void Accept(IAsyncResult result)
		{
			var server = (TcpListener)result.AsyncState;
			try
			{
				lock (peers) peers.Add(server.EndAcceptTcpClient(result));
				server.BeginAcceptTcpClient(Accept, server);
			}
			catch (Exception e) when (e is ObjectDisposedException || e is SocketException || e is InvalidOperationException) { }
		}

		public static NetworkConnectionError Connect(string host, int remotePort)
		{
			client = new TcpClient();
			// Nothing leaves this machine: an address off it is not tried and fails.
			connecting = IsLocal(host) ? client.ConnectAsync(host, remotePort + StandIn.PortOffset)
				: Task.FromException(new SocketException((int)SocketError.HostUnreachable));
			return NetworkConnectionError.NoError;
		}

		static bool IsLocal(string host) =>
			host == "localhost" || (IPAddress.TryParse(host, out var address) && IPAddress.IsLoopback(address));

		/// <summary>Keeps the server's player count on the master server, and delivers the result of a
		/// connect attempt once it has one.</summary>
		internal static void Poll()
		{
			if (isServer) MasterServer.Count(Players());
			// On this machine an attempt is answered at once; waiting for it keeps runs repeatable.
			if (connecting == null || !((IAsyncResult)connecting).AsyncWaitHandle.WaitOne(1000)) return;
			bool ok = connecting.Status == TaskStatus.RanToCompletion;
			connecting = null;
			if (ok)
			{
				player = new NetworkPlayer(1);
				Broadcast("OnConnectedToServer", null);
			}
			else
			{
				client.Dispose();
				client = null;
				Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
			}
		}

		/// <summary>The server itself and the clients it holds, once the closed connections are dropped.</summary>
		internal static int Players()
		{
			lock (peers)
			{
				foreach (var p in peers.Where(p => p.Client.Poll(0, SelectMode.SelectRead) && p.Client.Available == 0).ToList())
				{
					p.Dispose();
					peers.Remove(p);
				}
				return 1 + peers.Count;
			}
		}

		public static void Disconnect()
		{
			listener?.Stop();
			listener = null;
			lock (peers)
			{
				peers.ForEach(p => p.Dispose());
				peers.Clear();
			}
			client?.Dispose();
			client = null;
			connecting = null;
			player = new NetworkPlayer(-1);
		}

		/// <summary>
		/// This stub ignores the group; Unity puts the buffered instantiation call in that group.
		/// </summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) =>
			InstantiateFor(player, prefab, position, rotation);

		internal static Object InstantiateFor(NetworkPlayer owner, Object prefab, Vector3 position, Quaternion rotation)
		{
			if (!isServer && !isClient)
			{
				Debug.LogError("Failed Network.Instantiate because we are not connected.");
				return null;
			}
			GameObject root = null;
			var copy = Scene.Clone(prefab, position, rotation, go =>
			{
				root = go;
				foreach (var view in go.GetComponentsInChildren(typeof(NetworkView))) ((NetworkView)view).owner = owner;
			});
			root.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo(), SendMessageOptions.DontRequireReceiver);
			return copy;
		}

		public static void Destroy(GameObject gameObject) => Object.Destroy(gameObject);

		public static void DestroyPlayerObjects(NetworkPlayer playerID)
		{
			foreach (var view in Object.FindObjectsOfType(typeof(NetworkView)).Cast<NetworkView>())
				if (view.owner == playerID) Object.Destroy(view.gameObject);
		}

		/// <summary>
		/// These five bodies are empty in this stub, and no buffered RPC is kept to remove; Unity
		/// removes the buffered RPCs of that player or group, turns sending on or off for a group,
		/// and sets the prefix used for network view IDs.
		/// </summary>
		public static void RemoveRPCs(NetworkPlayer playerID) { }
		public static void RemoveRPCs(NetworkPlayer playerID, int group) { }
		public static void RemoveRPCsInGroup(int group) { }
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetLevelPrefix(int prefix) { }
	}

	public static class MasterServer
	{
		static HostData[] hosts = new HostData[0];
		// The registered host's fields, and its line in the file with the player count.
		static string host, registered;
		static string File => StandIn.MasterServerFile;

		static List<string> Lines() => System.IO.File.Exists(File) ? System.IO.File.ReadAllLines(File).ToList() : new List<string>();

		static bool Alive(string line)
		{
			try { return !Process.GetProcessById(int.Parse(line.Split('\t')[0])).HasExited; }
			catch (ArgumentException) { return false; }
		}

		static void Write(List<string> lines) => System.IO.File.WriteAllLines(File, lines.Where(Alive));

		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			UnregisterHost();
			host = string.Join("\t", Environment.ProcessId, gameTypeName, gameName, comment, Network.serverPort, Network.playerLimit);
			Count(Network.Players());
		}

		/// <summary>Writes the registered host's line when its player count has changed.</summary>
		internal static void Count(int players)
		{
			if (host == null || registered == host + "\t" + players) return;
			var lines = Lines().Where(l => l != registered).ToList();
			registered = host + "\t" + players;
			lines.Add(registered);
			Write(lines);
		}

		public static void UnregisterHost()
		{
			if (registered == null) return;
			Write(Lines().Where(l => l != registered).ToList());
			host = registered = null;
		}

		public static void RequestHostList(string gameTypeName) =>
			hosts = Lines().Where(Alive).Select(l => l.Split('\t')).Where(f => f[1] == gameTypeName)
				.Select(f => new HostData { gameType = f[1], gameName = f[2], comment = f[3], port = int.Parse(f[4]), playerLimit = int.Parse(f[5]), connectedPlayers = int.Parse(f[6]), ip = new[] { "127.0.0.1" } })
				.ToArray();

		public static HostData[] PollHostList() => hosts;
		public static void ClearHostList() => hosts = new HostData[0];
	}
}
