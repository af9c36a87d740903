// Stand-in for SQL Server: the TCP listener and one TDS session per client connection
// (prelogin without TLS, login7, SQL batches, RPC sp_executesql, attention).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
	/// <summary>
	/// Stand-in for SQL Server: accepts TDS connections on 127.0.0.1 and hands each to a session.
	/// </summary>
	public class TdsServer
	{
		private readonly TcpListener listener;
		private readonly string databaseFile;
		private readonly string user;
		private readonly string password;

		/// <summary>
		/// Takes only the login given (by default the README's sa/standin).
		/// </summary>
		public TdsServer(int port, string databaseFile, string user = "sa", string password = "standin")
		{
			this.databaseFile = databaseFile;
			this.user = user;
			this.password = password;
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public void Start()
		{
			listener.Start();
			Thread thread = new Thread(acceptLoop);
			thread.IsBackground = true;
			thread.Start();
		}

		private void acceptLoop()
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				client.NoDelay = true;
				Thread thread = new Thread(() => new TdsSession(client, databaseFile, user, password).Run());
				thread.IsBackground = true;
				thread.Start();
			}
		}
	}

	/// <summary>
	/// Stand-in for SQL Server: one client connection. Reads whole TDS messages and answers them.
	/// </summary>
	internal class TdsSession
	{
		private const byte PacketSqlBatch = 0x01;
		private const byte PacketRpc = 0x03;
		private const byte PacketReply = 0x04;
		private const byte PacketAttention = 0x06;
		private const byte PacketLogin7 = 0x10;
		private const byte PacketPrelogin = 0x12;
		private const int ReplyPacketSize = 4096;

		private readonly TcpClient client;
		private readonly NetworkStream stream;
		private readonly string databaseFile;
		private readonly string user;
		private readonly string password;
		private SqliteBackend backend;

		public TdsSession(TcpClient client, string databaseFile, string user, string password)
		{
			this.client = client;
			this.stream = client.GetStream();
			this.databaseFile = databaseFile;
			this.user = user;
			this.password = password;
		}

		public void Run()
		{
			try
			{
				byte type;
				byte[] message;
				while (readMessage(out type, out message))
				{
					TokenWriter reply = new TokenWriter();
					switch (type)
					{
						case PacketPrelogin:
							writePrelogin(reply);
							break;
						case PacketLogin7:
							// Only the user name and password are checked and the requested
							// database is ignored, whereas SQL Server refuses a login to a
							// database it cannot open.
							string loginUser = loginField(message, 40, false);
							if (loginUser != user || loginField(message, 44, true) != password)
							{
								reply.WriteError(18456, "Login failed for user '" + loginUser + "'.", 14);
								reply.WriteDone(TokenWriter.DoneError, 0, 0);
								break;
							}
							backend = new SqliteBackend(databaseFile);
							writeLoginAck(reply);
							break;
						case PacketSqlBatch:
							backend.ExecuteBatch(Encoding.Unicode.GetString(message, skipAllHeaders(message), message.Length - skipAllHeaders(message)), reply);
							break;
						case PacketRpc:
							new RpcRequest(message, skipAllHeaders(message)).Execute(backend, reply);
							break;
						case PacketAttention:
							reply.WriteDone(TokenWriter.DoneAttention, 0, 0);
							break;
						default:
							reply.WriteError(50000, "The SQL Server stand-in does not take TDS message type " + type, 20);
							reply.WriteDone(TokenWriter.DoneError, 0, 0);
							break;
					}
					sendMessage(reply.ToArray());
				}
			}
			catch (IOException)
			{
			}
			catch (SocketException)
			{
			}
			catch (Exception exc)
			{
				Console.Error.WriteLine(exc);
			}
			finally
			{
				if (backend != null)
				{
					backend.Dispose();
				}
				client.Close();
			}
		}

		/// <summary>
		/// SQL batch and RPC messages begin with ALL_HEADERS: a total length that counts itself.
		/// </summary>
		private static int skipAllHeaders(byte[] message)
		{
			return message.Length >= 4 ? BitConverter.ToInt32(message, 0) : 0;
		}

		private bool readMessage(out byte type, out byte[] message)
		{
			MemoryStream data = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			message = null;
			while (true)
			{
				if (!readExactly(header, 8))
				{
					return false;
				}
				type = header[0];
				int length = (header[2] << 8) | header[3];
				byte[] body = new byte[length - 8];
				if (!readExactly(body, body.Length))
				{
					return false;
				}
				data.Write(body, 0, body.Length);
				if ((header[1] & 0x01) != 0)
				{
					message = data.ToArray();
					return true;
				}
			}
		}

		private bool readExactly(byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0)
				{
					return false;
				}
				read += n;
			}
			return true;
		}

		private void sendMessage(byte[] payload)
		{
			int offset = 0;
			byte packetId = 1;
			do
			{
				int chunk = Math.Min(ReplyPacketSize - 8, payload.Length - offset);
				bool last = offset + chunk >= payload.Length;
				byte[] packet = new byte[chunk + 8];
				packet[0] = PacketReply;
				packet[1] = (byte)(last ? 0x01 : 0x00);
				packet[2] = (byte)(packet.Length >> 8);
				packet[3] = (byte)packet.Length;
				packet[6] = packetId++;
				Buffer.BlockCopy(payload, offset, packet, 8, chunk);
				stream.Write(packet, 0, packet.Length);
				offset += chunk;
			}
			while (offset < payload.Length);
		}

		/// <summary>
		/// Answers VERSION, ENCRYPTION = not supported (so the client uses no TLS at all),
		/// INSTOPT = matched, THREADID and MARS = off.
		/// </summary>
		private static void writePrelogin(TokenWriter reply)
		{
			byte[][] options = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[0], new byte[] { 0x00 } };
			int offset = options.Length * 5 + 1;
			for (int i = 0; i < options.Length; i++)
			{
				reply.WriteByte((byte)i);
				reply.WriteUInt16BigEndian(offset);
				reply.WriteUInt16BigEndian(options[i].Length);
				offset += options[i].Length;
			}
			reply.WriteByte(0xFF);
			foreach (byte[] option in options)
			{
				reply.WriteBytes(option);
			}
		}

		/// <summary>
		/// A LOGIN7 string whose offset and length (in characters) stand at the given place; a
		/// password's bytes have their halves swapped and are XORed with 0xA5.
		/// </summary>
		private static string loginField(byte[] login, int at, bool password)
		{
			byte[] chars = new byte[BitConverter.ToUInt16(login, at + 2) * 2];
			Buffer.BlockCopy(login, BitConverter.ToUInt16(login, at), chars, 0, chars.Length);
			for (int i = 0; password && i < chars.Length; i++)
			{
				int b = chars[i] ^ 0xA5;
				chars[i] = (byte)((b << 4) | (b >> 4));
			}
			return Encoding.Unicode.GetString(chars);
		}

		/// <summary>
		/// After a login the server takes. Answers database, collation and packet size changes,
		/// LOGINACK for TDS 7.4 and DONE.
		/// </summary>
		private static void writeLoginAck(TokenWriter reply)
		{
			// The database is always reported as master, not the one the login asked for as SQL
			// Server would.
			reply.WriteEnvChange(1, "master", "master");
			reply.WriteEnvChangeBytes(7, TokenWriter.Collation, new byte[0]);
			reply.WriteEnvChange(4, ReplyPacketSize.ToString(), ReplyPacketSize.ToString());
			string progName = "SqlServerStandIn";
			reply.WriteByte(0xAD);
			reply.WriteUInt16(1 + 4 + 1 + progName.Length * 2 + 4);
			reply.WriteByte(0x01);
			reply.WriteBytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
			reply.WriteBVarChar(progName);
			reply.WriteBytes(new byte[] { 11, 0, 0, 0 });
			reply.WriteDone(TokenWriter.DoneFinal, 0, 0);
		}
	}
}
