/*
 * Shows a permission prompt when the app launches and opens the device screen once the prompt's
 * flow completes. OnCreate builds three permission entries, hands them to the HiPermission
 * builder, and receives its callbacks through the nested PermissionCallback adapter. That adapter
 * forwards each Java callback to a C# delegate. When the user closes the prompt, the activity
 * finishes. The deny and grant-per-permission callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android;
using ME.Weyye.Hipermission;

namespace Dormeren.MpptF.Droid
{
    /// <summary>
    /// Being the launcher with NoHistory means this screen is dropped from the back stack once
    /// left, so Back from DeviceActivity does not return here.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, NoHistory = true
        , Theme = "@style/Splash"
        , AlwaysRetainTaskState = true, ResizeableActivity = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = GetString(Resource.String.AppName);

            // Each entry pairs a manifest permission with a notice string and an icon that the
            // prompt displays for it.
            var permissions = new List<PermissionItem>();
            permissions.Add(new PermissionItem(Manifest.Permission.ReadPhoneState, GetString(Resource.String.PermNoticeReadPhoneState), Resource.Mipmap.idcard));
            permissions.Add(new PermissionItem(Manifest.Permission.WriteExternalStorage, GetString(Resource.String.PermNoticeSFCard), Resource.Mipmap.record));
            permissions.Add(new PermissionItem(Manifest.Permission.AccessFineLocation, GetString(Resource.String.PermNoticeLocation), Resource.Mipmap.local));
 
            HiPermission.Create(this)
                .Permissions(permissions)
                .Title(GetString(Resource.String.PermTitle))
                .Msg(GetString(Resource.String.PermMsg))
                .CheckMutiPermission(new PermissionCallback(
                    onFinish: () =>
                    {
                        // Only this callback moves the user on to DeviceActivity.
                        StartActivity(typeof(DeviceActivity));
                    },
                    onClose: () =>
                    {
                        // Closing the prompt ends this activity without opening DeviceActivity.
                        Finish();
                    },
                    onDeny: (p, pt) =>
                    {

                    },
                    onGuarantee: (p, pt) =>
                    {

                    })
                );
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the library's Java side can hold and call it as an
        /// IPermissionCallback.
        /// </summary>
        private class PermissionCallback : Java.Lang.Object, IPermissionCallback
        {
            private Action onFinish;
            private Action onClose;
            private Action<string, int> onDeny;
            private Action<string, int> onGuarantee;

            public PermissionCallback(Action onFinish, Action onClose, Action<string, int> onDeny, Action<string, int> onGuarantee)
            {
                this.onFinish = onFinish;
                this.onClose = onClose;
                this.onDeny = onDeny;
                this.onGuarantee = onGuarantee;
            }

            /// <summary>
            /// Each callback uses ?.Invoke, so a null delegate given to the constructor turns that
            /// event into a no-op.
            /// </summary>
            public void OnClose()
            {
                this.onClose?.Invoke();
            }

            public void OnDeny(string p0, int p1)
            {
                this.onDeny?.Invoke(p0, p1);
            }

            public void OnFinish()
            {
                this.onFinish?.Invoke();
            }

            public void OnGuarantee(string p0, int p1)
            {
                this.onGuarantee?.Invoke(p0, p1);
            }
        }
    }
}
