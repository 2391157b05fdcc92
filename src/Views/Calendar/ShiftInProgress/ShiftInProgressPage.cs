namespace ValviRel.Mobile.Views.Calendar.ShiftInProgress
{
    public partial class ShiftInProgressPage
    {
    }
}
