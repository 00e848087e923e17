// Stand-in for the Toasty binding library (ES.Dmoral.Toasty), written only for what the app calls.
using Android.Content;
using Android.Widget;

namespace ES.Dmoral.Toasty;

// Toasts of a kind; the printout shows the kind, e.g. toast(error): ...
public static class Toasty
{
    public static Toast Normal(Context context, string message, int duration) => new Toast(message, null);
    public static Toast Success(Context context, string message, int duration) => new Toast(message, "success");
    public static Toast Error(Context context, string message, int duration) => new Toast(message, "error");
    public static Toast Info(Context context, string message, int duration) => new Toast(message, "info");
}
