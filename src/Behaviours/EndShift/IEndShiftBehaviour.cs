/*
 * Contract for booking off a shift. The cancellation source and the location-check result are both
 * optional, and the call returns the HttpResult of the book-off request.
 */
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Models.Common;
using ValviRel.Mobile.Models.Response;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.AppState;
using ValviRel.Mobile.Services.MediaService;

namespace ValviRel.Mobile.Behaviours.EndShift;
public interface IEndShiftBehaviour
{
    Task<HttpResult<BookResponseSet>> EndShiftAsync(Appointment appointment, CancellationTokenSource cts = null, ConfirmLocationResult? confirmLocationResult = null);
}
