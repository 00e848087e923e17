// Stand-in for Mono.Android's Java.Lang binding (Java objects as plain .NET objects), written only for what the app calls.
using System;
using Android.Runtime;

namespace Java.Lang;

public class Object
{
    public Object() { }
    public Object(IntPtr handle, JniHandleOwnership transfer) { }
}

public sealed class String : Object
{
    readonly string value;
    public String(string value) { this.value = value; }
    public override string ToString() => value;
}
