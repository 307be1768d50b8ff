// SendingResult: what the API answers about one registration; RaceFinishPage reads its RaceId.
namespace dalmedor.Services
{
    public class SendingResult
    {
        public int RaceId { get; set; }
    }
}
