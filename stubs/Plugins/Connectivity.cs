// Stand-in for the Xam.Plugin.Connectivity package (not served by any registry): the phone is
// online unless a test sets IsConnected to false.
namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connection Current { get; } = new Connection();
    }

    public class Connection
    {
        public bool IsConnected { get; set; } = true;
    }
}
