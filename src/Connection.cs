using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// TCP connection to the game server, opened on the first send.
/// Frame: [int32 BE length of the rest][int32 BE command id][protobuf body].
/// </summary>
public class Connection
{
    private TcpClient client;

    public void sendMsg<T>(T msg)
    {
        BaseCmd cmd = msg as BaseCmd;
        MemoryStream ms = new MemoryStream();
        ms.Write(new byte[8], 0, 8);
        if (cmd == null)
        {
            ProtoBuf.Serializer.Serialize(ms, msg);
        }
        byte[] frame = ms.ToArray();
        BinaryPrimitives.WriteInt32BigEndian(frame, frame.Length - 4);
        BinaryPrimitives.WriteInt32BigEndian(frame.AsSpan(4), cmd != null ? cmd.cmdId : int.Parse(msg.GetType().Name.Substring(5)));
        try
        {
            if (client == null)
            {
                string[] hp = ServerConfig.game_server.Split(':');
                client = new TcpClient(hp[0], int.Parse(hp[1]));
            }
            client.GetStream().Write(frame, 0, frame.Length);
        }
        catch (Exception e) when (e is SocketException || e is IOException)
        {
            // no server (offline play): the message is dropped, the next send connects again
            Debug.Log("sendMsg failed: " + e.Message);
            client = null;
        }
    }
}
