/*
 * Holds a single card identifier, as a string, for a card request.
 */
namespace ParkingGate___Software_Operator.Models
{
    public class RequestCardModel
    {
        public string CardId { get; set; }
    }
}
