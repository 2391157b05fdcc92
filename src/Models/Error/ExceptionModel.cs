/*
 * Plain settable holder for an error flag, a short message, a longer description and a status
 * code.
 */
namespace ValviRel.Mobile.Models.Error;

public class ExceptionModel
{
    public bool ErrorFlag { get; set; }
    public string ErrorMessage { get; set; }
    public string ErrorMessageDescription { get; set; }
    public int StatusCode { get; set; }
}
