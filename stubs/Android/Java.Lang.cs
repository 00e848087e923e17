// Stand-in for Mono.Android's Java.Lang binding (Java objects as plain .NET objects), written only for what the app calls.
namespace Java.Lang;

public class Object { }

public sealed class String : Object
{
    readonly string value;
    public String(string value) { this.value = value; }
    public override string ToString() => value;
}
