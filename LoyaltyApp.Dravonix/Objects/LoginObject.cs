/*
 * Holds the id, password and girisKodu values of a login as plain settable properties.
 */
namespace LoyaltyApp.Dravonix.Objects
{
    public class LoginObject
    {
        public string id { get; set; }
        public string password { get; set; }
        public string girisKodu { get; set; }
        public LoginObject()
        {

        }
    }
}
