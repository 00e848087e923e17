// Stand-in for the Android part of Xamarin.Essentials and for four Java binding libraries (Toasty,
// LoadingDialog, HiPermission, Bugly), written only for what the app calls.
using System.Collections.Generic;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace ES.Dmoral.Toasty
{
    /// <summary>Toasts of a kind; the printout shows the kind, e.g. toast(error): ...</summary>
    public static class Toasty
    {
        public static Toast Normal(Context context, string message, int duration) => new Toast(message, null);
        public static Toast Success(Context context, string message, int duration) => new Toast(message, "success");
        public static Toast Error(Context context, string message, int duration) => new Toast(message, "error");
        public static Toast Info(Context context, string message, int duration) => new Toast(message, "info");
    }
}

namespace Com.Xiasuhuei321.Loadingdialog.View
{
    /// <summary>A modal spinner with a text; shown until Close.</summary>
    public class LoadingDialog : Java.Lang.Object
    {
        public LoadingDialog(Context context) { Context = context; }

        internal Context Context { get; }
        internal string Text { get; private set; }
        internal bool InterceptBack { get; private set; }

        public LoadingDialog SetLoadingText(string text) { Text = text; return this; }
        public LoadingDialog SetInterceptBack(bool interceptBack) { InterceptBack = interceptBack; return this; }

        public void Show()
        {
            lock (StandIn.Loadings) StandIn.Loadings.Add(this);
            StandIn.Log(this);
        }

        public void Close()
        {
            lock (StandIn.Loadings) StandIn.Loadings.Remove(this);
        }
    }
}

namespace ME.Weyye.Hipermission
{
    public class PermissionItem : Java.Lang.Object
    {
        public PermissionItem(string permission, string permissionName, int permissionIconRes)
        {
            Permission = permission;
            PermissionName = permissionName;
            PermissionIconRes = permissionIconRes;
        }

        public string Permission { get; }
        public string PermissionName { get; }
        public int PermissionIconRes { get; }
    }

    public interface IPermissionCallback
    {
        void OnClose();
        void OnDeny(string permission, int position);
        void OnFinish();
        void OnGuarantee(string permission, int position);
    }

    /// <summary>
    /// Asks for the permissions not yet granted in a dialog: OK grants them (OnGuarantee for each, then
    /// OnFinish), Close calls OnClose. Grants are kept with the app's data, as a phone keeps them; when
    /// all are granted already, OnFinish comes at once.
    /// </summary>
    public class HiPermission : Java.Lang.Object
    {
        private const string Granted = "android.permissions";
        private readonly Context context;
        private IList<PermissionItem> items = new List<PermissionItem>();
        private string title, msg;

        private HiPermission(Context context) { this.context = context; }

        public static HiPermission Create(Context context) => new HiPermission(context);

        public HiPermission Permissions(IList<PermissionItem> permissions) { items = permissions; return this; }
        public HiPermission Title(string title) { this.title = title; return this; }
        public HiPermission Msg(string msg) { this.msg = msg; return this; }

        public void CheckMutiPermission(IPermissionCallback callback)
        {
            var granted = context.GetSharedPreferences(Granted, FileCreationMode.Private);
            var needed = items.Where(p => granted.GetString(p.Permission, null) == null).ToList();
            if (needed.Count == 0)
            {
                callback.OnFinish();
                return;
            }
            new AlertDialog.Builder(context)
                .SetTitle(title)
                .SetMessage(msg + "\n" + string.Join("\n", needed.Select(p => "- " + p.PermissionName)))
                .SetCancelable(false)
                .SetPositiveButton("OK", (o, e) =>
                {
                    foreach (var p in needed)
                    {
                        granted.Edit().PutString(p.Permission, "granted").Apply();
                        callback.OnGuarantee(p.Permission, items.IndexOf(p));
                    }
                    callback.OnFinish();
                })
                .SetNegativeButton("Close", (o, e) => callback.OnClose())
                .Create().Show();
        }
    }
}

namespace Com.Chteam.Agent
{
    /// <summary>Crash reporting: does nothing here.</summary>
    public static class BuglyAgentHelper
    {
        public static void Init(Context context, string appId) { }
    }
}
