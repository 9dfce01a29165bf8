using System;
using Android.App;

// The host's part: run the app's launcher activity on the stand-in device.
Device.Run(typeof(Frontend.AppFrontend).Assembly, Console.In, Console.Out);
