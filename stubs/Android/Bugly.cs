// Stand-in for the Bugly crash-reporting binding library (Com.Chteam.Agent), written only for what the app calls.
using Android.Content;

namespace Com.Chteam.Agent;

// Crash reporting: does nothing here.
public static class BuglyAgentHelper { public static void Init(Context context, string appId) { } }
