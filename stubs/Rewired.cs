// Stand-in for the Rewired input plug-in, which can't be had here: its players answer
// GetButton(action) from the actions that the host (the example, or a test) says are held.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public static readonly Players players = new Players();
    }

    public class Players
    {
        private readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

        public Player GetPlayer(int playerId)
        {
            if (!byId.ContainsKey(playerId))
            {
                byId[playerId] = new Player();
            }
            return byId[playerId];
        }
    }

    public class Player
    {
        private readonly HashSet<string> held = new HashSet<string>();

        public bool GetButton(string actionName)
        {
            return held.Contains(actionName);
        }

        // The host's part: from now on, exactly these actions are held.
        public void Hold(params string[] actionNames)
        {
            held.Clear();
            held.UnionWith(actionNames);
        }
    }
}
