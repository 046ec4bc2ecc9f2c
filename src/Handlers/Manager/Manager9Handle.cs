using System.Linq;

using Filter.Networking.Instances;
using Filter.Networking.Manager;

namespace Filter.Handlers.Manager
{
    class Manager9Handle
    {
        /// <summary>
        /// An Int16 announcement id. The world manager tells every game client, so only the first
        /// report of a kill starts the boss's countdown.
        /// </summary>
        [ManagerPacketHandler(Manager9TypeServer.BossDeath)]
        public static void HandleBossDeath(ManagerServer ServerSocket, Packet ServerPacket)
        {
            short AnnouncementID;
            if (!ServerPacket.ReadInt16(out AnnouncementID))
            {
                ServerSocket.Disconnect();
                return;
            }

            var Boss = Program.BossRespawns.Where(Respawn => Respawn.AnnouncementID == AnnouncementID).FirstOrDefault();
            if (Boss != null)
            {
                lock (Boss)
                {
                    if (!Boss.IsKilled)
                        Boss.StartTimer();
                }
            }
            ServerSocket.Client.SendPacket(ServerPacket);
        }
    }
}
