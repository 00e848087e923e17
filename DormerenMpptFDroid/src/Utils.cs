/*
 * Extension methods on Activity for toasts, a loading dialog and several alert dialogs. Toast and
 * loading calls marshal their work onto the UI thread with RunOnUiThread, so they can be called
 * from worker threads. The alert-dialog helpers build, show and resize immediately, so they expect
 * to run on the UI thread already. ShowLoading returns a LoadingDialogDismissTask; its Dismiss
 * posts the close to the same UI queue, which places it after the posted creation.
 */
using Com.Xiasuhuei321.Loadingdialog.View;
using ES.Dmoral.Toasty;
using System;

using Android.Content;
using Android.Widget;
using Android.Views;
using Android.App;

namespace Dormeren.MpptF.Droid
{
    public static class Utils
    {
        /// <summary>
        /// The ToastLength value is cast to int and passed on to Toasty as its duration.
        /// </summary>
        public static void Toast(this Activity context, string text, ToastLength toastLength = ToastLength.Short)
        {
            context.RunOnUiThread(() =>
            {
                Toasty.Normal(context, text, (int)toastLength).Show();
            });
        }

        public static void ShowSuccess(this Activity context, string text, ToastLength toastLength = ToastLength.Short)
        {
            context.RunOnUiThread(() =>
            {
                Toasty.Success(context, text, (int)toastLength).Show();
            });
        }

        public static void ShowFailed(this Activity context, string text, ToastLength toastLength = ToastLength.Short)
        {
            context.RunOnUiThread(() =>
            {
                Toasty.Error(context, text, (int)toastLength).Show();
            });
        }

        public static void ShowInfo(this Activity context, string text, ToastLength toastLength = ToastLength.Short)
        {
            context.RunOnUiThread(() =>
            {
                Toasty.Info(context, text, (int)toastLength).Show();
            });
        }

        /// <summary>
        /// Returns before the dialog necessarily exists. Calling Dismiss later queues the close
        /// behind the creation, so the dialog is normally shown and then closed.
        /// </summary>
        public static LoadingDialogDismissTask ShowLoading(this Activity context, string text, bool cancelable = false)
        {
            LoadingDialog dialog = null;
            // From a worker thread the dialog is made later on the UI thread, so the task gets it then.
            var task = new LoadingDialogDismissTask(null, context);
            context.RunOnUiThread(() =>
            {
                dialog = task.Dialog = new LoadingDialog(context);
                dialog.SetLoadingText(text);
                // Back is intercepted exactly when cancelable is false, so by default Back does
                // not dismiss the loading dialog.
                dialog.SetInterceptBack(!cancelable);
                dialog.Show();
            });
            return task;
        }

        /// <summary>
        /// Returns the shown dialog so the caller can dismiss it or inspect it.
        /// </summary>
        public static AlertDialog ShowConfirm(this Activity context
            , string title, string message
            , string positiveLabel, EventHandler<DialogClickEventArgs> positiveTask
            , string negativeLabel, EventHandler<DialogClickEventArgs> negativeTask
            , bool cancelable = false, int? iconResId = default)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetCancelable(cancelable);
            // The icon is set only when a resource id is given. The default null leaves the dialog
            // without one.
            if (iconResId.HasValue)
            {
                builder.SetIcon(iconResId.Value);
            }
            builder.SetPositiveButton(positiveLabel, positiveTask);
            builder.SetNegativeButton(negativeLabel, negativeTask);
            var dialog = builder.Create();
            dialog.Show();
            // The window attributes are changed and then assigned back to the window, which is
            // what applies the new width. The width is 80% of the display width in pixels,
            // truncated; for example, 1080 becomes 864.
            var para = dialog.Window.Attributes;
            para.Width = (int)(context.WindowManager.DefaultDisplay.Width * 0.8);
            para.Gravity = GravityFlags.Center;
            dialog.Window.Attributes = para;
            return dialog;
        }

        public static void ShowMessage(this Activity context
            , string title, string message
            , bool cancelable = false, int? iconResId = default)
        {
            AlertDialog dialog = null;
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetTitle(title);
            builder.SetMessage(message);
            builder.SetCancelable(cancelable);
            // The handler is empty, so the button only closes the dialog.
            builder.SetPositiveButton(Resource.String.Confirm, (o, e) =>
            {
            });
            if (iconResId.HasValue)
            {
                builder.SetIcon(iconResId.Value);
            }
            dialog = builder.Create();
            dialog.Show();
            var para = dialog.Window.Attributes;
            // Here the width is 90% of the display width; for example, 1080 becomes 972.
            para.Width = (int)(context.WindowManager.DefaultDisplay.Width * 0.9);
            para.Gravity = GravityFlags.Center;
            dialog.Window.Attributes = para;
        }

        public static void ShowPrompt(this Activity context
            , string title, string message, string placeHolder
            , string positiveLabel, Action<string, DialogClickEventArgs> positiveTask
            , string negativeLabel, EventHandler<DialogClickEventArgs> negativeTask
            , bool cancelable = false, string defaultValue = null, int? iconResId = default)
        {
            AlertDialog dialog = null;
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            builder.SetTitle(title);
            builder.SetMessage(message);
            var v = LayoutInflater.From(context).Inflate(Resource.Layout.propmt_view, null, false);
            var editor = v.FindViewById<EditText>(Resource.Id.editor);
            editor.Hint = placeHolder;
            // A null defaultValue leaves the field empty and shows the hint.
            editor.Text = defaultValue;
            builder.SetView(v);
            builder.SetCancelable(cancelable);
            builder.SetPositiveButton(Resource.String.Confirm, (o, e) =>
            {
                // The text is read when the button is pressed, so it reflects what the user typed.
                positiveTask?.Invoke(editor.Text, e);
            });
            builder.SetNegativeButton(negativeLabel, negativeTask);
            if (iconResId.HasValue)
            {
                builder.SetIcon(iconResId.Value);
            }
            dialog = builder.Create();
            dialog.Show();
            var para = dialog.Window.Attributes;
            para.Width = (int)(context.WindowManager.DefaultDisplay.Width * 0.9);
            para.Gravity = GravityFlags.Center;
            dialog.Window.Attributes = para;
        }

        public static void ShowList(this Activity context
            , string[] items, Action<int> onClick
            , string title = null, bool cancelable = false, int? iconResId = default)
        {
            AlertDialog dialog = null;
            AlertDialog.Builder builder = new AlertDialog.Builder(context);
            // A null, empty or whitespace-only title is skipped entirely, so the list shows no
            // title bar.
            if (!string.IsNullOrWhiteSpace(title))
            {
                builder.SetTitle(title);
            }
            builder.SetItems(items, (o, e) =>
             {
                 // e.Which is the zero-based index into items of the tapped entry.
                 onClick?.Invoke(e.Which);
             });
            if (iconResId.HasValue)
            {
                builder.SetIcon(iconResId.Value);
            }
            dialog = builder.Create();
            dialog.Show();
            var para = dialog.Window.Attributes;
            para.Width = (int)(context.WindowManager.DefaultDisplay.Width * 0.9);
            para.Gravity = GravityFlags.Center;
            dialog.Window.Attributes = para;
        }

        /// <summary>
        /// Handle returned by ShowLoading. Dialog is internal and writable because ShowLoading
        /// fills it in later, from inside the UI-thread callback.
        /// </summary>
        public class LoadingDialogDismissTask
        {
            internal LoadingDialog Dialog;
            private readonly Activity Activity;

            internal LoadingDialogDismissTask(LoadingDialog dialog, Activity activity)
            {
                Dialog = dialog;
                Activity = activity;
            }
            public void Dismiss()
            {
                // Without an activity there is no UI thread to post to, so Dismiss does nothing.
                // If the dialog was never created, the null check makes the close a no-op.
                if (Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        Dialog?.Close();
                    });
                }
            }
        }
    }
}
