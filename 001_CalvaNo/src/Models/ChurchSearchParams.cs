/*
 * Carries a church search request: the member's MG, a search type, a ZIP code, latitude and
 * longitude, and a radius in whole miles.
 */
namespace CalvaNo.Models
{
    public class ChurchSearchParams
    {
        public string MG { get; set; }
        public string SearchType { get; set; }
        public string ZIPCode { get; set; }
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }
        public int Miles { get; set; }
    }
}
