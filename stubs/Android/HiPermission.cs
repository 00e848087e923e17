// Stand-in for the HiPermission binding library (ME.Weyye.Hipermission), written only for what the app calls.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace ME.Weyye.Hipermission;

public class PermissionItem : Java.Lang.Object
{
    public PermissionItem(string permission, string permissionName, int permissionIconRes) =>
        (Permission, PermissionName, PermissionIconRes) = (permission, permissionName, permissionIconRes);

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

// Asks for the permissions in a dialog: OK grants them (OnGuarantee for each, then OnFinish), Close calls OnClose.
public class HiPermission : Java.Lang.Object
{
    readonly Context context;
    IList<PermissionItem> items;
    string title, msg;

    HiPermission(Context context) { this.context = context; }

    public static HiPermission Create(Context context) => new HiPermission(context);

    public HiPermission Permissions(IList<PermissionItem> permissions) { items = permissions; return this; }
    public HiPermission Title(string title) { this.title = title; return this; }
    public HiPermission Msg(string msg) { this.msg = msg; return this; }

    public void CheckMutiPermission(IPermissionCallback callback)
    {
        // Here OK reports every listed permission as granted and OnDeny is never called, while the
        // real library requests the permissions from Android, which can refuse them.
        new AlertDialog.Builder(context)
            .SetTitle(title)
            .SetMessage(msg + "\n" + string.Join("\n", items.Select(p => "- " + p.PermissionName)))
            .SetCancelable(false)
            .SetPositiveButton("OK", (o, e) =>
            {
                for (int i = 0; i < items.Count; i++) callback.OnGuarantee(items[i].Permission, i);
                callback.OnFinish();
            })
            .SetNegativeButton("Close", (o, e) => callback.OnClose())
            .Create().Show();
    }
}
