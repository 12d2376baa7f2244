// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System.Threading.Tasks;

namespace UnityEngine
{
    // Sends nothing outside this machine: it ignores the address the code names and asks the
    // address of the stand-in's setting (CRICKET_PING_ADDRESS, loopback by default).
    // isDone becomes true when a reply comes back, at the soonest in the frame after the one that
    // made the ping, as the engine's ping is never done at once; on failure it stays false.
    public sealed class Ping
    {
        private volatile bool _isDone;
        private volatile int _time = -1;
        private readonly int _frame = Time.frameCount;

        public Ping(string address)
        {
            ip = StandInSettings.PingAddress;
            string target = ip;
            Task.Run(async () =>
            {
                try
                {
                    using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                    {
                        System.Net.NetworkInformation.PingReply reply = await ping.SendPingAsync(target, 5000);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
                        {
                            _time = (int)reply.RoundtripTime;
                            _isDone = true;
                        }
                    }
                }
                catch (System.Exception)
                {
                    // No reply: isDone stays false, as when a real ping gets no answer.
                }
            });
        }

        public bool isDone { get { return _isDone && Time.frameCount > _frame; } }
        public int time { get { return _time; } }
        public string ip { get; private set; }

        public void DestroyPing() { }
    }
}
