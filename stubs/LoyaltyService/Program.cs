// Stand-in for the loyalty service the app talks to: a local web program on 127.0.0.1 that answers every
// path the app posts to, with the Loyalty.Dto types as Newtonsoft.Json writes them (enums as numbers).
// Start: dotnet run --project stubs/LoyaltyService -- PORT   (default 5080)
using System;
using System.IO;
using System.Threading.Tasks;
using Loyalty.Dto.Integration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LoyaltyService
{
    public static class LoyaltyServer
    {
        /// <summary>The state of the service started last; where a user would read the SMS, a test reads it.</summary>
        public static Store Store { get; private set; }

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : "5080").WaitForShutdown();
        }

        public static WebApplication Start(string port)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            var app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + port);
            var store = Store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));

            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "img")), RequestPath = "/img" });
            // Every answer but the images waits Gecikme ms: a slow network, for the tests.
            app.Use(async (context, next) => { await Task.Delay(store.Gecikme); await next(); });
            app.MapGet("/", () => "OK");

            void Post<T>(string path, Func<T, object> kural) => app.MapPost(path, async (HttpContext context) =>
            {
                var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
                // Every request names the company; one for another company is refused.
                var json = JObject.Parse(body);
                var skb = json["skb"] ?? json["ServisKullaniciBilgileri"] ?? json;
                if ((int?)skb["FirmaBilgi"] != store.Firma.Id)
                {
                    context.Response.StatusCode = StatusCodes.Status403Forbidden;
                    return;
                }
                object sonuc;
                lock (store)
                    sonuc = kural(JsonConvert.DeserializeObject<T>(body));
                context.Response.ContentType = "application/json; charset=utf-8";
                await context.Response.WriteAsync(JsonConvert.SerializeObject(sonuc));
            });

            Post<MusteriTelefonIstek>("/SmsGonder", store.SmsGonder);
            Post<MusteriGirisIstek>("/Musteri/GirisKontrol", store.GirisKontrol);
            Post<MusteriKayitIstek>("/MusteriGuncelle", store.MusteriGuncelle);
            Post<MusteriIdIstek>("/MusteriGetir", store.MusteriGetir);
            Post<MusteriSifreGuncelleIstek>("/MusteriSifreGuncelle", store.SifreGuncelle);
            Post<ServisKullaniciBilgileri>("/Firma", i => store.FirmaGetir());
            Post<KampanyaListeleIstek>("/Kampanya/Listele", store.KampanyaListele);
            Post<MusIdveKamIdIstek>("/Kampanya/Getir", store.KampanyaGetir);
            Post<ServisKullaniciBilgileri>("/Kampanya/IlkUyelikListele", i => store.IlkUyelikListele());
            Post<MusIdveKamIdIstek>("/HediyeKart/Ekle", store.KartEkle);
            Post<MusteriIdIstek>("/HediyeKart/Getir", i => store.KartGetir(i.musteriId));
            Post<HediyeKartKazanimIstek>("/HediyeKart/Kazanim", i => store.KartKazanim(i));
            Post<MusteriIdIstek>("/Hediye/Listele", i => store.HediyeListele(i.musteriId));
            Post<ServisKullaniciBilgileri>("/Sube/Getir", i => new SubeSonuc { SubeDto = store.Subeler });
            Post<HarcamaIstek>("/Harcama/Getir", i => store.HarcamaGetir(i.musteriId, null));
            Post<HarcamaIstek>("/Harcama/SubeGetir", i => store.HarcamaGetir(i.musteriId, i.subeId));
            Post<MusteriIdIstek>("/HarcamaGrup/Getir", i => store.HarcamaGrup(i.musteriId));
            Post<MusteriIdIstek>("/CuzdanBilgileri", i => store.CuzdanBilgileri(i.musteriId));
            Post<BarkodIstek>("/Barkod/Getir", i => store.BarkodGetir(i.musteriId));
            Post<BarkodOkuIstek>("/BarkodOku", store.BarkodOku);

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }
    }
}
