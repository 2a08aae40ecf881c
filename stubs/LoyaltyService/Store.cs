// Stand-in for the loyalty service the app talks to (the real one can't be had here): the company's data
// in memory, seeded from seed.json, and the rules every path the app posts to applies to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Loyalty.Dto.Enums;
using Loyalty.Dto.Helpers;
using Loyalty.Dto.Integration;
using Loyalty.Dto.Objects;
using Newtonsoft.Json;

namespace LoyaltyService
{
    public class Firma : FirmaDto
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public double BonusOrani { get; set; }
    }

    public class Kampanya : KampanyaDto
    {
        public int BitisGun { get; set; }
        public int KartAdeti { get; set; }
    }

    public class Harcama : HarcamaDto
    {
        public int MusteriId { get; set; }
    }

    public class Kart : HediyeKartlariDto
    {
        public int MusteriId { get; set; }
    }

    public class Hediye
    {
        public int MusteriId { get; set; }
        public int KampanyaId { get; set; }
    }

    public class Fis
    {
        public string Barkod { get; set; }
        public int SubeId { get; set; }
        public string AdisyonNo { get; set; }
        public double ToplamTutar { get; set; }
        public int? MusteriId { get; set; }
    }

    public class Store
    {
        /// <summary>How long the service waits before it answers, in ms.</summary>
        public int Gecikme;
        public Firma Firma { get; set; }
        public List<string> SliderUrl { get; set; }
        public List<string> MenuUrl { get; set; }
        public List<SubeDto> Subeler { get; set; }
        public List<Kampanya> Kampanyalar { get; set; }
        public List<MusteriDto> Musteriler { get; set; }
        public List<Harcama> Harcamalar { get; set; }
        public List<Kart> Kartlar { get; set; }
        public List<Hediye> Hediyeler { get; set; }
        public List<Fis> Fisler { get; set; }

        readonly Random random = new Random();

        public static Store Load(string path)
        {
            var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
            foreach (var k in store.Kampanyalar)
                k.BitisTarihi = new LdateTime(DateTime.Now.Date.AddDays(k.BitisGun).AddHours(23).AddMinutes(59));
            foreach (var h in store.Harcamalar)
                h.SubeAdi = store.Subeler.First(s => s.Id == h.SubeId).Adi;
            return store;
        }

        MusteriDto Musteri(int id) => Musteriler.FirstOrDefault(m => m.Id == id);

        public SmsSonuc SmsGonder(MusteriTelefonIstek istek)
        {
            var musteri = Musteriler.FirstOrDefault(m => m.Telefon == istek.telefonNumarasi);
            if (musteri == null)
            {
                musteri = new MusteriDto { Id = Musteriler.Max(m => m.Id) + 1, FirmaId = Firma.Id, Telefon = istek.telefonNumarasi };
                Musteriler.Add(musteri);
            }
            musteri.Sifre = random.Next(0, 10000).ToString("D4");
            if (istek.girisKodu != null) musteri.GirisKodu = istek.girisKodu;
            if (istek.bildirimId != null) musteri.BildirimId = istek.bildirimId;
            Console.WriteLine("[sms] " + musteri.Telefon + ": doğrulama kodunuz " + musteri.Sifre);
            return new SmsSonuc { musteriDto = new MusteriDto { Id = musteri.Id } };
        }

        /// <summary>
        /// A phone signs in with the SMS code, which is its password: no customer with that phone and
        /// code is KullaniciBulunamadi. A mail that is known but given a wrong password is KullaniciGirisHata.
        /// </summary>
        public MusteriGirisSonuc GirisKontrol(MusteriGirisIstek istek)
        {
            var musteri = Musteriler.FirstOrDefault(m => m.Telefon == istek.MailYadaTelefon && m.Sifre == istek.Sifre)
                ?? Musteriler.FirstOrDefault(m => !string.IsNullOrWhiteSpace(m.Mail) && m.Mail == istek.MailYadaTelefon);
            if (musteri == null)
                return new MusteriGirisSonuc { Sonuc = ServisSonuc.KullaniciBulunamadi };
            if (musteri.Sifre != istek.Sifre)
                return new MusteriGirisSonuc { Sonuc = ServisSonuc.KullaniciGirisHata };
            if (!string.IsNullOrEmpty(istek.BildirimId)) musteri.BildirimId = istek.BildirimId;
            var sonuc = new MusteriGirisSonuc { FirmaId = Firma.Id, FirmaIsmi = Firma.Adi, BonusIsmi = Firma.BonusIsmi, FirmaTest = false };
            if (!musteri.UyelikOnay)
            {
                sonuc.Sonuc = ServisSonuc.YeniKullanici;
                return sonuc;
            }
            sonuc.Sonuc = ServisSonuc.Basarili;
            sonuc.Musteri = musteri;
            return sonuc;
        }

        /// <summary>
        /// Saves the customer's details, which need a name and a surname. The first registration approves
        /// the membership and gives the first-membership gift when a campaign offers one.
        /// </summary>
        public MusteriSonuc MusteriGuncelle(MusteriKayitIstek istek)
        {
            var yeni = istek.musteriDto;
            var musteri = yeni == null ? null : Musteri(yeni.Id);
            if (musteri == null)
                return new MusteriSonuc { Sonuc = ServisSonuc.KullaniciBulunamadi };
            if (string.IsNullOrWhiteSpace(yeni.Adi) || string.IsNullOrWhiteSpace(yeni.Soyadi))
                return new MusteriSonuc { Sonuc = ServisSonuc.Hata };
            musteri.Adi = yeni.Adi;
            musteri.Soyadi = yeni.Soyadi;
            musteri.Mail = yeni.Mail;
            musteri.Cinsiyet = yeni.Cinsiyet;
            musteri.DogumTarihi = yeni.DogumTarihi;
            musteri.MobilBildirim = yeni.MobilBildirim;
            musteri.SmsBildirim = yeni.SmsBildirim;
            if (yeni.GirisKodu != null) musteri.GirisKodu = yeni.GirisKodu;
            if (yeni.BildirimId != null) musteri.BildirimId = yeni.BildirimId;
            var sonuc = new MusteriSonuc { Sonuc = ServisSonuc.Basarili, FirmaDto = FirmaGetir() };
            if (yeni.ilkGuncelleme && !musteri.UyelikOnay)
            {
                musteri.KhkkOnay = musteri.UyelikOnay = true;
                var hediye = Kampanyalar.FirstOrDefault(k => k.KampanyaTipi == KampanyaTipi.IlkUyelikHediyesi);
                if (hediye != null)
                {
                    Hediyeler.Add(new Hediye { MusteriId = musteri.Id, KampanyaId = hediye.Id });
                    sonuc.Sonuc = ServisSonuc.HediyeKazanarakGiris;
                    sonuc.StrIlkUyelik = hediye.Aciklama;
                }
            }
            return sonuc;
        }

        public MusteriDto MusteriGetir(MusteriIdIstek istek) => Musteri(istek.musteriId);

        public MusteriGirisSonuc SifreGuncelle(MusteriSifreGuncelleIstek istek)
        {
            var musteri = Musteri(istek.Id);
            if (musteri == null || string.IsNullOrEmpty(istek.Sifre))
                return new MusteriGirisSonuc { Sonuc = ServisSonuc.Hata };
            musteri.Sifre = istek.Sifre;
            return new MusteriGirisSonuc { Sonuc = ServisSonuc.Basarili, Musteri = musteri };
        }

        public FirmaDto FirmaGetir() => new FirmaDto { BonusIsmi = Firma.BonusIsmi, Hakkimizda = Firma.Hakkimizda };

        public ToplamBilgileriSonuc CuzdanBilgileri(int musteriId)
        {
            var harcamalar = Harcamalar.Where(h => h.MusteriId == musteriId).ToList();
            var sonuc = new ToplamBilgileriSonuc
            {
                ToplamHarcama = harcamalar.Sum(h => h.ToplamTutar),
                ToplamKazanilanBonus = harcamalar.Sum(h => h.KazanilanBonus),
                ToplamKullanilanBonus = harcamalar.Sum(h => h.KullanilanBonus)
            };
            sonuc.KullanılabilirBonus = sonuc.ToplamKazanilanBonus - sonuc.ToplamKullanilanBonus;
            return sonuc;
        }

        public KampanyaListeleSonuc KampanyaListele(KampanyaListeleIstek istek)
        {
            var bonus = CuzdanBilgileri(istek.MusteriId).KullanılabilirBonus;
            foreach (var k in Kampanyalar)
                k.ToplamBonus = bonus;
            return new KampanyaListeleSonuc
            {
                Kampanyalar = Kampanyalar.Cast<KampanyaDto>().ToList(),
                SliderUrl = string.Join("#", SliderUrl),
                MenuUrl = string.Join("#", MenuUrl)
            };
        }

        public KampanyaListeleSonuc KampanyaGetir(MusIdveKamIdIstek istek)
        {
            return new KampanyaListeleSonuc { Kampanyalar = Kampanyalar.Where(k => k.Id == istek.kampanyaId).Cast<KampanyaDto>().ToList() };
        }

        public KampanyaKampanyaDetaySonuc IlkUyelikListele()
        {
            var kampanya = Kampanyalar.FirstOrDefault(k => k.KampanyaTipi == KampanyaTipi.IlkUyelikHediyesi);
            return new KampanyaKampanyaDetaySonuc { Kampanya = kampanya, KampanyaDetay = kampanya?.KampanyaDetayIcerik };
        }

        public HediyeKartSonuc KartEkle(MusIdveKamIdIstek istek)
        {
            var kampanya = Kampanyalar.FirstOrDefault(k => k.Id == istek.kampanyaId && k.KampanyaTipi == KampanyaTipi.Kart);
            if (kampanya == null || Musteri(istek.musteriId) == null)
                return new HediyeKartSonuc { servisSonuc = ServisSonuc.Hata };
            if (Kartlar.Any(k => k.MusteriId == istek.musteriId && k.KampanyaId == kampanya.Id))
                return new HediyeKartSonuc { servisSonuc = ServisSonuc.OlaganKayit };
            Kartlar.Add(new Kart { Id = Kartlar.Select(k => k.Id).DefaultIfEmpty().Max() + 1, MusteriId = istek.musteriId, KampanyaId = kampanya.Id, Aciklama = kampanya.Adi, KartAdeti = kampanya.KartAdeti });
            return new HediyeKartSonuc { servisSonuc = ServisSonuc.Basarili };
        }

        public List<HediyeKartlariDto> KartGetir(int musteriId) => Kartlar.Where(k => k.MusteriId == musteriId).Cast<HediyeKartlariDto>().ToList();

        /// <summary>
        /// A full card becomes a gift of its campaign and starts over.
        /// </summary>
        public ServisSonuc KartKazanim(HediyeKartKazanimIstek istek)
        {
            var kart = Kartlar.FirstOrDefault(k => k.Id == istek.hediyeKartId && k.MusteriId == istek.musteriId && k.KampanyaId == istek.kampanyaId);
            if (kart == null || kart.Adet < kart.KartAdeti)
                return ServisSonuc.Hata;
            kart.Adet -= kart.KartAdeti;
            Hediyeler.Add(new Hediye { MusteriId = kart.MusteriId, KampanyaId = kart.KampanyaId });
            return ServisSonuc.Basarili;
        }

        public List<HediyeListeleSonuc> HediyeListele(int musteriId)
        {
            return Hediyeler.Where(h => h.MusteriId == musteriId)
                .Select(h => new HediyeListeleSonuc { KampanyaDto = Kampanyalar.First(k => k.Id == h.KampanyaId) }).ToList();
        }

        public HarcamaSonuc HarcamaGetir(int musteriId, int? subeId)
        {
            return new HarcamaSonuc
            {
                Harcama = Harcamalar.Where(h => h.MusteriId == musteriId && (subeId == null || h.SubeId == subeId))
                    .OrderByDescending(h => h.Tarih).Cast<HarcamaDto>().ToList()
            };
        }

        public HarcamaSonuc HarcamaGrup(int musteriId)
        {
            return new HarcamaSonuc
            {
                Harcama = Harcamalar.Where(h => h.MusteriId == musteriId).GroupBy(h => h.SubeId).Select(g => new HarcamaDto
                {
                    Id = g.Key,
                    SubeId = g.Key,
                    SubeAdi = g.First().SubeAdi,
                    Tarih = g.Max(h => h.Tarih),
                    ToplamTutar = g.Sum(h => h.ToplamTutar),
                    KazanilanBonus = g.Sum(h => h.KazanilanBonus),
                    KullanilanBonus = g.Sum(h => h.KullanilanBonus)
                }).ToList()
            };
        }

        public BarkodSonuc BarkodGetir(int musteriId)
        {
            if (Musteri(musteriId) == null)
                return new BarkodSonuc();
            return new BarkodSonuc { barkod = musteriId.ToString("D3") + random.Next(0, 10000000).ToString("D7") };
        }

        /// <summary>
        /// A receipt's QR code claims that purchase for the customer once: the purchase is added, bonus is
        /// earned at the company's rate and each of the customer's cards gets a stamp.
        /// </summary>
        public BarkodOkuSonuc BarkodOku(BarkodOkuIstek istek)
        {
            var fis = Fisler.FirstOrDefault(f => f.Barkod == istek.Barkod);
            if (fis == null || Musteri(istek.MusteriId) == null)
                return new BarkodOkuSonuc { ServisSonuc = ServiceResult.Error, ResultMessage = "Geçersiz QR kod." };
            if (fis.MusteriId != null)
                return new BarkodOkuSonuc { ServisSonuc = ServiceResult.Error, ResultMessage = "Bu QR kod daha önce kullanılmış." };
            fis.MusteriId = istek.MusteriId;
            var bonus = Math.Round(fis.ToplamTutar * Firma.BonusOrani, 2);
            Harcamalar.Add(new Harcama
            {
                Id = Harcamalar.Select(h => h.Id).DefaultIfEmpty().Max() + 1,
                MusteriId = istek.MusteriId,
                SubeId = fis.SubeId,
                SubeAdi = Subeler.First(s => s.Id == fis.SubeId).Adi,
                AdisyonNo = fis.AdisyonNo,
                Tarih = DateTime.Now,
                ToplamTutar = fis.ToplamTutar,
                KazanilanBonus = bonus
            });
            var kartlar = Kartlar.Where(k => k.MusteriId == istek.MusteriId).ToList();
            foreach (var kart in kartlar)
                kart.Adet = Math.Min(kart.Adet + 1, kart.KartAdeti);
            var mesaj = fis.ToplamTutar + "₺ harcamanız kaydedildi, " + bonus + " " + Firma.BonusIsmi + " kazandınız.";
            if (kartlar.Count > 0)
                mesaj += " Kartlarınıza bir damga eklendi.";
            return new BarkodOkuSonuc { ServisSonuc = ServiceResult.Success, ResultMessage = mesaj };
        }
    }
}
