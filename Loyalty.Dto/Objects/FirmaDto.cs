namespace Loyalty.Dto.Objects
{
    /// <summary>
    /// The company's settings the app shows.
    /// </summary>
    public class FirmaDto
    {
        public string BonusIsmi { get; set; }

        public string Hakkimizda { get; set; }
    }
}
