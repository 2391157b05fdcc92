/*
 * Employee summary response whose summaries are nested in an EmployeeSummaryResult element.
 */
using System.Xml.Serialization;

namespace ValviRel.Mobile.Models.Response;

[XmlRoot(ElementName = "ResultSet")]
public class SummaryResponseSet : BaseResponseSet
{
    public Result EmployeeSummaryResult { get; set; }

    public class Result
    {
        public Common.Summary[] EmployeeSummary { get; set; }
    }
}
