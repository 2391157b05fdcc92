/*
 * Runs a feedback modal in which the user picks one of three scores, may type a comment, and then
 * submits or closes. Shell navigation passes a NavData whose titles fill the bound properties and
 * whose optional upload delegate decides the submit path. Every exit sends a FeedBackMessages
 * through WeakReferenceMessenger and pops the page. Submitting without a delegate sends the result
 * at once, while with a delegate the result is sent only after a successful upload. Closing, or
 * the view disappearing first, sends an empty result, and _returnedFeedback stops a second message
 * once one has been sent.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using ValviRel.Mobile.Extensions;
using ValviRel.Mobile.Helpers;
using ValviRel.Mobile.Resources;
using ValviRel.Mobile.Services;
using ValviRel.Mobile.Services.Alerts;
using ValviRel.Mobile.Services.APIService;
using ValviRel.Mobile.Services.Messages;
using ValviRel.Mobile.ViewModels.Base;

namespace ValviRel.Mobile.ViewModels;

public class FeedbackModalViewModel : BaseViewModel, IQueryAttributable
{
    /// <summary>
    /// The query must hold the key "NavDatas": a missing key makes the indexer throw, and a value
    /// of another type becomes null, which then fails in Prepare on parameter.Request.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        var navData = query["NavDatas"] as NavData;

        OnPropertyChanged("NavData");

        Prepare(navData);
    }
    /// <summary>
    /// Being a struct, new FeedbackResult() has Score None and a null Comment; the close and
    /// disappear paths send exactly that empty value.
    /// </summary>
    public struct FeedbackResult
    {
        public FeedbackScore Score { get; set; }
        public string Comment { get; set; }
    }

    public class NavData
    {
        public FeedbackRequest Request { get; set; }
        public Func<FeedbackResult, Task<HttpResult>> UploadToAPI { get; set; }
    }

    public class FeedbackRequest
    {
        public string Screen1Title { get; set; }
        public string Screen2Title { get; set; }
        public string Screen2SubTitle { get; set; }
    }

    public enum FeedbackScore
    {
        None = 0,
        Sad = 1,
        Neutral = 2,
        Happy = 3
    }

    #region Public properties        
    /// <summary>
    /// Each image shows its selected file only while its own score is current, so at most one of
    /// the three is selected and with None all three are plain.
    /// </summary>
    public string Feedback1Image => _feedbackScore == FeedbackScore.Sad ? "feedback1selected.png" : "feedback1.png";
    public string Feedback2Image => _feedbackScore == FeedbackScore.Neutral ? "feedback2selected.png" : "feedback2.png";
    public string Feedback3Image => _feedbackScore == FeedbackScore.Happy ? "feedback3selected.png" : "feedback3.png";

    public string Comment { get => _comment; set => SetProperty(ref _comment, value); }
    public string Screen1Title { get => _screen1Title; set => SetProperty(ref _screen1Title, value); }
    public string Screen2Title { get => _screen2Title; set => SetProperty(ref _screen2Title, value); }
    public string Screen2SubTitle { get => _screen2SubTitle; set => SetProperty(ref _screen2SubTitle, value); }
    #endregion

    #region Commands
    public ICommand PickSadCommand { get; set; }
    public ICommand PickNeutralCommand { get; set; }
    public ICommand PickHappyCommand { get; set; }
    public ICommand SubmitCommand { get; set; }
    public ICommand CloseCommand { get; set; }
    #endregion

    #region Constructor
    public FeedbackModalViewModel(IAPIService apiService, IAlertService alertService, TaskCompletionSource<FeedbackResult> tcs)
    {
        _apiService = apiService;
        _alertService = alertService;
        // Each command wraps a parameterless method, so the view binds without command parameters.
        PickSadCommand = new Command(PickSad);
        PickNeutralCommand = new Command(PickNeutral);
        PickHappyCommand = new Command(PickHappy);
        SubmitCommand = new Command(Submit);
        CloseCommand = new Command(CloseFunction);
    }
    #endregion

    /// <summary>
    /// This async void wrapper lets the Command start the task-returning overload. isClosing false
    /// means the user's picked score and comment are sent.
    /// </summary>
    public async void Submit()
    {
        await Submit(isClosing: false);
    }

    /// <summary>
    /// Closing sends an empty result, discarding any picked score or typed comment.
    /// </summary>
    public async void CloseFunction()
    {
        await Submit(isClosing: true);
    }

    public void PickSad()
    {
        PickScore(FeedbackScore.Sad);
    }

    public void PickNeutral()
    {
        PickScore(FeedbackScore.Neutral);
    }

    public void PickHappy()
    {
        PickScore(FeedbackScore.Happy);
    }

    /// <summary>
    /// A null UploadToAPI makes Submit send the result straight to listeners without any API call.
    /// </summary>
    public void Prepare(NavData parameter)
    {
        Screen1Title = parameter.Request.Screen1Title;
        Screen2Title = parameter.Request.Screen2Title;
        Screen2SubTitle = parameter.Request.Screen2SubTitle;

        _uploadFeedback = parameter.UploadToAPI;
    }

    /// <summary>
    /// Notifies both before and after the change, so the old image turns unselected and the new one
    /// selected. Example: going from Sad to Happy raises Feedback1Image, then Feedback3Image; going
    /// from None raises only the second.
    /// </summary>
    private void PickScore(FeedbackScore score)
    {
        RaisePropertyChangedForFeedbackImages();
        _feedbackScore = score;
        RaisePropertyChangedForFeedbackImages();

        OnPickedScore();
    }

    /// <summary>
    /// The flag is set before sending, so a later ViewDisappearing does not send a second, empty
    /// result. The page is popped only when the current page is the one presented by the first
    /// section of the current Shell item.
    /// </summary>
    private async Task Close(FeedbackResult result)
    {
        _returnedFeedback = true;
        WeakReferenceMessenger.Default.Send(new FeedBackMessages(result));

        if (Shell.Current.CurrentPage == 
            ((IShellSectionController)(Shell.Current.CurrentItem.Items[0])).PresentedPage)

            await Shell.Current.GoToAsync("..");
    }

    private async Task Submit(bool isClosing)
    {
        if (isClosing == true)
        {
            await Close(new FeedbackResult());
        }
        else
        {
            var feedback = new FeedbackResult
            {
                Score = _feedbackScore,
                Comment = Comment
            };

            // Without an upload delegate, the result goes directly to the close path.
            if (_uploadFeedback == null)
                await Submit(feedback);
            else
                await SubmitToApi(feedback);
        }        
    }

    private async Task Submit(FeedbackResult feedback)
    {
        await CloseAsync(feedback);
    }

    private async Task CloseAsync(FeedbackResult feedbackResult)
    {
        _returnedFeedback = true;
        WeakReferenceMessenger.Default.Send(new FeedBackMessages(feedbackResult));

        if (Shell.Current.CurrentPage == 
            ((IShellSectionController)(Shell.Current.CurrentItem.Items[0])).PresentedPage)

            await Shell.Current.GoToAsync("..");
    }

    /// <summary>
    /// When offline, this returns early and the modal stays open. The loading dialog is disposed as
    /// the using block ends, before the result is checked. Success needs IsCompleted true and a
    /// null Error, and a null result counts as failure. On failure the modal stays open so the user
    /// can retry.
    /// </summary>
    private async Task SubmitToApi(FeedbackResult feedback)
    {
        if (await AlertIfOfflineAsync())
            return;

        HttpResult result = null;

        using (Acr.UserDialogs.UserDialogs.Instance.Loading(CoreStringResources.Loading_Submitting_Feedback))
        {
            CTSHelper.CreateCts();
            result = await _uploadFeedback(feedback);
        }
        if (result?.IsCompleted == true && result?.Error == null)
            await Close(feedback);
        else
        {
            string title = CoreStringResources.Submit_Feedback_Failed_AlertTitle;
            // When the offline post-failure alert has been shown, the generic failure alert is
            // skipped.
            if (!await AlertIfOfflinePostFailAsync(title))
            {
                await _alertService.ShowAlertAsync(
                    title,
                    CoreStringResources.Submit_Feedback_Failed_AlertMessage,
                    CoreStringResources.Alert_Button_OK);
            }
        }
    }

    /// <summary>
    /// Raises the change only for the image of the current score, and nothing for None.
    /// </summary>
    private void RaisePropertyChangedForFeedbackImages()
    {
        if (_feedbackScore == FeedbackScore.Sad)
            OnPropertyChanged(nameof(Feedback1Image));
        else if (_feedbackScore == FeedbackScore.Neutral)
            OnPropertyChanged(nameof(Feedback2Image));
        else if (_feedbackScore == FeedbackScore.Happy)
            OnPropertyChanged(nameof(Feedback3Image));
    }

    /// <summary>
    /// Cancels CloseCompletionSource only when it is set and its task has not already finished.
    /// </summary>
    public void ViewDestroy(bool viewFinishing = true)
    {
        if (CloseCompletionSource != null && !CloseCompletionSource.Task.IsCompleted && !CloseCompletionSource.Task.IsFaulted)
        {
            CloseCompletionSource?.TrySetCanceled();
        }
    }

    /// <summary>
    /// Gives listeners an empty result when the view leaves without any feedback having been sent.
    /// </summary>
    public async void ViewDisappearing()
    {
        if (!_returnedFeedback)
            await Close(new FeedbackResult());
    }

    /// <summary>
    /// Raised after every pick, including a pick of the score that is already current.
    /// </summary>
    protected virtual void OnPickedScore()
    {
        PickedScore?.Invoke(this, EventArgs.Empty);
    }
    public TaskCompletionSource<Object> CloseCompletionSource { get; set; }
    public event EventHandler PickedScore;

    private FeedbackScore _feedbackScore = FeedbackScore.None;
    private bool _returnedFeedback;
    private Func<FeedbackResult, Task<HttpResult>> _uploadFeedback;
    private readonly IAPIService _apiService;
    private readonly IAlertService _alertService;

    private string _comment;
    private string _screen1Title;
    private string _screen2Title;
    private string _screen2SubTitle;
}
