/*
 * Plain data for a site: codes, name, postal address, area manager contact details, optional
 * coordinates with a radius, and a control room number. Appointment reads the name, address lines,
 * post code and control room number.
 */
namespace ValviRel.Mobile.Models.Common
{
    public class SiteInfo
    {
        public long SiteCode { get; set; }
        public string WBSNumber { get; set; }
        public string SiteName { get; set; }
        public string Premise { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string PostCode { get; set; }
        public string OpAreaManagerName { get; set; }
        public string OpAreaManagerEmail { get; set; }
        public string OpAreaManagerPhone { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public double? LatLongRadius { get; set; }
        public string ControlRoomNumber { get; set; }
    }
}
