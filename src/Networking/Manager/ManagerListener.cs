using System.Net;
using System.Net.Sockets;

using Filter.Networking.Instances;

namespace Filter.Networking.Manager
{
    internal class ManagerListener : Listener
    {
        /// <summary>
        /// Listens for game clients and starts accepting as soon as it is constructed.
        /// </summary>
        public ManagerListener(int Port) : base(2, Port)
        {
            this.Accept();
        }

        public override void NewSocket(Socket AcceptedSocket, IPEndPoint AcceptedEndPoint)
        {
            new ManagerClient(AcceptedSocket, AcceptedEndPoint);
        }
    }
}
