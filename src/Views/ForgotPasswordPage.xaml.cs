/*
 * Page that builds its markup-defined controls, then binds them to the view model it receives.
 */
using ValviRel.Mobile.ViewModels;

namespace ValviRel.Mobile.Views;

public partial class ForgotPasswordPage : ContentPage {
    public ForgotPasswordPage(ForgotPasswordViewModel forgotPasswordViewModel) {
        InitializeComponent ( );
        BindingContext = forgotPasswordViewModel;
    }
}
