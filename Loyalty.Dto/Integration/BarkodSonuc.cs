namespace Loyalty.Dto.Integration
{
    public class BarkodSonuc
    {
        public string barkod { get; set; }
    }
}
