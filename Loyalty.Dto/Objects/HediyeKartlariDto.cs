namespace Loyalty.Dto.Objects
{
    /// <summary>
    /// A customer's card in a gift-card campaign: Adet stamps of KartAdeti.
    /// </summary>
    public class HediyeKartlariDto
    {
        public int Id { get; set; }

        public int KampanyaId { get; set; }

        public string Aciklama { get; set; }

        public int Adet { get; set; }

        public int KartAdeti { get; set; }
    }
}
