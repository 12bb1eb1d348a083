/*
 * Plain string data for one promo: image and page URLs plus campaign and promo identifiers.
 * Native.ShowPromoTile sends ImageUrl to the promo tile.
 */
namespace MelreDor
{
    public class ServicePromoData
    {
        public string ImageUrl { get; set; }
        public string PageUrl { get; set; }
        public string CampaignId {get; set;}
        public string CampaignName {get; set;}
        public string PromoId {get; set;}
    }
}
