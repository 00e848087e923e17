// Stand-in for Mono.Android's Android.Runtime (Java interop attributes and casts), written only for what the app calls.
using System;

namespace Android.Runtime;

public enum JniHandleOwnership { DoNotTransfer = 0 }

// Names the app's Resource class; the stand-in finds layouts, strings and ids through it.
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class ResourceDesignerAttribute : Attribute
{
    public ResourceDesignerAttribute(string fullName) => FullName = fullName;
    public string FullName { get; }
    public bool IsApplication { get; set; }
}

[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
public sealed class GeneratedEnumAttribute : Attribute { }

public static class Extensions
{
    public static TResult JavaCast<TResult>(this Java.Lang.Object instance) where TResult : class => (TResult)(object)instance;
}
