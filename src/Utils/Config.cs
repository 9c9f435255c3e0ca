/*
 * Holds the server address in a public static field that any code can reassign.
 */
namespace ParkingGate___Software_Operator.Utils
{
    class Config
    {
        public static string IP_SERVER = "192.168.16.141";
    }
}
