/*
 * Carries the username and password of a login request as plain strings.
 */
namespace ParkingGate___Software_Operator.Models
{
    public class RequestLoginModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
