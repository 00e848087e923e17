// Stand-in for Mono.Android's Android.Text, written only for what the app calls.
using System;

namespace Android.Text;

public class TextChangedEventArgs : EventArgs { }
