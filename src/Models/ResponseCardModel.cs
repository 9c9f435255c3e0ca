/*
 * Holds one parking record for a card: its ids, entry and exit timestamps, photos and status, all
 * as plain strings.
 */
namespace ParkingGate___Software_Operator.Models
{
    public class ResponseCardModel
    {
        public string IdParkir { get; set; }
        public string IdCard { get; set; }
        public string TimeStampMasuk { get; set; }
        public string TimeStampkeluar { get; set; }
        public string FotoMasuk { get; set; }
        public string FotoKeluar { get; set; }
        public string Status { get; set; }
    }
}
