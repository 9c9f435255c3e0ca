/*
 * Holds a user's id, username, HakAkses, name, phone number and status, each as a plain string.
 */
namespace ParkingGate___Software_Operator.Models
{
    public class ResponseLoginModel
    {
        public string IdUser { get; set; }
        public string Username { get; set; }
        public string HakAkses { get; set; }
        public string Nama { get; set; }
        public string NoTelp { get; set; }
        public string Status { get; set; }
    }
}
