using System.Collections.Generic;

/// <summary>
/// Keeps one connection per server id; id 1 is the game server (ServerConfig.game_server).
/// </summary>
public class ConnectionManager
{
    static private ConnectionManager _instance;

    static public ConnectionManager getInstace()
    {
        if (_instance == null)
        {
            _instance = new ConnectionManager();
        }
        return _instance;
    }

    private Dictionary<int, Connection> connections = new Dictionary<int, Connection>();

    public Connection getConnection(int id)
    {
        Connection c;
        if (!connections.TryGetValue(id, out c))
        {
            c = new Connection();
            connections[id] = c;
        }
        return c;
    }
}
